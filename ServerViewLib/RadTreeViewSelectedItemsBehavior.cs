/*
 * Keeps a Telerik tree view's SelectedItems and a bound collection in two-way sync. A change on
 * either side copies the whole list to the other side by clearing and refilling it. The tree's own
 * collection is hooked in OnAttached. The bound collection is hooked through the dependency
 * property callback whenever the binding supplies a new one.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace ServerViewLib
{
    public class RadTreeViewSelectedItemsBehavior : Behavior<RadTreeView>
    {
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(INotifyCollectionChanged), typeof(RadTreeViewSelectedItemsBehavior), new PropertyMetadata(OnSelectedItemsPropertyChanged));

        private RadTreeView TreeView
        {
            get { return this.AssociatedObject; }
        }

        public INotifyCollectionChanged SelectedItems
        {
            get { return (INotifyCollectionChanged)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Unhooks the replaced collection and hooks the new one.
        /// </summary>
        private static void OnSelectedItemsPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            var oldValue = args.OldValue as INotifyCollectionChanged;
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= ((RadTreeViewSelectedItemsBehavior)target).ContextSelectedItems_CollectionChanged;
            }
            var newValue = args.NewValue as INotifyCollectionChanged;
            if (newValue == null)
            {
                return;
            }
            newValue.CollectionChanged += ((RadTreeViewSelectedItemsBehavior)target).ContextSelectedItems_CollectionChanged;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.TreeView.SelectedItems.CollectionChanged += GridSelectedItems_CollectionChanged;
        }

        /// <summary>
        /// Handlers are detached during the copy because Clear and Add on the target raise its own
        /// CollectionChanged. Left attached, that would trigger the opposite handler and copy back
        /// again in a loop.
        /// </summary>
        private void ContextSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UnsubscribeFromEvents();
            // If the bound collection is not an IList, the cast yields null and Transfer does
            // nothing.
            RadTreeViewSelectedItemsBehavior.Transfer(this.SelectedItems as IList, this.TreeView.SelectedItems);
            this.SubscribeToEvents();
        }

        private void GridSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UnsubscribeFromEvents();
            RadTreeViewSelectedItemsBehavior.Transfer(this.TreeView.SelectedItems, this.SelectedItems as IList);
            this.SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            this.TreeView.SelectedItems.CollectionChanged += GridSelectedItems_CollectionChanged;
            // The bound collection may be unset, so it is hooked only when present.
            if (this.SelectedItems != null)
            {
                this.SelectedItems.CollectionChanged += ContextSelectedItems_CollectionChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            this.TreeView.SelectedItems.CollectionChanged -= GridSelectedItems_CollectionChanged;
            if (this.SelectedItems != null)
            {
                this.SelectedItems.CollectionChanged -= ContextSelectedItems_CollectionChanged;
            }
        }

        public static void Transfer(IList source, IList target)
        {
            // A null on either side leaves the other untouched. Otherwise the target is emptied
            // first, so it ends with exactly the source's items in the source's order, duplicates
            // included.
            if (source == null || target == null)
            {
                return;
            }
            target.Clear();
            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }
}
