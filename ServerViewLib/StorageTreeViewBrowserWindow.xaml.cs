/*
 * A modal window around the storage tree browser that hands back the chosen StorageTreeViewItem.
 * OK with no new directories closes the window at once with the view model's selection. OK with
 * new directories starts SaveNewDirs and leaves the window open until a FinishActionRequest
 * message records the item and closes it. Any close not started by that message is cancelled when
 * CheckIfTransRuning returns false.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows.Controls;
using ServerViewModelLib;

namespace ServerViewLib
{
    public partial class StorageTreeViewBrowserWindow : Window
    {
        /// <summary>
        /// Set only by the finish message handler, so that Window_Closing lets that close through.
        /// </summary>
        bool _autoClose;
        StorageTreeViewItem _selectedItem;

        public StorageTreeViewBrowserWindow()
        {
            InitializeComponent();

            Messenger.Default.Register<FinishActionRequest>(this, CloseWindow);
            // A closed window no longer answers the finish message of a later one.
            Closed += (s, e) => Messenger.Default.Unregister<FinishActionRequest>(this);
        }

        private void CloseWindow(FinishActionRequest req)
        {
            this._autoClose = true;
            this._selectedItem = req.SelectedItem;
            // A true DialogResult makes the caller's ShowDialog return true, which the storage
            // manager needs before it creates a storage.
            this.DialogResult = true;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Disabled on the first click to stop a second save. Nothing in this window enables it
            // again.
            btnOK.IsEnabled = false;
            StorageTreeViewBrowserViewModel vm = this.treeView.DataContext as StorageTreeViewBrowserViewModel;
            // When new directories are pending, closing is left to the FinishActionRequest that
            // follows the save.
            if(vm.NewDirs.Count > 0)
            {
                vm.SaveNewDirs();
            }
            else
            { 
                // The selection may be null, and the caller then receives null.
                this._selectedItem = vm.SelectedItem != null ? vm.SelectedItem : null;
                this.DialogResult = true;
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is not set, so if the close is allowed, the caller's ShowDialog returns
            // false.
            this.Close();
        }

        private void btnCreateDir_Click(object sender, RoutedEventArgs e)
        {
            StorageTreeViewBrowserViewModel vm = this.treeView.DataContext as StorageTreeViewBrowserViewModel;
            // A new directory needs a selected item to be created under.
            if(vm.SelectedItem != null)
            {
                vm.CreateNewDir();
            }
        }

        /// <summary>
        /// Stays null until the window closes through OK or the finish message.
        /// </summary>
        public StorageTreeViewItem SelectedItem
        {
            get { return this._selectedItem; }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closes started by the finish message always proceed. Other closes proceed only when
            // CheckIfTransRuning returns true.
            if(_autoClose == false && (this.treeView.DataContext as StorageTreeViewBrowserViewModel).CheckIfTransRuning() == false)
            {
                e.Cancel = true;                
            }
        }
    }
}
