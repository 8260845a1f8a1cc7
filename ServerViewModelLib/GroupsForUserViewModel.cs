using System.Collections.Generic;
using System.Linq;
using AppLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The lift groups to check for a new user, or for the groups of a user.
    /// </summary>
    public class GroupsForUserViewModel
    {
        public GroupsForUserViewModel()
        {
            Groups = EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>().Items.Select(g => new GroupForUserItem(this, g)).ToList();
        }

        public List<GroupForUserItem> Groups { get; }

        /// <summary>
        /// Puts the user in the checked groups and takes it out of the others.
        /// </summary>
        public void UpdateUser(User user)
        {
            var groups = user.Entity.lift_groups;
            foreach (var item in Groups)
            {
                if (item.IsChecked && !groups.Contains(item.Group))
                    groups.Add(item.Group);
                else if (!item.IsChecked && groups.Contains(item.Group))
                    groups.Remove(item.Group);
            }
        }
    }

    public class GroupForUserItem : ViewModelBase
    {
        private readonly GroupsForUserViewModel _owner;
        private bool _isChecked;

        public GroupForUserItem(GroupsForUserViewModel owner, LIFT_GROUP group)
        {
            _owner = owner;
            Group = group;
        }

        public LIFT_GROUP Group { get; }
        public bool IsEnabled { get; private set; } = true;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
                foreach (var item in _owner.Groups)
                    item.UpdateIsEnabled();
            }
        }

        /// <summary>
        /// A user keeps at least one group: the only checked group can't be unchecked.
        /// </summary>
        public void UpdateIsEnabled()
        {
            IsEnabled = !IsChecked || _owner.Groups.Count(g => g.IsChecked) > 1;
            OnPropertyChanged("IsEnabled");
        }
    }
}
