using System;
using serverModelLib;

namespace ServerViewModelLib
{
    /// <summary>
    /// The session's entity manager, which the program creates at login.
    /// </summary>
    public static class EntityManagerProxy
    {
        public static IEntityManager Manager { get; set; }
    }

    public enum MenuType
    {
        Call,
        Map,
        User
    }

    /// <summary>
    /// Requests from one page to show an entity on another: the menu selects the page, then the
    /// page shows the entity.
    /// </summary>
    public static class MenuNavigator
    {
        public static event Action<IEntityBase, MenuType> NavigatingMenu;
        public static event Action<IEntityBase> NavigatingEntity;

        public static void Navigate(IEntityBase entity, MenuType type)
        {
            NavigatingMenu?.Invoke(entity, type);
        }

        public static void NavigateConcreteEntity(IEntityBase entity)
        {
            NavigatingEntity?.Invoke(entity);
        }
    }
}
