/*
 * Backs the lift groups page and its lift-assignment detail. GroupsViewModel lists the groups
 * whose name holds the search text, creates and deletes groups, and publishes the selection
 * through the static SelectedGroupChanged event. LiftGroupViewModel listens to that event and
 * splits the lifts into those of the selected group and all others, moving a lift by setting
 * LIFT.lift_group. Both watch their repository collection and raise their list properties again on
 * any change. Both unhook their handlers in OnDispose, and LiftGroupViewModel also leaves the
 * static event there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using AppLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The lift groups page: the groups whose name holds the search text, the selected one, and
    /// creating and deleting groups.
    /// </summary>
    public class GroupsViewModel : ViewModelBase
    {
        /// <summary>
        /// The live repository collection. Groups filters it anew on each read, so GroupsChanged
        /// only needs to raise the property.
        /// </summary>
        private readonly ObservableCollection<LIFT_GROUP> _groups = EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>().Items;
        private LIFT_GROUP _selectedItem;
        private string _search = "";
        /// <summary>
        /// Set by SetGroupStateView; every new selection clears it, so the detail shows again.
        /// </summary>
        private bool _stateView;

        /// <summary>
        /// The group selected on the page, for the detail views beside the list.
        /// </summary>
        public static event Action<LIFT_GROUP> SelectedGroupChanged;

        public GroupsViewModel()
        {
            _groups.CollectionChanged += GroupsChanged;
            CreateGroupCmd = new RelayCommand(o => CreateGroup(), o => CanCreateGroup(), "CreateGroup");
            DeleteCmd = new RelayCommand(Delete, o => CanDelete(), "DeleteGroup");
        }

        public ICommand CreateGroupCmd { get; }
        public ICommand DeleteCmd { get; }

        public IEnumerable<LIFT_GROUP> Groups
        {
            // A filtered copy is made on each read. The initial empty search matches every group,
            // since IndexOf of an empty string is 0.
            get { return _groups.Where(g => Matches(g.name, _search)).ToList(); }
        }

        public LIFT_GROUP SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                _stateView = false;
                OnPropertyChanged("SelectedItem");
                OnPropertyChanged("IsDetailVisible");
                // Every detail view model listening to the static event follows the selection,
                // including null after a delete.
                SelectedGroupChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The detail shows one selected group: none is hidden, and so are several (the state view).
        /// </summary>
        public bool IsDetailVisible
        {
            get { return _selectedItem != null && !_stateView; }
        }

        public void SetGroupStateView(bool stateView)
        {
            _stateView = stateView;
            OnPropertyChanged("IsDetailVisible");
        }

        public void Search(string text)
        {
            _search = text;
            OnPropertyChanged("Groups");
        }

        public bool CanCreateGroup()
        {
            return true;
        }

        public void CreateGroup()
        {
            var repo = EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>();
            var group = repo.New();
            group.name = SharedStrings.Resources.Server_GroupsView_NewGroup;
            // The new group is selected only when Save reports success.
            if (repo.Save(group))
                SelectedItem = group;
        }

        public bool CanDelete()
        {
            return _selectedItem != null;
        }

        /// <summary>
        /// Deletes the selected group with its report; its lifts are left without a group.
        /// </summary>
        public void Delete(object parameter)
        {
            var group = _selectedItem;
            var manager = EntityManagerProxy.Manager;
            // Lifts are unassigned before the group is deleted, so no lift keeps the deleted
            // group.
            foreach (var lift in manager.GetRepository<LIFT>().Items.Where(l => l.lift_group == group).ToList())
                lift.lift_group = null;
            var reports = manager.GetRepository<REPORT>();
            // The matches are copied first, so deleting rows does not alter the sequence being
            // enumerated.
            foreach (var report in reports.Items.Where(r => r.lift_group == group).ToList())
                reports.Delete(report);
            manager.GetRepository<LIFT_GROUP>().Delete(group);
            // Raises SelectedGroupChanged(null), so the detail views drop the deleted group.
            SelectedItem = null;
        }

        /// <summary>
        /// Whether the text holds the search text, whatever the case.
        /// </summary>
        internal static bool Matches(string text, string search)
        {
            // A null search counts as empty and matches any text; for example, Matches("Tower A",
            // "tow") is true because the match starts at index 0.
            return text.IndexOf(search ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        protected override void OnDispose()
        {
            _groups.CollectionChanged -= GroupsChanged;
        }

        private void GroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Groups");
        }
    }

    /// <summary>
    /// The selected group's lifts and the lifts of other groups or none, each list with its own
    /// search; a lift is assigned to the group, or removed from it, through LIFT.lift_group.
    /// </summary>
    public class LiftGroupViewModel : ViewModelBase
    {
        private readonly ObservableCollection<LIFT> _lifts = EntityManagerProxy.Manager.GetRepository<LIFT>().Items;
        private string _assignedSearch = "";
        private string _availableSearch = "";

        public LiftGroupViewModel()
        {
            GroupsViewModel.SelectedGroupChanged += GroupChanged;
            _lifts.CollectionChanged += LiftsChanged;
            // Assigning needs a selected group and a LIFT as the command parameter; removing needs
            // only the LIFT.
            AssignLiftCmd = new RelayCommand(o => SetGroup(o, Group), o => o is LIFT && Group != null, "AssignLift");
            RemoveLiftCmd = new RelayCommand(o => SetGroup(o, null), o => o is LIFT, "RemoveLift");
        }

        public ICommand AssignLiftCmd { get; }
        public ICommand RemoveLiftCmd { get; }

        public LIFT_GROUP Group { get; private set; }

        public IEnumerable<LIFT> AssignedLifts
        {
            get { return Lifts(true, _assignedSearch); }
        }

        public IEnumerable<LIFT> AvailableLifts
        {
            get { return Lifts(false, _availableSearch); }
        }

        public void SearchAssignedLifts(string text)
        {
            _assignedSearch = text;
            OnPropertyChanged("AssignedLifts");
        }

        public void SearchAvailableLifts(string text)
        {
            _availableSearch = text;
            OnPropertyChanged("AvailableLifts");
        }

        protected override void OnDispose()
        {
            GroupsViewModel.SelectedGroupChanged -= GroupChanged;
            _lifts.CollectionChanged -= LiftsChanged;
        }

        private IEnumerable<LIFT> Lifts(bool assigned, string search)
        {
            // With no group selected, both lists are empty.
            if (Group == null)
                return new LIFT[0];
            // When assigned is false, this yields the lifts of other groups and of no group.
            return _lifts.Where(l => (l.lift_group == Group) == assigned && GroupsViewModel.Matches(l.name, search)).ToList();
        }

        private void SetGroup(object lift, LIFT_GROUP group)
        {
            ((LIFT)lift).lift_group = group;
            // Setting lift_group changes a property, not the collection, so CollectionChanged does
            // not fire; both lists are raised by hand.
            LiftsChanged(null, null);
        }

        private void GroupChanged(LIFT_GROUP group)
        {
            Group = group;
            OnPropertyChanged("Group");
            // Reuses the collection handler to raise both lift lists for the new group.
            LiftsChanged(null, null);
        }

        private void LiftsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("AssignedLifts");
            OnPropertyChanged("AvailableLifts");
        }
    }
}
