using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using AppLib;
using pclibCS.Database.Model;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib.Configuration.Reporting
{
    /// <summary>
    /// A REPORT row and its three call filters, edited in the filter dialogs: a command raises the
    /// dialog's event with a copy of the stored filter, and Set*Filter stores the confirmed copy.
    /// Rows these pages edit are found when their tables change; a missing one is a new row that
    /// is stored at its first edit.
    /// </summary>
    public abstract class ReportViewModelBase : ViewModelBase
    {
        private readonly List<INotifyCollectionChanged> _tables = new List<INotifyCollectionChanged>();

        protected ReportViewModelBase()
        {
            CheckingCallsFilterCmd = new RelayCommand(o => CheckingCallsFilterSettingsInvoked?.Invoke(
                new ReportingFilterCheckingViewModel { Filter = Report.checking_calls_filter }), o => Report != null, "CheckingCallsFilter");
            AlarmCallsFilterCmd = new RelayCommand(o => AlarmCallsFilterSettingsInvoked?.Invoke(
                new ReportingFilterAlarmViewModel { Filter = Report.alarm_calls_filter }), o => Report != null, "AlarmCallsFilter");
            OutgoingCallsFilterCmd = new RelayCommand(o => OutgoingCallsFilterSettingsInvoked?.Invoke(
                new ReportingFilterOutgoingViewModel { Filter = Report.outgoing_calls_filter }), o => Report != null, "OutgoingCallsFilter");
            Watch(Repo<REPORT>().Items);
        }

        public event Action<ReportingFilterCheckingViewModel> CheckingCallsFilterSettingsInvoked;
        public event Action<ReportingFilterAlarmViewModel> AlarmCallsFilterSettingsInvoked;
        public event Action<ReportingFilterOutgoingViewModel> OutgoingCallsFilterSettingsInvoked;

        public ICommand CheckingCallsFilterCmd { get; }
        public ICommand AlarmCallsFilterCmd { get; }
        public ICommand OutgoingCallsFilterCmd { get; }

        public REPORT Report { get; protected set; }

        public void SetCheckingCallFilter(ReportingFilterCheckingViewModel filter)
        {
            Report.checking_calls_filter = filter.Filter;
        }

        public void SetAlarmCallFilter(ReportingFilterAlarmViewModel filter)
        {
            Report.alarm_calls_filter = filter.Filter;
        }

        public void SetOutgoingCallFilter(ReportingFilterOutgoingViewModel filter)
        {
            Report.outgoing_calls_filter = filter.Filter;
        }

        /// <summary>
        /// The page's REPORT row, given the one it had.
        /// </summary>
        protected abstract REPORT FindReport(REPORT current);

        protected virtual void Refresh()
        {
            var report = FindReport(Report);
            if (report != Report)
            {
                Report = report;
                OnPropertyChanged("Report");
            }
        }

        protected void Watch(params INotifyCollectionChanged[] tables)
        {
            foreach (var table in tables)
            {
                table.CollectionChanged += TableChanged;
                _tables.Add(table);
            }
        }

        protected static IEntityRepository<T> Repo<T>() where T : IEntityBase
        {
            return EntityManagerProxy.Manager.GetRepository<T>();
        }

        /// <summary>
        /// The stored row that matches, else the current row while it is not stored yet, else a new
        /// row set up by init; a new row is stored at its first edit, after beforeSave.
        /// </summary>
        protected static T Row<T>(T current, Func<T, bool> match, Action<T> init, Action<T> beforeSave = null) where T : class, IEntityBase
        {
            var repo = Repo<T>();
            var row = repo.Items.FirstOrDefault(match);
            if (row != null || (current != null && !current.Accepted))
                return row ?? current;
            row = repo.New();
            init?.Invoke(row);
            Action<IModelBase, string, object> save = null;
            save = (r, column, value) =>
            {
                row.UpdateColumnBeforeAccept -= save;
                beforeSave?.Invoke(row);
                repo.Save(row);
            };
            row.UpdateColumnBeforeAccept += save;
            return row;
        }

        protected static T Stored<T>(T row) where T : class, IEntityBase
        {
            if (!row.Accepted)
                Repo<T>().Save(row);
            return row;
        }

        protected override void OnDispose()
        {
            foreach (var table in _tables)
                table.CollectionChanged -= TableChanged;
            _tables.Clear();
        }

        private void TableChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }
    }

    /// <summary>
    /// The e-mail server page: the SMTP_CLIENT settings and the default report (REPORT.def = 1)
    /// with its filters, its schedule (a SCHEDULER row running a TASK named "report" whose par1 is
    /// the report's id), its e-mail addresses (REPORT_EMAIL_DESTINATION) and the users it is sent
    /// to (REPORT_USER_DESTINATION).
    /// </summary>
    public class ReportingViewModel : ReportViewModelBase
    {
        private const string ReportTask = "report";
        private SMTP_CLIENT _smtp;
        private SCHEDULER _scheduler;
        private REPORT_EMAIL_DESTINATION _destination;

        /// <summary>
        /// The program hands in its main window; the view shows the dialogs, so it is not kept
        /// (and not typed as a Window, so that the view model runs without WPF).
        /// </summary>
        public ReportingViewModel(object window)
        {
            SaveCmd = new RelayCommand(o => SaveDbRequest?.Invoke(), "SaveReporting");
            Watch(Repo<SMTP_CLIENT>().Items, Repo<SCHEDULER>().Items, Repo<TASK>().Items, Repo<REPORT_EMAIL_DESTINATION>().Items,
                Repo<REPORT_USER_DESTINATION>().Items, Repo<USER>().Items);
            Refresh();
        }

        /// <summary>
        /// The page asks the program to save the database.
        /// </summary>
        public event Action SaveDbRequest;

        public ICommand SaveCmd { get; }

        public SMTP_CLIENT Smtp { get { return _smtp; } }

        /// <summary>
        /// The report's schedule: first_run, then every days, weeks and months after it.
        /// </summary>
        public SCHEDULER Scheduler { get { return _scheduler; } }

        public REPORT_EMAIL_DESTINATION EmailDestination { get { return _destination; } }

        public IEnumerable<ReportUser> Users
        {
            get { return Repo<USER>().Items.Select(u => new ReportUser(this, u)).ToList(); }
        }

        internal bool HasUser(USER user)
        {
            return Repo<REPORT_USER_DESTINATION>().Items.Any(d => d.report == Report && d.user == user);
        }

        internal void SetUser(USER user, bool on)
        {
            var repo = Repo<REPORT_USER_DESTINATION>();
            if (!on)
            {
                foreach (var destination in repo.Items.Where(d => d.report == Report && d.user == user).ToList())
                    repo.Delete(destination);
                return;
            }
            var row = repo.New();
            row.report = Stored(Report);
            row.user = user;
            repo.Save(row);
        }

        protected override REPORT FindReport(REPORT current)
        {
            return Row(current, r => r.def == 1, r => r.def = 1);
        }

        protected override void Refresh()
        {
            base.Refresh();
            Update(ref _smtp, Row(_smtp, s => true, null), "Smtp");
            Update(ref _scheduler, Row(_scheduler, s => Report.Accepted && s.task?.name == ReportTask && s.task.par1 == Report.Id,
                null, s => s.task = NewTask()), "Scheduler");
            Update(ref _destination, Row(_destination, d => d.report == Report, null, d => d.report = Stored(Report)), "EmailDestination");
            OnPropertyChanged("Users");
        }

        private void Update<T>(ref T field, T value, string name) where T : class
        {
            if (field == value)
                return;
            field = value;
            OnPropertyChanged(name);
        }

        private TASK NewTask()
        {
            var repo = Repo<TASK>();
            var task = repo.New();
            task.name = ReportTask;
            task.par1 = (int)Stored(Report).Id;
            repo.Save(task);
            return task;
        }
    }

    /// <summary>
    /// A user, checked when the report is sent to them.
    /// </summary>
    public class ReportUser
    {
        private readonly ReportingViewModel _owner;

        internal ReportUser(ReportingViewModel owner, USER user)
        {
            _owner = owner;
            User = user;
        }

        public USER User { get; }

        public bool IsChecked
        {
            get { return _owner.HasUser(User); }
            set { _owner.SetUser(User, value); }
        }
    }
}
