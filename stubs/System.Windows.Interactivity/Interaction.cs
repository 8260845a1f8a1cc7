// Stand-in for System.Windows.Interactivity: Behavior<T> and the Interaction.Behaviors attached collection.
using System.Collections.Specialized;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Logic attached to an element through Interaction.Behaviors. It is a Freezable so that its bindings
    /// see the element's DataContext.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        internal void Detach()
        {
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    public static class Interaction
    {
        // Not named "Behaviors", so that XAML fills the collection that GetBehaviors creates.
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(FreezableCollection<Behavior>), typeof(Interaction));

        /// <summary>The element's behaviors; each one added is attached to the element, each one removed detached.</summary>
        public static FreezableCollection<Behavior> GetBehaviors(DependencyObject obj)
        {
            var behaviors = (FreezableCollection<Behavior>)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new FreezableCollection<Behavior>();
                ((INotifyCollectionChanged)behaviors).CollectionChanged += (s, e) =>
                {
                    foreach (Behavior behavior in e.OldItems ?? Array.Empty<Behavior>())
                    {
                        behavior.Detach();
                    }
                    foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
                    {
                        behavior.Attach(obj);
                    }
                };
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
