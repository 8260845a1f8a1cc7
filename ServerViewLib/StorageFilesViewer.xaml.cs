/*
 * A user control that creates its own StorageFilesViewerViewModel as its DataContext. The hosting
 * window then asks that view model to load files.
 */
using System.Windows.Controls;
using ServerViewModelLib;
using Telerik.Windows.Controls;

namespace ServerViewLib
{
    public partial class StorageFilesViewer : UserControl
    {
        public StorageFilesViewer()
        {
            InitializeComponent();
            DataContext = new StorageFilesViewerViewModel();
        }
    }
}
