// Stand-in for Telerik UI for WPF: RadTreeView and RadTreeViewItem, WPF's tree with in-place editing.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.TreeView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// WPF's TreeView with the selection also as a list (SelectedItems, one item at most) and as a container,
    /// lookup by path, and in-place editing of items while IsEditable.
    /// </summary>
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public static readonly RoutedEvent PreviewExpandedEvent = EventManager.RegisterRoutedEvent(
            nameof(PreviewExpanded), RoutingStrategy.Tunnel, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public RadTreeView()
        {
            AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler((s, e) => SelectedContainer = e.OriginalSource as RadTreeViewItem));
        }

        /// <summary>Raised when an item expands, with the item as OriginalSource.</summary>
        public event RadRoutedEventHandler PreviewExpanded
        {
            add { AddHandler(PreviewExpandedEvent, value); }
            remove { RemoveHandler(PreviewExpandedEvent, value); }
        }

        public event EventHandler<RadTreeViewItemEditedEventArgs> EditStarted;

        public event EventHandler<RadTreeViewItemEditedEventArgs> Edited;

        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public RadTreeViewItem SelectedContainer { get; private set; }

        public bool IsEditable { get; set; }

        /// <summary>Header template of an item in edit mode; without one the header does not change.</summary>
        public DataTemplate ItemEditTemplate { get; set; }

        private const string PathSeparator = "\\";

        /// <summary>
        /// The container at a path of item texts (ToString) joined by PathSeparator, expanding the items on the
        /// way; null when a step is not found.
        /// </summary>
        public RadTreeViewItem GetItemByPath(string path)
        {
            ItemsControl parent = this;
            RadTreeViewItem container = null;
            foreach (string step in path.Split(PathSeparator, StringSplitOptions.RemoveEmptyEntries))
            {
                if (container != null)
                {
                    container.IsExpanded = true;
                    container.UpdateLayout();
                }
                object item = parent.Items.Cast<object>().FirstOrDefault(i => i?.ToString() == step);
                container = item == null ? null : parent.ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem;
                if (container == null)
                {
                    return null;
                }
                parent = container;
            }
            return container;
        }

        internal void OnEditModeChanged(RadTreeViewItem item, bool editing)
        {
            (editing ? EditStarted : Edited)?.Invoke(this, new RadTreeViewItemEditedEventArgs(item.DataContext, item.DataContext));
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            SelectedItems.Clear();
            if (e.NewValue == null)
            {
                SelectedContainer = null;
            }
            else
            {
                SelectedItems.Add(e.NewValue);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }
    }

    /// <summary>
    /// WPF's TreeViewItem that can be put in edit mode while its tree IsEditable; Enter, Escape or focus
    /// leaving the item ends it.
    /// </summary>
    public class RadTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
            nameof(IsInEditMode), typeof(bool), typeof(RadTreeViewItem),
            new PropertyMetadata(false, OnIsInEditModeChanged, (d, value) => (bool)value && ((RadTreeViewItem)d).Tree?.IsEditable == true));

        private DataTemplate _headerTemplate;

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private RadTreeView Tree
        {
            get
            {
                ItemsControl owner = ItemsControlFromItemContainer(this);
                while (owner is TreeViewItem)
                {
                    owner = ItemsControlFromItemContainer(owner);
                }
                return owner as RadTreeView;
            }
        }

        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadTreeViewItem)d;
            RadTreeView tree = item.Tree;
            bool editing = (bool)e.NewValue;
            if (editing)
            {
                item._headerTemplate = item.HeaderTemplate;
            }
            item.HeaderTemplate = editing ? tree?.ItemEditTemplate ?? item._headerTemplate : item._headerTemplate;
            tree?.OnEditModeChanged(item, editing);
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            RaiseEvent(new RadRoutedEventArgs(RadTreeView.PreviewExpandedEvent, this));
            base.OnExpanded(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IsInEditMode && (e.Key == Key.Enter || e.Key == Key.Escape))
            {
                IsInEditMode = false;
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!(bool)e.NewValue && IsInEditMode)
            {
                IsInEditMode = false;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTreeViewItem();
        }
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    /// <summary>The edited item's data, before editing (EditStarted) and after it (Edited).</summary>
    public class RadTreeViewItemEditedEventArgs : EventArgs
    {
        public RadTreeViewItemEditedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }

        public object NewValue { get; }
    }
}
