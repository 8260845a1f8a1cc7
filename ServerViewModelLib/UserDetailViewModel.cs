using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The detail of the user selected on the users page: account, password, role, groups and the
    /// SIP settings, where a port of 0 means automatic.
    /// </summary>
    public class UserDetailViewModel : ViewModelBase
    {
        private const int DefaultSipPort = 5060;
        private const int DefaultRtpPort = 4000;
        private User _user;

        public UserDetailViewModel()
        {
            ChangeGroupsCmd = new RelayCommand(p => Messenger.Default.Send(new CreateUserRequest { User = User }), p => User?.Entity.Accepted == true, "ChangeGroups");
        }

        public User User
        {
            get { return _user; }
            private set
            {
                if (_user != null)
                    _user.Entity.PropertyChanged -= EntityChanged;
                _user = value;
                _user.Entity.PropertyChanged += EntityChanged;
                OnPropertyChanged("User");
                OnPropertyChanged("SipPort");
                OnPropertyChanged("SipRtpPort");
                OnPropertyChanged("IsSipPortAutomatic");
                OnPropertyChanged("IsSipRtpPortAutomatic");
            }
        }

        public ObservableCollection<ROLE> Roles { get { return EntityManagerProxy.Manager.GetRepository<ROLE>().Items; } }

        /// <summary>
        /// Asks the users page for the user's groups.
        /// </summary>
        public ICommand ChangeGroupsCmd { get; }

        public bool IsSipPortAutomatic
        {
            get { return User.SipPort == 0; }
            set { User.Entity.sip_port = value ? 0 : DefaultSipPort; }
        }

        public bool IsSipRtpPortAutomatic
        {
            get { return User.SipRtpPort == 0; }
            set { User.Entity.sip_rtp_port = value ? 0 : DefaultRtpPort; }
        }

        /// <summary>
        /// Shows a blank user, with no role and so no rights, until one is selected.
        /// </summary>
        public void SetUserWithoutRights()
        {
            User = new User(EntityManagerProxy.Manager.GetRepository<USER>().New());
        }

        /// <summary>
        /// Follows the selection of the users page and the changes of the user's groups.
        /// </summary>
        public void InitializeEventSystem()
        {
            Messenger.Default.Register<GenericMessage<User>>(this, UserSelected);
            Messenger.Default.Register<CreateUserResponse>(this, GroupsChanged);
        }

        protected override void OnDispose()
        {
            Messenger.Default.Unregister(this);
            if (_user != null)
                _user.Entity.PropertyChanged -= EntityChanged;
        }

        private void UserSelected(GenericMessage<User> message)
        {
            if (message.Content == null)
                SetUserWithoutRights();
            else
                User = message.Content;
        }

        private void GroupsChanged(CreateUserResponse response)
        {
            OnPropertyChanged("User");
        }

        private void EntityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "sip_port")
            {
                OnPropertyChanged("SipPort");
                OnPropertyChanged("IsSipPortAutomatic");
            }
            else if (e.PropertyName == "sip_rtp_port")
            {
                OnPropertyChanged("SipRtpPort");
                OnPropertyChanged("IsSipRtpPortAutomatic");
            }
            else if (e.PropertyName == "role")
                OnPropertyChanged("User");
        }
    }
}
