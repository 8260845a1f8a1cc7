using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using serverModelLib.Model;
using ServerViewModelLib;

namespace ControlPanel
{
    /// <summary>
    /// The server's licence: the users and intercoms its LICENSE row grants against those in use.
    /// A group type licence (the PARAM row the licence type page keeps) grants them per lift group
    /// (LIFT_GROUP.license_users/_intercoms), never more than the LICENSE row grants. It changes
    /// with those rows and their values.
    /// </summary>
    public class License : IDisposable
    {
        private static License _instance;
        private readonly ObservableCollection<LICENSE> _licenses;
        private readonly ObservableCollection<USER> _users;
        private readonly ObservableCollection<LIFT> _lifts;
        private readonly ObservableCollection<LIFT_GROUP> _groups;
        private readonly ObservableCollection<PARAM> _params;

        public event Action LicenseChanged;

        private License()
        {
            var manager = EntityManagerProxy.Manager;
            _licenses = manager.GetRepository<LICENSE>().Items;
            _users = manager.GetRepository<USER>().Items;
            _lifts = manager.GetRepository<LIFT>().Items;
            _groups = manager.GetRepository<LIFT_GROUP>().Items;
            _params = manager.GetRepository<PARAM>().Items;
            foreach (var collection in Collections)
                collection.CollectionChanged += Changed;
            Watch(_licenses, true);
            Watch(_params, true);
        }

        /// <summary>
        /// The session's licence; a new one after Dispose.
        /// </summary>
        public static License Instance
        {
            get { return _instance ?? (_instance = new License()); }
        }

        public static int Users
        {
            get { return Instance.IsGroupTypeLicense ? Math.Min(Instance._groups.Sum(g => g.license_users), Instance.Row?.users ?? 0) : Instance.Row?.users ?? 0; }
        }

        public static int Intercoms
        {
            get { return Instance.IsGroupTypeLicense ? Math.Min(Instance._groups.Sum(g => g.license_intercoms), Instance.Row?.lifts ?? 0) : Instance.Row?.lifts ?? 0; }
        }

        public static int UsersUsed
        {
            get { return Instance._users.Count; }
        }

        public static int IntercomsUsed
        {
            get { return Instance._lifts.Count; }
        }

        public bool IsGroupTypeLicense
        {
            get { return _params.Any(p => p.name == ConfigManagerViewModel.LicenseTypeParam && p.value == "1"); }
        }

        /// <summary>
        /// The hours of temporary use left before the functions are limited.
        /// </summary>
        public int TemporaryHoursToExpire
        {
            get { return Row == null ? 0 : Row.expire_hours - Row.used_temporary_hours; }
        }

        private LICENSE Row
        {
            get { return _licenses.FirstOrDefault(); }
        }

        private INotifyCollectionChanged[] Collections
        {
            get { return new INotifyCollectionChanged[] { _licenses, _users, _lifts, _groups, _params }; }
        }

        public void Dispose()
        {
            foreach (var collection in Collections)
                collection.CollectionChanged -= Changed;
            Watch(_licenses, false);
            Watch(_params, false);
            if (_instance == this)
                _instance = null;
        }

        private void Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender == _licenses || sender == _params)
            {
                Watch(e.OldItems, false);
                Watch(e.NewItems, true);
            }
            LicenseChanged?.Invoke();
        }

        /// <summary>
        /// Follows (or stops following) the values of these LICENSE and PARAM rows.
        /// </summary>
        private void Watch(IList rows, bool on)
        {
            foreach (INotifyPropertyChanged row in rows ?? new object[0])
            {
                row.PropertyChanged -= RowChanged;
                if (on)
                    row.PropertyChanged += RowChanged;
            }
        }

        private void RowChanged(object sender, PropertyChangedEventArgs e)
        {
            LicenseChanged?.Invoke();
        }
    }
}
