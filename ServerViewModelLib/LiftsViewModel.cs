using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The intercoms: the lift list with its search, create, delete, CSV export and import, and
    /// the surveillance of the lifts' connections.
    /// </summary>
    public class LiftsViewModel : ViewModelBase
    {
        /// <summary>
        /// The columns of intercoms.csv, the import template, which the export writes too.
        /// </summary>
        private static readonly string[] _columns = { "name", "lift_id", "tel_num", "address", "geocode", "description" };

        private string _searchText = "";
        private IHierarchicalItem _selectedItem;
        private bool _isLiftStateView;
        private int _tileSize = 200;
        private ObservableCollection<CONNECTION> _connections;

        public LiftsViewModel()
        {
            Lifts = new RowCollection<Lift>(CreateRow);
            Lifts.CollectionChanged += (s, e) => OnPropertyChanged("FoundLifts");
            Lifts.Follow(EntityManagerProxy.Manager.GetRepository<LIFT>().Items);
            MenuNavigator.NavigatingEntity += NavigatingEntity;

            CreateLiftRootCmd = new RelayCommand(p => CreateLift(), p => CanCreateLift(), "CreateLift");
            DeleteCmd = new RelayCommand(Delete, p => CanDelete(), "DeleteLift");
            ImportCmd = new RelayCommand(p => Import(), p => CanImport(), "ImportLifts");
            ConnectAllLiftsCmd = new RelayCommand(p => ConnectAllLifts(), p => _connections == null, "ConnectAllLifts");
            DisconnectAllLiftsCmd = new RelayCommand(p => DisconnectAllLifts(), p => _connections != null, "DisconnectAllLifts");
            ZoomInCmd = new RelayCommand(p => TileSize += 50, p => TileSize < 500, "ZoomIn");
            ZoomOutCmd = new RelayCommand(p => TileSize -= 50, p => TileSize > 100, "ZoomOut");
            ExportContextContent = new[] { new ContextMenuItem { Command = new RelayCommand(p => Export(null), p => CanExport(), "ExportLifts"), Content = "CSV" } };
        }

        public RowCollection<Lift> Lifts { get; }

        /// <summary>
        /// The lifts whose name, lift id, address or telephone number holds the search text.
        /// </summary>
        public IEnumerable<Lift> FoundLifts
        {
            get
            {
                return Lifts.Where(l => new[] { l.Entity.name, l.Entity.lift_id, l.Entity.address, l.TelNum.TelNum }
                    .Any(t => t != null && t.IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0)).ToList();
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { _searchText = value ?? ""; OnPropertyChanged("SearchText"); OnPropertyChanged("FoundLifts"); }
        }

        public IHierarchicalItem SelectedItem
        {
            get { return _selectedItem; }
            set { _selectedItem = value; OnPropertyChanged("SelectedItem"); }
        }

        /// <summary>
        /// More than one lift is selected: the view hides the detail of one.
        /// </summary>
        public bool IsLiftStateView
        {
            get { return _isLiftStateView; }
        }

        public int TileSize
        {
            get { return _tileSize; }
            set { _tileSize = value; OnPropertyChanged("TileSize"); }
        }

        public ICommand CreateLiftRootCmd { get; }
        public ICommand DeleteCmd { get; }
        public ICommand ImportCmd { get; }
        public ICommand ConnectAllLiftsCmd { get; }
        public ICommand DisconnectAllLiftsCmd { get; }
        public ICommand ZoomInCmd { get; }
        public ICommand ZoomOutCmd { get; }

        /// <summary>
        /// The export submenu of the menu item.
        /// </summary>
        public IEnumerable<ContextMenuItem> ExportContextContent { get; }

        public void SetLiftStateView(bool isLiftStateView)
        {
            _isLiftStateView = isLiftStateView;
            OnPropertyChanged("IsLiftStateView");
        }

        public bool CanCreateLift()
        {
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LiftManagementCreateLift;
        }

        /// <summary>
        /// Creates a lift and selects it.
        /// </summary>
        public void CreateLift()
        {
            var repository = EntityManagerProxy.Manager.GetRepository<LIFT>();
            var entity = repository.New();
            entity.name = SharedStrings.Resources.NewLift;
            repository.Save(entity);
            SearchText = "";
            var lift = Lifts.First(l => l.Entity == entity);
            SelectedItem = lift;
            Messenger.Default.Send(new BringItemIntoViewRequest { Message = lift, SelectItem = true });
        }

        public bool CanDelete()
        {
            return (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.LiftManagementDeleteLift) && SelectedLifts().Any();
        }

        /// <summary>
        /// Deletes the lifts the list shows selected.
        /// </summary>
        public void Delete(object parameter)
        {
            var repository = EntityManagerProxy.Manager.GetRepository<LIFT>();
            foreach (var lift in SelectedLifts().ToList())
                repository.Delete(lift.Entity);
            SelectedItem = null;
        }

        public bool CanExport()
        {
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportLifts;
        }

        /// <summary>
        /// Writes the listed lifts in the format of intercoms.csv to the given file, or to one the
        /// user picks.
        /// </summary>
        public void Export(object fileName)
        {
            var file = fileName as string ?? Csv.AskFileName("intercoms.csv");
            if (file == null)
                return;
            Csv.Write(file, new[] { _columns }.Concat(FoundLifts.Select(l => new[] { l.Entity.name, l.Entity.lift_id, l.TelNum.TelNum, l.Entity.address, l.Entity.geocode, l.Entity.description })));
        }

        public bool CanImport()
        {
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ImportLifts;
        }

        /// <summary>
        /// Asks the user for a CSV file, then asks the view to choose the groups of its lifts.
        /// </summary>
        public void Import()
        {
            var stream = Csv.AskImportFile(out var lines);
            if (stream != null)
                Messenger.Default.Send(new ImportLiftRequest { NumberOfLines = lines, Stream = stream });
        }

        /// <summary>
        /// Creates a lift in the chosen group for each record after the header line of the stream,
        /// then asks the view to show the report.
        /// </summary>
        public void Import(Stream stream, IEnumerable<LIFT_GROUP> groups)
        {
            var group = groups.First();
            var records = Csv.Read(stream);
            var report = new List<ImportItem>();
            var repository = EntityManagerProxy.Manager.GetRepository<LIFT>();
            for (var i = 1; i < records.Count; i++)
            {
                var r = records[i];
                var item = new ImportItem { Line = i + 1, Record = string.Join(";", r), Result = ImportReportViewModel.WrongFormat };
                report.Add(item);
                if (r.Length != _columns.Length || r[0] == "")
                    continue;
                var lift = repository.New();
                lift.name = r[0];
                lift.lift_id = r[1];
                lift.tel_num = r[2] == "" ? null : TelNumber(r[2]);
                lift.address = r[3];
                lift.geocode = r[4];
                lift.description = r[5];
                lift.lift_group = group;
                repository.Save(lift);
                item.Result = ImportReportViewModel.Imported;
            }
            Messenger.Default.Send(new ShowLiftsImportReportRequest { Data = report, NumberOfAllRecords = records.Count - 1 });
        }

        protected override void OnDispose()
        {
            MenuNavigator.NavigatingEntity -= NavigatingEntity;
            if (_connections != null)
                DisconnectAllLifts();
            Lifts.Dispose();
        }

        /// <summary>
        /// The LIFT_TEL_NUM row of the number, created when there is none.
        /// </summary>
        internal static LIFT_TEL_NUM TelNumber(string telNum)
        {
            var repository = EntityManagerProxy.Manager.GetRepository<LIFT_TEL_NUM>();
            var row = repository.Items.FirstOrDefault(t => t.tel_num == telNum);
            if (row == null)
            {
                row = repository.New();
                row.tel_num = telNum;
                repository.Save(row);
            }
            return row;
        }

        private Lift CreateRow(IEntityBase entity)
        {
            var lift = new Lift((LIFT)entity) { IsConnected = IsConnected((LIFT)entity) };
            lift.PropertyChanged += LiftChanged;
            return lift;
        }

        private IEnumerable<Lift> SelectedLifts()
        {
            var selected = FoundLifts.Where(l => l.IsSelected);
            return selected.Any() || _selectedItem == null ? selected : new[] { (Lift)_selectedItem };
        }

        private void LiftChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected" && _isLiftStateView && Lifts.Count(l => l.IsSelected) < 2)
                SetLiftStateView(false);
        }

        /// <summary>
        /// Shows the lift the menu navigates to.
        /// </summary>
        private void NavigatingEntity(IEntityBase entity)
        {
            var lift = Lifts.FirstOrDefault(l => l.Entity == entity);
            if (lift == null)
                return;
            SearchText = "";
            SelectedItem = lift;
            Messenger.Default.Send(new BringItemIntoViewRequest { Message = lift, SelectItem = true });
        }

        /// <summary>
        /// Starts the surveillance: each lift follows whether the server holds a CONNECTION to it.
        /// The connections are the server's (read-only here), so this connects nothing itself. The
        /// page starts it each time it is loaded.
        /// </summary>
        private void ConnectAllLifts()
        {
            if (_connections != null)
                return;
            _connections = EntityManagerProxy.Manager.GetRepository<CONNECTION>().Items;
            _connections.CollectionChanged += ConnectionsChanged;
            ConnectionsChanged(null, null);
        }

        private void DisconnectAllLifts()
        {
            _connections.CollectionChanged -= ConnectionsChanged;
            _connections = null;
            ConnectionsChanged(null, null);
        }

        private void ConnectionsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            foreach (var lift in Lifts)
                lift.IsConnected = IsConnected(lift.Entity);
        }

        private bool IsConnected(LIFT lift)
        {
            return _connections != null && _connections.Any(c => c.lift_id == lift);
        }
    }
}
