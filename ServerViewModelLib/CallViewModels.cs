using System;
using System.Collections.Generic;
using System.Windows.Input;
using AppLib;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// A call log: the rows of its tables, and their export.
    /// </summary>
    public abstract class CallsViewModelBase<TRow> : ViewModelBase where TRow : EntityRow
    {
        private readonly string _exportName;

        protected CallsViewModelBase(string exportName, Func<IEntityBase, TRow> create)
        {
            _exportName = exportName;
            Calls = new RowCollection<TRow>(create);
        }

        public RowCollection<TRow> Calls { get; }

        /// <summary>
        /// Writes the given rows to a CSV file the user picks.
        /// </summary>
        public void Export(IEnumerable<TRow> calls)
        {
            var fileName = Csv.AskFileName(_exportName);
            if (fileName != null)
                Export(calls, fileName);
        }

        public void Export(IEnumerable<TRow> calls, string fileName)
        {
            EntityRow.Write(fileName, calls);
        }

        protected override void OnDispose()
        {
            Calls.Dispose();
        }
    }

    /// <summary>
    /// A call log that shows the recent calls and, on request, adds the calls of the archive
    /// table.
    /// </summary>
    public abstract class ArchivedCallsViewModelBase<TRow, TArchive> : CallsViewModelBase<TRow> where TRow : EntityRow where TArchive : IEntityBase
    {
        private bool _archiveLoaded;

        protected ArchivedCallsViewModelBase(string exportName, Func<IEntityBase, TRow> create) : base(exportName, create)
        {
            LoadArchivedCallsCmd = new RelayCommand(p => LoadArchivedCalls(true), p => CanLoadArchivedCalls(), "LoadArchivedCalls");
        }

        public ICommand LoadArchivedCallsCmd { get; }

        public bool CanLoadArchivedCalls()
        {
            return !_archiveLoaded;
        }

        /// <summary>
        /// Adds the archived calls, after asking the user first when ask is set.
        /// </summary>
        public void LoadArchivedCalls(bool ask)
        {
            if (ask && UserNotifier.Notify?.Invoke(SharedStrings.Resources.LoadCallsFromArchiveQuestion,
                SharedStrings.Resources.MainMenu_LoadCallsFromArchive, NotificationType.Confirm) != true)
                return;
            _archiveLoaded = true;
            Calls.Follow(EntityManagerProxy.Manager.GetRepository<TArchive>().Items);
        }
    }

    public class AlarmCallViewModel : ArchivedCallsViewModelBase<AlarmCall, ALARM_CALL>
    {
        public AlarmCallViewModel() : base("AlarmCalls.csv", c => new AlarmCall(c))
        {
            Calls.Follow(EntityManagerProxy.Manager.GetRepository<ALARM_CALL_LAST>().Items);
        }

        /// <summary>
        /// Shows the call's lift on the intercoms page.
        /// </summary>
        public void ShowLift(AlarmCall call)
        {
            MenuNavigator.Navigate((IEntityBase)((dynamic)call.Entity).lift, MenuType.Call);
        }

        /// <summary>
        /// Shows the call's dispatcher on the users page.
        /// </summary>
        public void ShowUser(AlarmCall call)
        {
            MenuNavigator.Navigate((IEntityBase)((dynamic)call.Entity).user, MenuType.User);
        }
    }

    public class CheckingCallViewModel : ArchivedCallsViewModelBase<CheckingCall, CHECKING_CALL>
    {
        public CheckingCallViewModel() : base("CheckingCalls.csv", c => new CheckingCall(c))
        {
            Calls.Follow(EntityManagerProxy.Manager.GetRepository<CHECKING_CALL_LAST>().Items);
        }
    }

    public class OutgoingCallViewModel : CallsViewModelBase<OutgoingCall>
    {
        public OutgoingCallViewModel() : base("OutgoingCalls.csv", c => new OutgoingCall(c))
        {
            Calls.Follow(EntityManagerProxy.Manager.GetRepository<OUTGOING_CALL>().Items);
        }
    }

    public class ErrorCallsViewModel : CallsViewModelBase<ErrorCall>
    {
        public ErrorCallsViewModel() : base("ErrorCalls.csv", c => new ErrorCall(c))
        {
            Calls.Follow(EntityManagerProxy.Manager.GetRepository<ERROR_CALL>().Items);
        }
    }
}
