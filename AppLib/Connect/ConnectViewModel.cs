using System;

namespace AppLib.Connect
{
    /// <summary>
    /// The connect screen: the host, port and user of the last connection, the password, and
    /// connecting (or interrupting it) through LnMain. The password is forgotten once logged in,
    /// when the main window leaves the screen.
    /// </summary>
    public class ConnectViewModel : ViewModelBase
    {
        private readonly LnMain _lnMain;
        private readonly ConnectRepository _repository;
        private readonly ConnectTcpRepository _tcpRepository;
        private string _password;
        private string _headerString;

        /// <summary>
        /// The owner (the main window) is not used: the main window shows the connection errors
        /// itself. The last two are the repositories of other kinds of connection, which this
        /// program does not have (it passes null).
        /// </summary>
        public ConnectViewModel(object owner, LnMain lnMain, ConnectRepository repository, ConnectTcpRepository tcpRepository, object otherRepository1, object otherRepository2)
        {
            _lnMain = lnMain;
            _repository = repository;
            _tcpRepository = tcpRepository;
            if (_tcpRepository.Connection.Port == 0)
                _tcpRepository.Connection.Port = lnMain.DefaultHostPort;
            ConnectCmd = new RelayCommand(param => _lnMain.Connect(Host, Port, User, _password), param => !_lnMain.IsConnected && !_lnMain.IsConnecting, "Connect");
            InterruptCmd = new RelayCommand(param => _lnMain.InterruptConnecting(), param => _lnMain.IsConnecting, "Interrupt");
        }

        /// <summary>
        /// Asks the view to show this password.
        /// </summary>
        public event Action<string> PasswordChanged;
        public event Action<string> UsbPasswordChanged;

        public RelayCommand ConnectCmd { get; }
        public RelayCommand InterruptCmd { get; }

        public string HeaderString
        {
            get { return _headerString; }
            set
            {
                _headerString = value;
                OnPropertyChanged("HeaderString");
            }
        }

        public string Host
        {
            get { return _tcpRepository.Connection.Host; }
            set { _tcpRepository.Connection.Host = value; }
        }

        public int Port
        {
            get { return _tcpRepository.Connection.Port; }
            set { _tcpRepository.Connection.Port = value; }
        }

        public string User
        {
            get { return _repository.User; }
            set { _repository.User = value; }
        }

        public void SetEvents()
        {
        }

        /// <summary>
        /// The screen is left once logged in: the password is forgotten, in the view too, which
        /// still listens.
        /// </summary>
        public void DisposeEvents()
        {
            _password = null;
            PasswordChanged?.Invoke(string.Empty);
        }

        /// <summary>
        /// The password the user typed in the view.
        /// </summary>
        public void SetPassword(string password)
        {
            _password = password;
        }

        /// <summary>
        /// This program connects over TCP only: there is no USB password.
        /// </summary>
        public void SetUsbPassword(string password)
        {
        }
    }
}
