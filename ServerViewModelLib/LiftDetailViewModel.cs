using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// One lift: its data, its telephone number, and its checking, alarm and error calls.
    /// </summary>
    public class LiftDetailViewModel : ViewModelBase
    {
        private Lift _lift;
        private int _selectedTabIndex;
        private Plan _localPlan;

        public LiftDetailViewModel()
        {
            var manager = EntityManagerProxy.Manager;
            CheckingCalls = new RowCollection<CheckingCall>(c => new CheckingCall(c)) { Filter = OfLift };
            CheckingCalls.Follow(manager.GetRepository<CHECKING_CALL_LAST>().Items);
            AlarmCalls = new RowCollection<AlarmCall>(c => new AlarmCall(c)) { Filter = OfLift };
            AlarmCalls.Follow(manager.GetRepository<ALARM_CALL_LAST>().Items);
            ErrorCalls = new RowCollection<ErrorCall>(c => new ErrorCall(c)) { Filter = OfLift };
            ErrorCalls.Follow(manager.GetRepository<ERROR_CALL>().Items);

            ClipCmd = new RelayCommand(p => Messenger.Default.Send(new ClipRequest { Message = _lift.Entity.tel_num == null ? ClipMessageType.CREATE : ClipMessageType.EDIT, Data = _lift }),
                p => _lift != null, "Clip");
            SolveErrorCmd = new RelayCommand(p => Messenger.Default.Send(new SolveErrorRequest { Data = (ErrorCall)p }), p => p is ErrorCall c && c.Solver == null, "SolveError");
            Messenger.Default.Register<SolverErrorResponse>(this, Solve);
        }

        public Lift Lift
        {
            get { return _lift; }
            set
            {
                _lift = value;
                OnPropertyChanged("Lift");
                ShowPlan();
                CheckingCalls.Refresh();
                AlarmCalls.Refresh();
                ErrorCalls.Refresh();
            }
        }

        public RowCollection<CheckingCall> CheckingCalls { get; }
        public RowCollection<AlarmCall> AlarmCalls { get; }
        public RowCollection<ErrorCall> ErrorCalls { get; }

        /// <summary>
        /// The groups a lift can be in.
        /// </summary>
        public ObservableCollection<LIFT_GROUP> Groups { get { return EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>().Items; } }

        /// <summary>
        /// The plans a lift can be placed on.
        /// </summary>
        public ObservableCollection<PLAN> Plans { get { return EntityManagerProxy.Manager.GetRepository<PLAN>().Items; } }

        /// <summary>
        /// The lift's plan, on which a click on its image places the lift.
        /// </summary>
        public PLAN Plan
        {
            get { return _lift?.Entity.plan; }
            set { _lift.Entity.plan = value; ShowPlan(); }
        }

        /// <summary>
        /// The lift's plan with its image, once received from the plans storage.
        /// </summary>
        public Plan LocalPlan { get { return _localPlan; } }

        /// <summary>
        /// Opens the editor of the lift's telephone number: CREATE when it has none, else EDIT.
        /// </summary>
        public ICommand ClipCmd { get; }

        /// <summary>
        /// Asks for the note that solves the error call given as the parameter.
        /// </summary>
        public ICommand SolveErrorCmd { get; }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { _selectedTabIndex = value; OnPropertyChanged("SelectedTabIndex"); }
        }

        /// <summary>
        /// A call tab is selected while a lift is shown: its calls are what the export writes.
        /// </summary>
        public bool IsCheckingCallsSelected { get { return _lift != null && _selectedTabIndex == 2; } }
        public bool IsAlarmCallsSelected { get { return _lift != null && _selectedTabIndex == 3; } }
        public bool IsErrorCallsSelected { get { return _lift != null && _selectedTabIndex == 4; } }

        public void ExportAlarmCalls(IEnumerable<AlarmCall> calls)
        {
            Export(calls, "AlarmCalls", _lift.Name);
        }

        public void ExportCheckingCalls(IEnumerable<CheckingCall> calls)
        {
            Export(calls, "CheckingCalls", _lift.Name);
        }

        public static void ExportErrorCalls(IEnumerable<ErrorCall> calls, string liftName)
        {
            Export(calls, "ErrorCalls", liftName);
        }

        protected override void OnDispose()
        {
            Messenger.Default.Unregister<SolverErrorResponse>(this, Solve);
            _localPlan?.Dispose();
            CheckingCalls.Dispose();
            AlarmCalls.Dispose();
            ErrorCalls.Dispose();
        }

        private static void Export<T>(IEnumerable<T> calls, string name, string liftName)
        {
            var fileName = Csv.AskFileName(name + "_" + liftName + ".csv");
            if (fileName != null)
                EntityRow.Write(fileName, calls);
        }

        private void ShowPlan()
        {
            _localPlan?.Dispose();
            _localPlan = Plan == null ? null : new Plan(Plan);
            if (_localPlan != null)
                PlansManagerViewModel.Receive(_localPlan);
            OnPropertyChanged("Plan");
            OnPropertyChanged("LocalPlan");
        }

        private bool OfLift(IEntityBase call)
        {
            return _lift != null && (LIFT)((dynamic)call).lift == _lift.Entity;
        }

        /// <summary>
        /// The logged user solves the error call now, with the note.
        /// </summary>
        private void Solve(SolverErrorResponse response)
        {
            var call = (ERROR_CALL)response.Data.Entity;
            call.solver = LoggedUser.User.Entity;
            call.solution_time = DateTime.Now;
            call.note = response.Note;
        }
    }
}
