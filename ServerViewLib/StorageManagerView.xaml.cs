/*
 * Configures the plans and firmware storages in a page backed by StorageManagerViewModel. Each
 * "storage" button opens a modal tree browser owned by the main window. When that browser returns
 * true, a new storage of the matching type is created at the item it returns. The "files" buttons
 * open a file viewer for the PlansStorage or FirmwareStorage, imported statically from Storages,
 * reading FullPath and Id at click time. Dispose releases the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ServerViewModelLib;
using static ServerViewModelLib.Storages;

namespace ServerViewLib
{
    public partial class StorageManagerView : Page, IDisposable
    {
        StorageManagerViewModel smvm;

        public StorageManagerView()
        {
            InitializeComponent();
            DataContext = smvm = new StorageManagerViewModel();
        }

        private void btnPlansStorage_Click(object sender, RoutedEventArgs e)
        {
            StorageTreeViewBrowserWindow pw = new StorageTreeViewBrowserWindow();
            // Setting Owner keeps the dialog above the main window.
            pw.Owner = Application.Current.MainWindow;
            // Only a true result, set when the browser finishes, creates a storage. A cancelled or
            // closed browser changes nothing.
            if (pw.ShowDialog() == true)
            {
                StorageManagerViewModel vm = this.DataContext as StorageManagerViewModel;
                // SelectedItem is passed as it stands and can be null if nothing was selected in
                // the browser.
                vm.CreateNewStorage(pclibCS.Generated.GeneratedTables.GenFS_STORAGE_TYPE.PLANS_STORAGE, pw.SelectedItem);
            }
        }

        private void btnPlansStorageFiles_Click(object sender, RoutedEventArgs e)
        {
            // PlansStorage is read from Storages at click time, so the viewer shows its current
            // path and id.
            StorageFilesViewerWindow pw = new StorageFilesViewerWindow(PlansStorage.FullPath, PlansStorage.Id);
            pw.Owner = Application.Current.MainWindow;
            pw.ShowDialog();
        }

        private void btnFirmwareStorage_Click(object sender, RoutedEventArgs e)
        {
            StorageTreeViewBrowserWindow pw = new StorageTreeViewBrowserWindow();
            pw.Owner = Application.Current.MainWindow;
            if (pw.ShowDialog() == true)
            {
                StorageManagerViewModel vm = this.DataContext as StorageManagerViewModel;
                vm.CreateNewStorage(pclibCS.Generated.GeneratedTables.GenFS_STORAGE_TYPE.FW_STORAGE, pw.SelectedItem);
            }
        }

        private void btnFirmwareStorageFiles_Click(object sender, RoutedEventArgs e)
        {
            StorageFilesViewerWindow pw = new StorageFilesViewerWindow(FirmwareStorage.FullPath, FirmwareStorage.Id);
            pw.Owner = Application.Current.MainWindow;
            pw.ShowDialog();
        }

        /// <summary>
        /// The view model is disposed only if it was created.
        /// </summary>
        public void Dispose()
        {
            if(smvm != null)
            {
                smvm.Dispose();
            }            
        }
    }
}
