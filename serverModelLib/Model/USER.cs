/*
 * Wraps one generated user row as a model entity: string columns read through
 * GetStringColumnValue, Int32 and generated enum columns returned from the row, a role reference,
 * many-to-many collections of lifts and lift groups, and last_time_online stored as whole seconds
 * since 1970 UTC. Every setter drops the write on a read-only entity, otherwise calls UpdateColumn
 * and then OnPropertyChanged. Relation getters call CheckLazy with the backing field's name first,
 * and while read-only hand out a cached read-only wrapper instead of the live collection. A new
 * user gets sip_rtp_port set to 0 before bindEvents runs.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using pclibCS.Database.Model;
using pclibCS.Database;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class USER : EntityBase<GenDbUSER, USER>
    {
        public string username
        {
            get
            {
                // Strings go through GetStringColumnValue; the Int32 and enum properties further
                // down return their row fields as they are.
                return GetStringColumnValue(_row.username);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("username", value);
                OnPropertyChanged("username");
            }
        }
        public string password
        {
            get
            {
                return GetStringColumnValue(_row.password);
            }
            set
            {
                // The password reaches UpdateColumn exactly as given; this setter applies no
                // transformation.
                if (IsReadOnly) { return; }
                UpdateColumn("password", value);
                OnPropertyChanged("password");
            }
        }
        public string firstname
        {
            get
            {
                return GetStringColumnValue(_row.firstname);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("firstname", value);
                OnPropertyChanged("firstname");
            }
        }
        public string surname
        {
            get
            {
                return GetStringColumnValue(_row.surname);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("surname", value);
                OnPropertyChanged("surname");
            }
        }
        public string tel_num
        {
            get
            {
                return GetStringColumnValue(_row.tel_num);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("tel_num", value);
                OnPropertyChanged("tel_num");
            }
        }
        public string email
        {
            get
            {
                return GetStringColumnValue(_row.email);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("email", value);
                OnPropertyChanged("email");
            }
        }
        public string description
        {
            get
            {
                return GetStringColumnValue(_row.description);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("description", value);
                OnPropertyChanged("description");
            }
        }
        public Int32 user_flags
        {
            get
            {
                return _row.user_flags;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("user_flags", value);
                OnPropertyChanged("user_flags");
            }
        }

        /// <summary>
        /// Created on the first read-only access to lifts and then reused, so repeated reads return
        /// the same wrapper instance.
        /// </summary>
        private ReadOnlyObservableCollection<LIFT> _lifts_ro;
        public ICollection<LIFT> lifts
        {
            get { 
                // CheckLazy gets the backing field's name, _lifts, not the property name.
                CheckLazy("_lifts");
                if(IsReadOnly)
                {
                    // The wrapper sees later changes to _lifts but offers no way to make them; it
                    // is not reset when IsReadOnly turns false, at which point the live collection
                    // is returned instead.
                    return _lifts_ro == null ? (_lifts_ro = new ReadOnlyObservableCollection<LIFT>(_lifts)) : _lifts_ro;
                }
                else
                {
                    // While writable, callers get the live ObservableCollection, so adding or
                    // removing a lift changes this entity's collection directly.
                    return _lifts; 
                }
            }
        }
        public string company
        {
            get
            {
                return GetStringColumnValue(_row.company);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("company", value);
                OnPropertyChanged("company");
            }
        }


        /// <summary>
        /// The attribute ties this field to the role relation with FetchType.EAGER.
        /// </summary>
        [ManyToOne("role", FetchType = FetchType.EAGER)]
        private ROLE _role;
        public ROLE role
        {
            get
            {
                CheckLazy("_role");
                return this._role;
            }
            set
            {
                if (IsReadOnly) { return; }
                // The field is assigned first; UpdateColumn receives the field name _role and the
                // role object, while the notification is raised for role.
                this._role = value;
                UpdateColumn("_role", value);
                OnPropertyChanged("role");
            }
        }
        /// <summary>
        /// is_online is a plain Int32; this class does not derive it from last_time_online or keep
        /// the two in step.
        /// </summary>
        public Int32 is_online
        {
            get
            {
                return _row.is_online;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("is_online", value);
                OnPropertyChanged("is_online");
            }
        }
        public DateTime last_time_online
        {
            get
            {
                // The epoch has Kind Unspecified, and ToLocalTime treats an unspecified time as
                // UTC, so the stored seconds are read as UTC and shown in local time.
                DateTime origin = new DateTime(1970, 1, 1);
                // Example: a stored 86400 gives 1970-01-02 00:00 UTC before the local conversion.
                origin = origin.AddSeconds(_row.last_time_online);
                return origin.ToLocalTime();
            }
            set
            {
                if (IsReadOnly) { return; }
                // The value is first made UTC, so an Unspecified input is taken as local time; the
                // cast to uint drops the fraction, so 1970-01-02 00:00:30.7 UTC is stored as 86430
                // and reads back without the 0.7 seconds.
                UpdateColumn("last_time_online", (uint)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                OnPropertyChanged("last_time_online");
            }
        }
        public string sip_domain
        {
            get
            {
                return GetStringColumnValue(_row.sip_domain);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_domain", value);
                OnPropertyChanged("sip_domain");
            }
        }
        public string sip_username
        {
            get
            {
                return GetStringColumnValue(_row.sip_username);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_username", value);
                OnPropertyChanged("sip_username");
            }
        }
        public string sip_authname
        {
            get
            {
                return GetStringColumnValue(_row.sip_authname);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_authname", value);
                OnPropertyChanged("sip_authname");
            }
        }
        public string sip_password
        {
            get
            {
                return GetStringColumnValue(_row.sip_password);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_password", value);
                OnPropertyChanged("sip_password");
            }
        }
        public string sip_server
        {
            get
            {
                return GetStringColumnValue(_row.sip_server);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_server", value);
                OnPropertyChanged("sip_server");
            }
        }
        public string sip_registrar
        {
            get
            {
                return GetStringColumnValue(_row.sip_registrar);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_registrar", value);
                OnPropertyChanged("sip_registrar");
            }
        }
        public Int32 sip_reg_timeout
        {
            get
            {
                return _row.sip_reg_timeout;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_reg_timeout", value);
                OnPropertyChanged("sip_reg_timeout");
            }
        }
        /// <summary>
        /// sip_rtp_type and sip_transport_type hold generated enum types and are returned and
        /// written as those enum values.
        /// </summary>
        public GenCP_RTP_TYPE sip_rtp_type
        {
            get
            {
                return _row.sip_rtp_type;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_rtp_type", value);
                OnPropertyChanged("sip_rtp_type");
            }
        }
        public GenCP_TRANSPORT_TYPE sip_transport_type
        {
            get
            {
                return _row.sip_transport_type;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_transport_type", value);
                OnPropertyChanged("sip_transport_type");
            }
        }
        /// <summary>
        /// The only USER column with a default: a new user sets it to 0 in setDefaultValues.
        /// </summary>
        public Int32 sip_rtp_port
        {
            get
            {
                return _row.sip_rtp_port;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_rtp_port", value);
                OnPropertyChanged("sip_rtp_port");
            }
        }
        public Int32 sip_port
        {
            get
            {
                return _row.sip_port;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_port", value);
                OnPropertyChanged("sip_port");
            }
        }
        public Int32 sip_use_local
        {
            get
            {
                return _row.sip_use_local;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("sip_use_local", value);
                OnPropertyChanged("sip_use_local");
            }
        }


        /// <summary>
        /// The attribute names the USER_LIFT link type, its user_id and lift_id columns and _users,
        /// and the collection starts empty rather than null.
        /// </summary>
        [ManyToMany(typeof(USER_LIFT), "user_id", "lift_id", "_users", FetchType = FetchType.EAGER)]
        private ObservableCollection<LIFT> _lifts = new ObservableCollection<LIFT>();

        /// <summary>
        /// Cached read-only wrapper for lift_groups, built on first read-only access just like
        /// _lifts_ro.
        /// </summary>
        private ReadOnlyObservableCollection<LIFT_GROUP> _lift_groups_ro;
        /// <summary>
        /// Same shape as _lifts, linked through LIFT_GROUP_USER with user_id and lift_group_id.
        /// </summary>
        [ManyToMany(typeof(LIFT_GROUP_USER), "user_id", "lift_group_id", "_users", FetchType = FetchType.EAGER)]
        private ObservableCollection<LIFT_GROUP> _lift_groups = new ObservableCollection<LIFT_GROUP>();
        public ICollection<LIFT_GROUP> lift_groups
        {
            get { 
                CheckLazy("_lift_groups");
                if(IsReadOnly)
                {
                    return _lift_groups_ro == null ? (_lift_groups_ro = new ReadOnlyObservableCollection<LIFT_GROUP>(_lift_groups)) : _lift_groups_ro;
                }
                else
                {
                    return _lift_groups; 
                }
            }
        }

        /// <summary>
        /// Builds a new user not tied to a loaded row; sip_rtp_port is set before bindEvents is
        /// called.
        /// </summary>
        internal USER(ServerModel model, ModelMapper mapper) : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Wraps an existing row and keeps its stored sip_rtp_port and other values, since
        /// setDefaultValues is skipped.
        /// </summary>
        internal USER(ServerModel model, ModelMapper mapper, GenDbUSER row) : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        	// Goes through the public setter, so a read-only entity skips it; otherwise it raises
        	// a sip_rtp_port notification.
        	sip_rtp_port = 0;
        }

        /// <summary>
        /// Holds the generated row class this entity wraps.
        /// </summary>
        public static System.Type RowType = typeof(pclibCS.Generated.GeneratedTables.GenDbUSER);
    }
}
