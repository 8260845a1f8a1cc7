/*
 * A dialog that lists the files of one storage by passing the given path and storage id to its
 * embedded viewer's view model as soon as it is built.
 */
using System.Windows;
using ServerViewModelLib;

namespace ServerViewLib
{
    public partial class StorageFilesViewerWindow : Window
    {
        public StorageFilesViewerWindow(string path, uint storageId)
        {
            InitializeComponent();

            // InitializeComponent must run first so that the named StorageFilesViewer child and
            // its view model exist.
            StorageFilesViewerViewModel vm = this.StorageFilesViewer.DataContext as StorageFilesViewerViewModel;
            vm.GetFiles(path, storageId);
        }
    }
}
