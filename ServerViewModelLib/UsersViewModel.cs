using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The users page: the users with their groups, search, create, delete, export and import.
    /// The selected user is sent to the detail as a GenericMessage of User.
    /// </summary>
    public class UsersViewModel : ViewModelBase
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IEntityRepository<USER> _repository;
        private string _filter = "";
        private USER _selectedItem;
        private bool _isDetailVisible = true;

        public UsersViewModel()
        {
            _repository = EntityManagerProxy.Manager.GetRepository<USER>();
            _repository.Items.CollectionChanged += UsersChanged;
            MenuNavigator.NavigatingEntity += NavigatingEntity;
            Search("");
            CreateUserRootCmd = new RelayCommand(p => CreateUser(), "CreateUser");
            DeleteCmd = new RelayCommand(Delete, p => CanDelete(), "DeleteUser");
            ImportCmd = new RelayCommand(p => Import(), p => CanImport(), "ImportUsers");
            ExportContextContent = new[] { new ContextMenuItem { Command = new RelayCommand(Export, p => CanExport(), "ExportUsers"), Content = SharedStrings.Resources.Users } };
        }

        public ObservableCollection<USER> Users { get; } = new ObservableCollection<USER>();

        /// <summary>
        /// The users selected in the list; Delete deletes them.
        /// </summary>
        public ObservableCollection<USER> SelectedItems { get; } = new ObservableCollection<USER>();

        public USER SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                SetUserStateView(false);
                OnPropertyChanged("SelectedItem");
                Messenger.Default.Send(new GenericMessage<User>(value == null ? null : new User(value)));
            }
        }

        /// <summary>
        /// False while several users are selected.
        /// </summary>
        public bool IsDetailVisible
        {
            get { return _isDetailVisible; }
            private set { _isDetailVisible = value; OnPropertyChanged("IsDetailVisible"); }
        }

        public ICommand CreateUserRootCmd { get; }
        public ICommand DeleteCmd { get; }
        public ICommand ImportCmd { get; }

        /// <summary>
        /// The items of the menu's export submenu.
        /// </summary>
        public IEnumerable<ContextMenuItem> ExportContextContent { get; }

        public void SetUserStateView(bool isStateView)
        {
            IsDetailVisible = !isStateView;
        }

        /// <summary>
        /// Shows the users whose name, first name, surname or one of whose groups contains the text.
        /// </summary>
        public void Search(string text)
        {
            _filter = text.ToLowerInvariant();
            var matches = _repository.Items.Where(Matches).ToList();
            foreach (var user in Users.Except(matches).ToList())
                Users.Remove(user);
            foreach (var user in matches.Except(Users).ToList())
                Users.Add(user);
        }

        /// <summary>
        /// Asks the page for the groups of the new user.
        /// </summary>
        public void CreateUser()
        {
            Messenger.Default.Send(new CreateUserRequest());
        }

        /// <summary>
        /// Creates a user with the default role in the groups and selects it; a user needs a group.
        /// </summary>
        public void CreateNewUser(IEnumerable<LIFT_GROUP> groups)
        {
            var groupList = groups.ToList();
            var n = 1;
            while (_repository.Items.Any(u => u.username == "user" + n))
                n++;
            var user = _repository.New();
            user.username = "user" + n;
            if (Save(user, DefaultRole(), groupList))
                SelectedItem = user;
        }

        public bool CanDelete()
        {
            return SelectedItems.Count > 0;
        }

        public void Delete(object parameter)
        {
            foreach (var user in SelectedItems.ToList())
                _repository.Delete(user);
        }

        public bool CanExport()
        {
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportUsers;
        }

        public void Export(object parameter)
        {
            var fileName = Csv.AskFileName("users.csv");
            if (fileName != null)
                ExportTo(fileName);
        }

        /// <summary>
        /// Writes the listed users with their role and groups.
        /// </summary>
        public void ExportTo(string fileName)
        {
            var records = new List<object[]> { new object[] { "username", "firstname", "surname", "email", "tel_num", "role", "groups" } };
            records.AddRange(Users.Select(u => new object[] { u.username, u.firstname, u.surname, u.email, u.tel_num, u.role?.name,
                string.Join(", ", u.lift_groups.Select(g => g.name)) }));
            Csv.Write(fileName, records);
        }

        public bool CanImport()
        {
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ImportUsers;
        }

        /// <summary>
        /// Asks for a CSV in the format of the users.csv template; the page then asks for the groups.
        /// </summary>
        public void Import()
        {
            var stream = Csv.AskImportFile(out var lines);
            if (stream != null)
                Messenger.Default.Send(new ImportUserRequest { NumberOfLines = lines, Stream = stream });
        }

        /// <summary>
        /// Creates the users of the CSV records after its header line in the groups, then sends the
        /// report with one item per record. The columns are those of the users.csv template:
        /// username;password;firstname;surname;email;tel_num;role (a role name, empty for the default).
        /// </summary>
        public void Import(Stream stream, IEnumerable<LIFT_GROUP> groups)
        {
            var records = Csv.Read(stream).Skip(1).ToList();
            var groupList = groups.ToList();
            var report = records.Select((r, i) => new ImportItem { Line = i + 2, Record = string.Join(";", r), Result = ImportUser(r, groupList) }).ToList();
            Messenger.Default.Send(new ShowUsersImportReportRequest { Data = report, NumberOfAllRecords = records.Count });
        }

        protected override void OnDispose()
        {
            _repository.Items.CollectionChanged -= UsersChanged;
            MenuNavigator.NavigatingEntity -= NavigatingEntity;
        }

        private string ImportUser(string[] fields, List<LIFT_GROUP> groups)
        {
            var role = fields.Length == 7 && fields[6] != "" ? EntityManagerProxy.Manager.GetRepository<ROLE>().Items.FirstOrDefault(r => r.name == fields[6]) : DefaultRole();
            if (fields.Length != 7 || fields[0] == "" || role == null)
                return ImportReportViewModel.WrongFormat;
            if (_repository.Items.Any(u => u.username == fields[0]))
                return "ImportResult_UserNameUsed";
            var user = _repository.New();
            user.username = fields[0];
            user.password = fields[1];
            user.firstname = fields[2];
            user.surname = fields[3];
            user.email = fields[4];
            user.tel_num = fields[5];
            return Save(user, role, groups) ? ImportReportViewModel.Imported : ImportReportViewModel.WrongFormat;
        }

        private bool Save(USER user, ROLE role, List<LIFT_GROUP> groups)
        {
            user.role = role;
            if (!_repository.Save(user))
            {
                _logger.Warn("user {0} not created", user.username);
                return false;
            }
            foreach (var group in groups)
                user.lift_groups.Add(group);
            return true;
        }

        private static ROLE DefaultRole()
        {
            return EntityManagerProxy.Manager.GetRepository<ROLE>().Items.FirstOrDefault(r => r.default_role == 1);
        }

        private bool Matches(USER user)
        {
            return new[] { user.username, user.firstname, user.surname }.Concat(user.lift_groups.Select(g => g.name))
                .Any(s => s != null && s.ToLowerInvariant().Contains(_filter));
        }

        /// <summary>
        /// Shows the user the menu navigates to.
        /// </summary>
        private void NavigatingEntity(IEntityBase entity)
        {
            var user = _repository.Items.FirstOrDefault(u => u == entity);
            if (user == null)
                return;
            Search("");
            SelectedItem = user;
        }

        private void UsersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Search(_filter);
        }
    }
}
