/*
 * Edits the MAP rows in place through their repository. Maps is the repository's own collection.
 * AddCmd saves a new row with the default API key and selects it. DeleteCmd deletes the selected
 * row.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using AppLib;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The map providers: the MAP rows, edited in place.
    /// </summary>
    public class MapsManagerViewModel : ViewModelBase
    {
        private readonly IEntityRepository<MAP> _repo;
        private MAP _selectedMap;

        public MapsManagerViewModel()
        {
            _repo = EntityManagerProxy.Manager.GetRepository<MAP>();
            AddCmd = new RelayCommand(p => AddMap(), "AddMap");
            // Can run only while a map is selected, so Delete is never handed null by this
            // command.
            DeleteCmd = new RelayCommand(p => _repo.Delete(SelectedMap), p => SelectedMap != null, "DeleteMap");
        }

        public ObservableCollection<MAP> Maps
        {
            // Returns the repository's collection itself rather than a copy, so the view follows
            // its changes without a refresh.
            get { return _repo.Items; }
        }

        public MAP SelectedMap
        {
            get { return _selectedMap; }
            set
            {
                _selectedMap = value;
                OnPropertyChanged("SelectedMap");
            }
        }

        public ICommand AddCmd { get; }
        public ICommand DeleteCmd { get; }

        /// <summary>
        /// A new provider with the default API key, selected.
        /// </summary>
        public void AddMap()
        {
            var map = _repo.New();
            map.key = Consts.DefaultMapApiKey;
            _repo.Save(map);
            SelectedMap = map;
        }
    }
}
