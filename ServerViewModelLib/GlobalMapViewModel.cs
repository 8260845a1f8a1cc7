using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using AppLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// A lift on the global map, at its geocode ("latitude,longitude").
    /// </summary>
    public class LiftMapItem
    {
        public LiftMapItem(Lift lift)
        {
            Lift = lift;
        }

        public Lift Lift { get; }

        public string Location
        {
            get { return Lift.Entity.geocode; }
        }
    }

    /// <summary>
    /// Which lifts the global map shows: those of one lift group, or all.
    /// </summary>
    public class FilterFactory
    {
        public FilterFactory()
        {
        }

        public FilterFactory(FilterFactory filter)
        {
            LiftGroup = filter.LiftGroup;
        }

        public LIFT_GROUP LiftGroup { get; set; }

        public bool Matches(LIFT lift)
        {
            return LiftGroup == null || lift.lift_group == LiftGroup;
        }

        public void Reset()
        {
            LiftGroup = null;
        }

        public override bool Equals(object obj)
        {
            return obj is FilterFactory filter && filter.LiftGroup == LiftGroup;
        }

        public override int GetHashCode()
        {
            return LiftGroup == null ? 0 : LiftGroup.GetHashCode();
        }
    }

    /// <summary>
    /// The filter dialog's data: the filter edited and the lift groups to choose from.
    /// </summary>
    public class FilterViewModel : ViewModelBase
    {
        public FilterViewModel(FilterFactory filter)
        {
            Filter = filter;
        }

        public FilterFactory Filter { get; }

        public ObservableCollection<LIFT_GROUP> Groups
        {
            get { return EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>().Items; }
        }

        public void Reset()
        {
            Filter.Reset();
            OnPropertyChanged("Filter");
        }
    }

    /// <summary>
    /// The lifts with a geocode that pass the filter and the search, for the global map.
    /// </summary>
    public class GlobalMapViewModel : ViewModelBase
    {
        private readonly ObservableCollection<LIFT> _lifts;
        private LiftMapItem _selectedLift;
        private string _search;

        public GlobalMapViewModel()
        {
            _lifts = EntityManagerProxy.Manager.GetRepository<LIFT>().Items;
            _lifts.CollectionChanged += LiftsChanged;
            RefreshCmd = new RelayCommand(p => RefereshLifts(), "RefreshLifts");
            ResetCmd = new RelayCommand(p =>
            {
                Filter.Reset();
                UpdateIsFilterSet();
                RefereshLifts();
            }, p => IsFilterSet, "ResetFilter");
            RefereshLifts();
        }

        /// <summary>
        /// The chosen lift's location, empty when none is chosen.
        /// </summary>
        public event Action<string> LiftSelectionChanged;

        public ObservableCollection<LiftMapItem> Lifts { get; } = new ObservableCollection<LiftMapItem>();
        public FilterFactory Filter { get; set; } = new FilterFactory();
        public bool IsFilterSet { get; private set; }
        public ICommand RefreshCmd { get; }
        public ICommand ResetCmd { get; }

        /// <summary>
        /// Shows only the lifts whose name contains it.
        /// </summary>
        public string Search
        {
            get { return _search; }
            set
            {
                _search = value;
                RefereshLifts();
            }
        }

        public LiftMapItem SelectedLift
        {
            get { return _selectedLift; }
            set
            {
                if (_selectedLift != null)
                    _selectedLift.Lift.IsSelected = false;
                _selectedLift = value;
                if (value != null)
                    value.Lift.IsSelected = true;
                OnPropertyChanged("SelectedLift");
                LiftSelectionChanged?.Invoke(value?.Location);
            }
        }

        public void UpdateIsFilterSet()
        {
            IsFilterSet = !Filter.Equals(new FilterFactory());
            OnPropertyChanged("IsFilterSet");
        }

        /// <summary>
        /// Drops the lifts deleted or no longer shown and adds those now shown, keeping the others and the choice.
        /// </summary>
        public void RefereshLifts()
        {
            foreach (var item in Lifts.Where(i => !_lifts.Contains(i.Lift.Entity) || !IsShown(i.Lift.Entity)).ToList())
            {
                Lifts.Remove(item);
                item.Lift.Detach();
            }
            foreach (var lift in _lifts.Where(l => IsShown(l) && Lifts.All(i => i.Lift.Entity != l)))
                Lifts.Add(new LiftMapItem(new Lift(lift)));
        }

        /// <summary>
        /// Puts the lift's marker over the others: the layer draws its items in their order.
        /// </summary>
        public void SetTopMostLift(Lift lift)
        {
            var item = Lifts.FirstOrDefault(i => i.Lift == lift);
            if (item != null)
                Lifts.Move(Lifts.IndexOf(item), Lifts.Count - 1);
        }

        protected override void OnDispose()
        {
            _lifts.CollectionChanged -= LiftsChanged;
            foreach (var item in Lifts)
                item.Lift.Detach();
        }

        private bool IsShown(LIFT lift)
        {
            return !string.IsNullOrEmpty(lift.geocode) && Filter.Matches(lift)
                && GroupsViewModel.Matches(lift.name ?? "", Search);
        }

        private void LiftsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefereshLifts();
        }
    }
}
