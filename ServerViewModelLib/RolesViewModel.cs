/*
 * Lists the rows of the ROLE repository, creates roles under the first free default name and
 * deletes the roles selected in the list. Setting SelectedItem shows the detail again and sends
 * the role, including null, through the default messenger. SetRoleStateView(true) hides the
 * detail.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The roles page: the roles, create and delete. The selected role is sent to the detail as a
    /// GenericMessage of ROLE.
    /// </summary>
    public class RolesViewModel : ViewModelBase
    {
        private readonly IEntityRepository<ROLE> _repository;
        private ROLE _selectedItem;
        private bool _isDetailVisible = true;

        public RolesViewModel()
        {
            _repository = EntityManagerProxy.Manager.GetRepository<ROLE>();
            CreateRoleCmd = new RelayCommand(p => CreateRole(), "CreateRole");
            DeleteCmd = new RelayCommand(Delete, p => CanDelete(), "DeleteRole");
        }

        public ObservableCollection<ROLE> Roles { get { return _repository.Items; } }

        /// <summary>
        /// The roles selected in the list; Delete deletes them.
        /// </summary>
        public ObservableCollection<ROLE> SelectedItems { get; } = new ObservableCollection<ROLE>();

        public ROLE SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // Passing false sets IsDetailVisible back to true, so a single selection always
                // shows the detail.
                SetRoleStateView(false);
                OnPropertyChanged("SelectedItem");
                // The message is sent even when value is null, so the detail is told that the
                // selection was cleared.
                Messenger.Default.Send(new GenericMessage<ROLE>(value));
            }
        }

        /// <summary>
        /// False while several roles are selected.
        /// </summary>
        public bool IsDetailVisible
        {
            get { return _isDetailVisible; }
            private set { _isDetailVisible = value; OnPropertyChanged("IsDetailVisible"); }
        }

        public ICommand CreateRoleCmd { get; }
        public ICommand DeleteCmd { get; }

        public void SetRoleStateView(bool isStateView)
        {
            IsDetailVisible = !isStateView;
        }

        public void CreateRole()
        {
            // Takes the first free number from 1 upward: if role1 and role2 exist, the new role is
            // role3.
            var n = 1;
            while (Roles.Any(r => r.name == "role" + n))
                n++;
            var role = _repository.New();
            role.name = "role" + n;
            // The new role is selected only when Save reports success.
            if (_repository.Save(role))
                SelectedItem = role;
        }

        public bool CanDelete()
        {
            return SelectedItems.Count > 0;
        }

        public void Delete(object parameter)
        {
            // Loops over a copy, so the loop still works if SelectedItems changes while roles are
            // deleted.
            foreach (var role in SelectedItems.ToList())
                _repository.Delete(role);
        }
    }
}
