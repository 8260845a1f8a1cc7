using System.Collections.ObjectModel;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// Creates or edits the lift's telephone number (CLIP): CREATE gives the lift the LIFT_TEL_NUM
    /// of the number, a new one when no lift has it yet; EDIT changes the number of its row.
    /// </summary>
    public class ClipEditViewModel : ViewModelBase
    {
        private readonly Lift _lift;
        private string _liftTelNumString;

        public ClipEditViewModel(Lift lift)
        {
            _lift = lift;
            TelNumbers = EntityManagerProxy.Manager.GetRepository<LIFT_TEL_NUM>().Items;
            OkCmd = new RelayCommand(p => Ok(), p => !string.IsNullOrWhiteSpace(_liftTelNumString), "ClipOk");
        }

        public ClipMessageType ReqType { get; set; }
        public LIFT_TEL_NUM LastLiftTelNumber { get; set; }

        /// <summary>
        /// The numbers the combo offers.
        /// </summary>
        public ObservableCollection<LIFT_TEL_NUM> TelNumbers { get; }

        public string LiftTelNumString
        {
            get { return _liftTelNumString; }
            set { _liftTelNumString = value; OnPropertyChanged("LiftTelNumString"); }
        }

        public ICommand OkCmd { get; }

        private void Ok()
        {
            if (ReqType == ClipMessageType.EDIT)
                LastLiftTelNumber.tel_num = _liftTelNumString;
            else
                _lift.Entity.tel_num = LiftsViewModel.TelNumber(_liftTelNumString);
            Messenger.Default.Send(new ClipResponse());
        }
    }
}
