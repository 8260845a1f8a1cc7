using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using pclibCS.Protocol.Transactions;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    public enum PlanRequestEnum
    {
        Add,
        Download,
        Change
    }

    /// <summary>
    /// Asks the plans page for what needs its dialogs: a file to add or to change the plan to, or
    /// where to save the plan.
    /// </summary>
    public class PlanRequest
    {
        public PlanRequestEnum Request { get; set; }
    }

    /// <summary>
    /// A PLAN row and, once received from the plans storage, a local copy of its image.
    /// </summary>
    public class Plan : ViewModelBase
    {
        private string _localPath;

        public Plan(PLAN entity)
        {
            Entity = entity;
            Entity.PropertyChanged += EntityChanged;
        }

        public PLAN Entity { get; }

        public string Name
        {
            get { return Entity.name; }
            set { Entity.name = value; }
        }

        /// <summary>
        /// The image's file name in the plans storage.
        /// </summary>
        public string FileName
        {
            get { return Entity.file_name; }
        }

        public string LocalPath
        {
            get { return _localPath; }
            set
            {
                _localPath = value;
                OnPropertyChanged("LocalPath");
            }
        }

        protected override void OnDispose()
        {
            Entity.PropertyChanged -= EntityChanged;
        }

        private void EntityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "name")
                OnPropertyChanged("Name");
            else if (e.PropertyName == "file_name")
                OnPropertyChanged("FileName");
        }
    }

    /// <summary>
    /// The plans: PLAN rows whose images are files in the plans storage, and the lifts placed on the
    /// selected one.
    /// </summary>
    public class PlansManagerViewModel : ViewModelBase
    {
        private readonly IEntityRepository<PLAN> _repo;
        private readonly ObservableCollection<LIFT> _lifts;
        private Plan _selectedPlan;

        public PlansManagerViewModel()
        {
            _repo = EntityManagerProxy.Manager.GetRepository<PLAN>();
            _repo.Items.CollectionChanged += RowsChanged;
            _lifts = EntityManagerProxy.Manager.GetRepository<LIFT>().Items;
            _lifts.CollectionChanged += LiftsChanged;
            LiftsChanged(null, null);
            AddPlanCmd = new RelayCommand(p => AddPlan(), p => CanAddPlan(), "AddPlan");
            DeleteCmd = new RelayCommand(p => Delete(), p => IsPlanSelected(), "DeletePlan");
            ChangePlanCmd = new RelayCommand(p => Request(PlanRequestEnum.Change), p => IsPlanSelected() && CanAddPlan(), "ChangePlan");
            DownloadPlanCmd = new RelayCommand(p => Request(PlanRequestEnum.Download), p => SelectedPlan?.LocalPath != null, "DownloadPlan");
            RowsChanged(null, null);
        }

        public ObservableCollection<Plan> Plans { get; } = new ObservableCollection<Plan>();

        public Plan SelectedPlan
        {
            get { return _selectedPlan; }
            set
            {
                _selectedPlan = value;
                OnPropertyChanged("SelectedPlan");
                OnPropertyChanged("Lifts");
                if (value != null && value.LocalPath == null)
                    Receive(value);
            }
        }

        /// <summary>
        /// The lifts on the selected plan.
        /// </summary>
        public IEnumerable<LIFT> Lifts
        {
            get { return SelectedPlan == null ? null : _lifts.Where(l => l.plan == SelectedPlan.Entity).ToList(); }
        }

        public ICommand AddPlanCmd { get; }
        public ICommand DeleteCmd { get; }
        public ICommand ChangePlanCmd { get; }
        public ICommand DownloadPlanCmd { get; }

        public bool CanAddPlan()
        {
            return Storages.PlansStorage != null;
        }

        public bool IsPlanSelected()
        {
            return SelectedPlan != null;
        }

        /// <summary>
        /// Asks the page for the image file to add.
        /// </summary>
        public void AddPlan()
        {
            Request(PlanRequestEnum.Add);
        }

        /// <summary>
        /// Sends the image into the plans storage, then adds its plan, named as the file, and selects it.
        /// </summary>
        public void AddPlan(string fileName, string safeFileName)
        {
            var name = FreeFileName(safeFileName, null);
            var send = new SendFile(RemotePath(name), fileName);
            ServerFiles.Run(() =>
            {
                if (send.Error)
                    return;
                var row = _repo.New();
                row.name = Path.GetFileNameWithoutExtension(safeFileName);
                row.file_name = name;
                _repo.Save(row);
                SelectedPlan = Plans.FirstOrDefault(p => p.Entity == row);
            }, send);
        }

        /// <summary>
        /// Replaces the selected plan's image by the file.
        /// </summary>
        public void ChangePlan(string fileName, string safeFileName)
        {
            var plan = SelectedPlan;
            var old = plan.FileName;
            var name = FreeFileName(safeFileName, plan.Entity);
            var send = new SendFile(RemotePath(name), fileName);
            var transactions = name == old ? new Transaction[] { send } : new Transaction[] { send, new FileRemove(RemotePath(old)) };
            ServerFiles.Run(() =>
            {
                if (send.Error)
                    return;
                plan.Entity.file_name = name;
                plan.LocalPath = null;
                if (plan == SelectedPlan)
                    Receive(plan);
            }, transactions);
        }

        /// <summary>
        /// Deletes the selected plan and its image.
        /// </summary>
        public void Delete()
        {
            var plan = SelectedPlan;
            ServerFiles.Run(() => { }, new FileRemove(RemotePath(plan.FileName)));
            _repo.Delete(plan.Entity);
        }

        protected override void OnDispose()
        {
            _repo.Items.CollectionChanged -= RowsChanged;
            _lifts.CollectionChanged -= LiftsChanged;
            foreach (var lift in _lifts)
                lift.PropertyChanged -= LiftChanged;
            foreach (var plan in Plans)
                plan.Dispose();
        }

        private void Request(PlanRequestEnum request)
        {
            Messenger.Default.Send(new PlanRequest { Request = request });
        }

        /// <summary>
        /// Receives the plan's image into a new local file: the one shown before may still be open.
        /// </summary>
        internal static void Receive(Plan plan)
        {
            var local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(plan.FileName));
            var recv = new RecvFile(RemotePath(plan.FileName), local);
            ServerFiles.Run(() =>
            {
                if (!recv.Error)
                    plan.LocalPath = local;
            }, recv);
        }

        private static string RemotePath(string fileName)
        {
            return Storages.PlansStorage.FullPath.TrimEnd('/') + "/" + fileName;
        }

        /// <summary>
        /// The file name, or "name (2).ext" and so on when another plan's image has it.
        /// </summary>
        private string FreeFileName(string safeFileName, PLAN except)
        {
            var name = safeFileName;
            for (var i = 2; _repo.Items.Any(r => r != except && r.file_name == name); i++)
                name = Path.GetFileNameWithoutExtension(safeFileName) + " (" + i + ")" + Path.GetExtension(safeFileName);
            return name;
        }

        private void RowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var plan in Plans.Where(p => !_repo.Items.Contains(p.Entity)).ToList())
            {
                Plans.Remove(plan);
                plan.Dispose();
                if (plan == SelectedPlan)
                    SelectedPlan = null;
            }
            foreach (var row in _repo.Items.Where(r => Plans.All(p => p.Entity != r)))
                Plans.Add(new Plan(row));
        }

        /// <summary>
        /// Follows the lifts and the plans they are placed on.
        /// </summary>
        private void LiftsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var lift in _lifts)
            {
                lift.PropertyChanged -= LiftChanged;
                lift.PropertyChanged += LiftChanged;
            }
            OnPropertyChanged("Lifts");
        }

        private void LiftChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "plan")
                OnPropertyChanged("Lifts");
        }
    }
}
