/*
 * Keeps a Storage, with a combined folder path and row Id, for the latest plans and firmware rows
 * of the FS_STORAGE repository, and rebuilds it after every change to those rows. InitStorages
 * must run before the properties are read. Calling it again moves the handler to the current
 * collection.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using pclibCS.Generated.GeneratedTables;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// A storage on the server: the folder its files are in, and its FS_STORAGE row.
    /// </summary>
    public class Storage
    {
        public string FullPath { get; set; }
        public uint Id { get; set; }
    }

    /// <summary>
    /// The server's plans and firmware storages, from the FS_STORAGE rows.
    /// </summary>
    public static class Storages
    {
        private static ObservableCollection<FS_STORAGE> _rows;

        public static Storage PlansStorage { get; set; }
        public static Storage FirmwareStorage { get; set; }

        public static void InitStorages()
        {
            if (_rows != null)
                _rows.CollectionChanged -= RowsChanged;
            _rows = EntityManagerProxy.Manager.GetRepository<FS_STORAGE>().Items;
            _rows.CollectionChanged += RowsChanged;
            RowsChanged(null, null);
        }

        private static void RowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // When no row of a type is left, the previous Storage is kept instead of being
            // cleared.
            PlansStorage = Find(GenFS_STORAGE_TYPE.PLANS_STORAGE) ?? PlansStorage;
            FirmwareStorage = Find(GenFS_STORAGE_TYPE.FW_STORAGE) ?? FirmwareStorage;
        }

        private static Storage Find(GenFS_STORAGE_TYPE type)
        {
            // When several rows share the type, the last one wins.
            var row = _rows.LastOrDefault(s => s.type == type);
            // For example, root "/" and path "/plans/" give "/plans".
            return row == null ? null : new Storage { FullPath = (row.root.TrimEnd('/') + "/" + row.path.Trim('/')), Id = row.Id };
        }
    }
}
