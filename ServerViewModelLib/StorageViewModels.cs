using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using pclibCS.External;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Protocol.Transactions;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The plans and firmware storages (FS_STORAGE rows) and the server folders they are in.
    /// </summary>
    public class StorageManagerViewModel : ViewModelBase
    {
        private readonly IEntityRepository<FS_STORAGE> _repo;

        public StorageManagerViewModel()
        {
            Storages.InitStorages();
            _repo = EntityManagerProxy.Manager.GetRepository<FS_STORAGE>();
            _repo.Items.CollectionChanged += RowsChanged;
        }

        public FS_STORAGE PlansStorage
        {
            get { return _repo.Items.LastOrDefault(s => s.type == GenFS_STORAGE_TYPE.PLANS_STORAGE); }
        }

        public FS_STORAGE FirmwareStorage
        {
            get { return _repo.Items.LastOrDefault(s => s.type == GenFS_STORAGE_TYPE.FW_STORAGE); }
        }

        /// <summary>
        /// Makes the item's folder the storage of the type, in place of the one before; nothing
        /// without an item.
        /// </summary>
        public void CreateNewStorage(GenFS_STORAGE_TYPE type, StorageTreeViewItem item)
        {
            if (item == null)
                return;
            var old = _repo.Items.Where(s => s.type == type).ToList();
            var root = item;
            while (root.Parent != null)
                root = root.Parent;
            var row = _repo.New();
            row.name = old.LastOrDefault()?.name ?? type.ToString();
            row.type = type;
            row.root = root.Name;
            row.path = item.FullPath.Substring(root.FullPath.Length).Trim('/');
            row.maximum_size = old.LastOrDefault()?.maximum_size ?? 0;
            _repo.Save(row);
            foreach (var storage in old)
                _repo.Delete(storage);
        }

        protected override void OnDispose()
        {
            _repo.Items.CollectionChanged -= RowsChanged;
        }

        private void RowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("PlansStorage");
            OnPropertyChanged("FirmwareStorage");
        }
    }

    /// <summary>
    /// A server folder in the storage browser. A folder not listed yet holds one item without a
    /// name, so that it can be expanded.
    /// </summary>
    public class StorageTreeViewItem : ViewModelBase, IHierarchicalItem
    {
        private string _name;

        public StorageTreeViewItem(string name, StorageTreeViewItem parent, bool filled)
        {
            _name = name;
            Parent = parent;
            IsFilled = filled;
            if (!filled)
                Items.Add(new StorageTreeViewItem(null, this, true));
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public StorageTreeViewItem Parent { get; }
        public ObservableCollection<StorageTreeViewItem> Items { get; } = new ObservableCollection<StorageTreeViewItem>();

        /// <summary>
        /// The folder's path on the server: its root's name (a drive such as "/"), then the names below it.
        /// </summary>
        public string FullPath
        {
            get { return Parent == null ? Name : Parent.FullPath.TrimEnd('/') + "/" + Name; }
        }

        /// <summary>
        /// The names from the root, joined by the tree's path separator.
        /// </summary>
        public string Path
        {
            get { return Parent == null ? Name : Parent.Path + "\\" + Name; }
        }

        internal bool IsFilled { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The storage browser is done: the new folders are on the server.
    /// </summary>
    public class FinishActionRequest
    {
        public StorageTreeViewItem SelectedItem { get; set; }
    }

    /// <summary>
    /// Browses the server's folders, from its roots (FS_ROOT rows), and makes new ones.
    /// </summary>
    public class StorageTreeViewBrowserViewModel : ViewModelBase
    {
        /// <summary>
        /// Sent into a new folder and removed again, which leaves the folder made.
        /// </summary>
        private const string KeepFile = ".keep";
        private readonly ObservableCollection<FS_ROOT> _roots;
        private readonly List<StorageTreeViewItem> _newDirs = new List<StorageTreeViewItem>();
        private int _running;

        public StorageTreeViewBrowserViewModel()
        {
            _roots = EntityManagerProxy.Manager.GetRepository<FS_ROOT>().Items;
            _roots.CollectionChanged += RootsChanged;
            RootsChanged(null, null);
        }

        public ObservableCollection<StorageTreeViewItem> Roots { get; } = new ObservableCollection<StorageTreeViewItem>();

        /// <summary>
        /// The tree's selection, kept by RadTreeViewSelectedItemsBehavior.
        /// </summary>
        public ObservableCollection<StorageTreeViewItem> SelectedItems { get; } = new ObservableCollection<StorageTreeViewItem>();

        public StorageTreeViewItem SelectedItem
        {
            get { return SelectedItems.FirstOrDefault(); }
        }

        /// <summary>
        /// The folders made here and not yet on the server; only these can be renamed.
        /// </summary>
        public IList NewDirs
        {
            get { return _newDirs; }
        }

        /// <summary>
        /// Lists the item's subfolders on the server, once.
        /// </summary>
        public void FillExpandedStorage(StorageTreeViewItem item)
        {
            if (item.IsFilled)
                return;
            item.IsFilled = true;
            var list = new FileList(item.FullPath);
            Run(() =>
            {
                item.Items.Remove(item.Items.FirstOrDefault(i => i.Name == null));
                if (!list.Error)
                    foreach (var dir in ((ELnFileData[])list.Data).Where(f => f.Directory))
                        item.Items.Add(new StorageTreeViewItem(dir.name, item, false));
            }, list);
        }

        /// <summary>
        /// A new folder in the selected one, named "New folder" or "New folder (2)" and so on.
        /// </summary>
        public void CreateNewDir()
        {
            var parent = SelectedItem;
            FillExpandedStorage(parent);
            var name = SharedStrings.Resources.Server_StorageManagerView_NewFolder;
            for (var i = 2; parent.Items.Any(x => x.Name == name); i++)
                name = SharedStrings.Resources.Server_StorageManagerView_NewFolder + " (" + i + ")";
            var dir = new StorageTreeViewItem(name, parent, true);
            parent.Items.Add(dir);
            _newDirs.Add(dir);
            Messenger.Default.Send(new BringItemIntoViewRequest { Message = dir });
        }

        /// <summary>
        /// Makes the new folders on the server, then sends FinishActionRequest.
        /// </summary>
        public void SaveNewDirs()
        {
            var empty = Path.GetTempFileName();
            var transactions = _newDirs.SelectMany(d => new Transaction[]
                { new SendFile(d.FullPath + "/" + KeepFile, empty), new FileRemove(d.FullPath + "/" + KeepFile) }).ToArray();
            Run(() =>
            {
                File.Delete(empty);
                if (transactions.Any(t => t.Error))
                    return;
                _newDirs.Clear();
                Messenger.Default.Send(new FinishActionRequest { SelectedItem = SelectedItem });
            }, transactions);
        }

        /// <summary>
        /// Checks that no listing or saving of new folders is running: false while one is, so the
        /// browser window is not closed by hand under it.
        /// </summary>
        public bool CheckIfTransRuning()
        {
            return _running == 0;
        }

        private void Run(System.Action done, params Transaction[] transactions)
        {
            _running++;
            ServerFiles.Run(() =>
            {
                _running--;
                done();
            }, transactions);
        }

        private void RootsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var root in _roots.Where(r => Roots.All(i => i.Name != r.drive)))
                Roots.Add(new StorageTreeViewItem(root.drive, null, false));
        }
    }

    /// <summary>
    /// A file of a storage.
    /// </summary>
    public class StorageFile
    {
        public string Name { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// The files of a storage's folder; the selected one can be deleted.
    /// </summary>
    public class StorageFilesViewerViewModel : ViewModelBase
    {
        private string _path;

        public StorageFilesViewerViewModel()
        {
            DeleteCmd = new RelayCommand(p => Delete(), p => SelectedFile != null, "DeleteFile");
        }

        public ObservableCollection<StorageFile> Files { get; } = new ObservableCollection<StorageFile>();
        public StorageFile SelectedFile { get; set; }
        public ICommand DeleteCmd { get; }

        public void GetFiles(string path, uint storageId)
        {
            _path = path;
            Load();
        }

        public void Delete()
        {
            ServerFiles.Run(Load, new FileRemove(_path.TrimEnd('/') + "/" + SelectedFile.Name));
        }

        private void Load()
        {
            var list = new FileList(_path);
            ServerFiles.Run(() =>
            {
                Files.Clear();
                if (!list.Error)
                    foreach (var file in ((ELnFileData[])list.Data).Where(f => !f.Directory))
                        Files.Add(new StorageFile { Name = file.name, Size = file.size });
            }, list);
        }
    }
}
