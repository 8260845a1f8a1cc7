/*
 * Exposes the license type as two complementary booleans over one PARAM row found by name,
 * creating and saving that row on the first change. Any change to the PARAM collection, or a set
 * made through here, raises both properties. Edits to the row's value made elsewhere raise
 * nothing, because only the collection is watched.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using AppLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The license type, common or group. It is the PARAM row named "license_type": "0" common,
    /// "1" group; without the row it is common.
    /// </summary>
    public class ConfigManagerViewModel : ViewModelBase
    {
        public const string LicenseTypeParam = "license_type";
        private readonly ObservableCollection<PARAM> _params;

        public ConfigManagerViewModel()
        {
            _params = EntityManagerProxy.Manager.GetRepository<PARAM>().Items;
            _params.CollectionChanged += ParamsChanged;
        }

        public bool IsGroupType
        {
            // Any value other than "1", or no row at all, reads as common.
            get { return Param?.value == "1"; }
            set
            {
                // Setting the current value does nothing, so no row is created just for choosing
                // common when none exists yet.
                if (value == IsGroupType)
                    return;
                var param = Param;
                if (param == null)
                {
                    var repo = EntityManagerProxy.Manager.GetRepository<PARAM>();
                    param = repo.New();
                    param.name = LicenseTypeParam;
                    param.value = value ? "1" : "0";
                    // Only a new row is saved here; an existing row's value is changed in place.
                    repo.Save(param);
                }
                else
                {
                    param.value = value ? "1" : "0";
                }
                // Raised by hand because an in-place value change does not change the collection.
                ParamsChanged(null, null);
            }
        }

        public bool IsCommonType
        {
            get { return !IsGroupType; }
            set { IsGroupType = !value; }
        }

        private PARAM Param
        {
            get { return _params.FirstOrDefault(p => p.name == LicenseTypeParam); }
        }

        protected override void OnDispose()
        {
            _params.CollectionChanged -= ParamsChanged;
        }

        private void ParamsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("IsGroupType");
            OnPropertyChanged("IsCommonType");
        }
    }
}
