/*
 * Finds the logged-in user's USER row and publishes it as a static User, with IsAdmin and Rights
 * taken from the user's ROLE. Init must run first. It drops any earlier subscription, stores the
 * username and watches the USER collection. If the row is not there yet, each change to the
 * collection tries the lookup again. When the row is found, UserIsReady is raised. After that, a
 * change that removes the row raises LogoutUser.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using AppLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// A user as the program sees it: the USER row with what its role allows.
    /// </summary>
    public class User
    {
        public User(USER entity)
        {
            Entity = entity;
        }

        public USER Entity { get; }
        /// <summary>
        /// Admin only when the role's name is exactly "DB_ADMIN"; a user with no role is never
        /// admin.
        /// </summary>
        public bool IsAdmin { get { return Entity.role?.name == "DB_ADMIN"; } }
        /// <summary>
        /// A new Rights is built from the current role on each read, so a role swapped on the row
        /// is seen at the next read.
        /// </summary>
        public Rights Rights { get { return new Rights(Entity.role); } }
        public IEnumerable<LIFT_GROUP> LiftGroups { get { return Entity.lift_groups; } }
        public int SipPort { get { return Entity.sip_port; } }
        public int SipRtpPort { get { return Entity.sip_rtp_port; } }
    }

    /// <summary>
    /// The right flags of a ROLE row.
    /// </summary>
    public class Rights
    {
        private readonly ROLE _role;

        public Rights(ROLE role)
        {
            _role = role;
        }

        /// <summary>
        /// Each flag is granted only when its column holds 1; any other value, or a null role,
        /// gives false.
        /// </summary>
        public bool LiftManagement { get { return _role?.lift_management == 1; } }
        public bool LiftManagementCreateLift { get { return _role?.lift_management_create_lift == 1; } }
        public bool LiftManagementDeleteLift { get { return _role?.lift_management_delete_lift == 1; } }
        public bool ImportLifts { get { return _role?.import_lifts == 1; } }
        public bool UserManagement { get { return _role?.user_management == 1; } }
        public bool RoleManagement { get { return _role?.role_management == 1; } }
        public bool GroupManagement { get { return _role?.group_management == 1; } }
        public bool CheckingCallsSettings { get { return _role?.checking_calls_settings == 1; } }
        public bool EmailServer { get { return _role?.email_server == 1; } }
        public bool Maps { get { return _role?.maps == 1; } }
        public bool Plans { get { return _role?.plans == 1; } }
        public bool Storages { get { return _role?.storages == 1; } }
        public bool LogsAlarmCalls { get { return _role?.logs_alarm_calls == 1; } }
        public bool LogsCheckingCalls { get { return _role?.logs_checking_calls == 1; } }
        public bool LogsOutgoingCalls { get { return _role?.logs_outgoing_calls == 1; } }
        public bool LogsErrorCalls { get { return _role?.logs_error_calls == 1; } }
        public bool SurveillanceGlobalMap { get { return _role?.surveillance_global_map == 1; } }
        public bool ExportLifts { get { return _role?.export_lifts == 1; } }
        public bool ExportUsers { get { return _role?.export_users == 1; } }
        public bool ExportCalls { get { return _role?.export_calls == 1; } }
        public bool ImportUsers { get { return _role?.import_users == 1; } }
        public bool License { get { return _role?.license == 1; } }
    }

    /// <summary>
    /// The user who logged in: found among the USER rows once they are read.
    /// </summary>
    public class LoggedUser
    {
        private ObservableCollection<USER> _users;
        private string _username;

        /// <summary>
        /// Static, so every view model sees the same user; null after ClearUser until FindUser
        /// finds the row.
        /// </summary>
        public static User User { get; private set; }

        /// <summary>
        /// The logged user's row is there and User is set.
        /// </summary>
        public static event Action UserIsReady;

        /// <summary>
        /// The logged user's row was deleted: the session must end.
        /// </summary>
        public static event Action LogoutUser;

        public void Init(LoginContext context)
        {
            // Unsubscribes any earlier collection first, so repeated Init calls never leave two
            // handlers retrying the lookup.
            ClearUser();
            _username = context.Username;
            _users = EntityManagerProxy.Manager.GetRepository<USER>().Items;
            _users.CollectionChanged += UsersChanged;
            // When the rows are not read yet, this returns without a user and UsersChanged retries
            // on later changes.
            FindUser();
        }

        public void ClearUser()
        {
            if (_users != null)
                _users.CollectionChanged -= UsersChanged;
            _users = null;
            User = null;
        }

        private void UsersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Before the user is found, any change retries the lookup. Afterwards, Contains
            // compares entity references, and LogoutUser is raised while User stays set.
            if (User == null)
                FindUser();
            else if (!_users.Contains(User.Entity))
                LogoutUser?.Invoke();
        }

        private void FindUser()
        {
            // The username match uses string equality, so case counts; if several rows match, the
            // first one wins.
            var user = _users.FirstOrDefault(u => u.username == _username);
            if (user == null)
                return;
            User = new User(user);
            // Raised at most once per Init, because UsersChanged stops calling FindUser once User
            // is set.
            UserIsReady?.Invoke();
        }
    }
}
