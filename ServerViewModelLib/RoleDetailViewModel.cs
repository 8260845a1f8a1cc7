/*
 * Listens on the default messenger for a selected ROLE and keeps it as Role. Each new role
 * rebuilds Rights by reflection, one RoleRight per int property declared on ROLE itself. Each
 * RoleRight shows such a property as a checkbox, reading and writing it as 1 or 0 on that role.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppLib;
using GalaSoft.MvvmLight.Messaging;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The role selected on the roles page and its right flags.
    /// </summary>
    public class RoleDetailViewModel : ViewModelBase
    {
        private ROLE _role;

        public RoleDetailViewModel()
        {
            Messenger.Default.Register<GenericMessage<ROLE>>(this, RoleSelected);
        }

        public ROLE Role
        {
            get { return _role; }
            private set
            {
                _role = value;
                // Inherited properties and properties that are not int are skipped; a null role
                // gives null Rights, not an empty list.
                Rights = value == null ? null : typeof(ROLE).GetProperties().Where(p => p.DeclaringType == typeof(ROLE) && p.PropertyType == typeof(int))
                    .Select(p => new RoleRight(value, p)).ToList();
                OnPropertyChanged("Role");
                OnPropertyChanged("Rights");
            }
        }

        /// <summary>
        /// One item per right flag of the role.
        /// </summary>
        public List<RoleRight> Rights { get; private set; }

        protected override void OnDispose()
        {
            // Stops the role messages registered in the constructor.
            Messenger.Default.Unregister(this);
        }

        private void RoleSelected(GenericMessage<ROLE> message)
        {
            Role = message.Content;
        }
    }

    /// <summary>
    /// A right flag of a role, named as its column.
    /// </summary>
    public class RoleRight
    {
        private readonly ROLE _role;
        private readonly PropertyInfo _flag;

        public RoleRight(ROLE role, PropertyInfo flag)
        {
            _role = role;
            _flag = flag;
        }

        public string Name { get { return _flag.Name; } }

        public bool IsChecked
        {
            // Any value other than 1, such as 2, reads as unchecked; setting writes back only 1 or
            // 0.
            get { return (int)_flag.GetValue(_role) == 1; }
            set { _flag.SetValue(_role, value ? 1 : 0); }
        }
    }
}
