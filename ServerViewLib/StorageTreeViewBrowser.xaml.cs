/*
 * Shows a storage directory tree in a Telerik RadTreeView over its own view model. The control
 * scrolls to a node when a BringItemIntoViewRequest message arrives and loads a node's children as
 * it expands. Renaming happens through in-place editing and is rolled back when a sibling already
 * has the new name. A command is enabled only for items that appear in the view model's NewDirs.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using ServerViewModelLib;

namespace ServerViewLib
{
    public partial class StorageTreeViewBrowser : UserControl
    {
        public StorageTreeViewBrowser()
        {
            InitializeComponent();
            DataContext = new StorageTreeViewBrowserViewModel();

            Messenger.Default.Register<BringItemIntoViewRequest>(this, BringSelectedLiftIntoView);
        }

        private void BringSelectedLiftIntoView(BringItemIntoViewRequest req)
        {
            // A request without a message is ignored. GetItemByPath returns null when no container
            // matches the path, and then nothing scrolls.
            if(req.Message != null)
            {
                RadTreeViewItem container = this.treeView.GetItemByPath(req.Message.Path);
                
                if(container != null)
                {
                    container.BringIntoView();
                }
            }
        }

        private void RadTreeView_PreviewExpanded(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // The code assumes every tree container's DataContext is a StorageTreeViewItem.
            StorageTreeViewItem item = (StorageTreeViewItem)((RadTreeViewItem)e.OriginalSource).DataContext;
            StorageTreeViewBrowserViewModel vm = this.DataContext as StorageTreeViewBrowserViewModel;
            // Children are filled when a node is about to expand rather than all at load time.
            vm.FillExpandedStorage(item);
        }

        /// <summary>
        /// Holds the name from before the current edit so that Edited can restore it.
        /// </summary>
        private string oldValue;

        private void treeView_EditStarted(object sender, RadTreeViewItemEditedEventArgs e)
        {
            oldValue = (e.OldValue as StorageTreeViewItem).Name;
        }
        
        private void treeView_Edited(object sender, RadTreeViewItemEditedEventArgs e)
        {
            StorageTreeViewItem item = e.NewValue as StorageTreeViewItem;
            if(item != null)
            {
                // A rename is reverted when another sibling has the same name, compared
                // case-sensitively. For example, renaming "new" to "data" next to an existing
                // "data" puts "new" back. Items with no parent are not checked.
                if(item.Parent != null && item.Parent.Items.Any(x=> x.Name == item.Name && x.Equals(item) == false))
                {
                    item.Name = oldValue;
                }
            }
        }

        public void Rename(object sender, RoutedEventArgs e)
        {
            // Editing starts only when both a selected container and a selected item exist.
            if (treeView.SelectedContainer != null && treeView.SelectedItem != null)
            {
                treeView.SelectedContainer.IsInEditMode = true;
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            StorageTreeViewBrowserViewModel vm = this.DataContext as StorageTreeViewBrowserViewModel;
            // The command is enabled only when the selected item is one of the view model's
            // NewDirs.
            if (vm.NewDirs.Contains(this.treeView.SelectedItem))
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
    }
}
