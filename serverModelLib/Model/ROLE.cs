/*
 * Wraps one generated role row as a model entity: a string name and a long series of Int32
 * columns, each returned straight from the row and written only while the entity is not read-only.
 * Every setter passes the column's name as a string literal to UpdateColumn and repeats it in
 * OnPropertyChanged, so the two stay in step only by hand. A role built from scratch runs
 * setDefaultValues, which sets is_dispatcher to 1 through its public setter before bindEvents is
 * called. A role built around a loaded row keeps whatever that row holds.
 */
using System;
using System.Linq.Expressions;

using pclibCS.Database.Model;
using pclibCS.Database;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class ROLE : EntityBase<GenDbROLE, ROLE>
    {
        public string name
        {
            get
            {
                // String columns go through GetStringColumnValue, unlike the Int32 columns below,
                // which return the row field directly with no conversion.
                return GetStringColumnValue(_row.name);
            }
            set
            {
                // On a read-only role the assignment is dropped without a notification or error,
                // so the setter gives callers no sign that nothing changed.
                if (IsReadOnly) { return; }
                UpdateColumn("name", value);
                OnPropertyChanged("name");
            }
        }
        /// <summary>
        /// From here to logs_error_calls each Int32 property maps one column of the same name; a
        /// set passes along whatever integer is given, as no range check is made here.
        /// </summary>
        public Int32 default_role
        {
            get
            {
                // Returned as stored; no mapping to a boolean or an enum happens in this getter.
                return _row.default_role;
            }
            set
            {
                if (IsReadOnly) { return; }
                // The literal must keep naming the column; renaming the property does not change
                // it, since no nameof is used.
                UpdateColumn("default_role", value);
                OnPropertyChanged("default_role");
            }
        }
        public Int32 user_management
        {
            get
            {
                return _row.user_management;
            }
            set
            {
                if (IsReadOnly) { return; }
                // Each setter writes exactly one column; changing this one leaves role_management
                // and every other column in this class untouched.
                UpdateColumn("user_management", value);
                OnPropertyChanged("user_management");
            }
        }
        public Int32 role_management
        {
            get
            {
                return _row.role_management;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("role_management", value);
                OnPropertyChanged("role_management");
            }
        }
        public Int32 lift_management
        {
            get
            {
                return _row.lift_management;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("lift_management", value);
                OnPropertyChanged("lift_management");
            }
        }
        /// <summary>
        /// Stored in its own column, separate from lift_management; in this class setting one
        /// leaves the other as it was.
        /// </summary>
        public Int32 lift_management_create_lift
        {
            get
            {
                return _row.lift_management_create_lift;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("lift_management_create_lift", value);
                OnPropertyChanged("lift_management_create_lift");
            }
        }
        /// <summary>
        /// Like the create column, this one is independent of lift_management and of
        /// lift_management_create_lift here.
        /// </summary>
        public Int32 lift_management_delete_lift
        {
            get
            {
                return _row.lift_management_delete_lift;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("lift_management_delete_lift", value);
                OnPropertyChanged("lift_management_delete_lift");
            }
        }
        public Int32 group_management
        {
            get
            {
                return _row.group_management;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("group_management", value);
                OnPropertyChanged("group_management");
            }
        }
        /// <summary>
        /// The logs_ columns are spread across the class, with logs_error_calls last; each is its
        /// own column with no grouping in code.
        /// </summary>
        public Int32 logs_alarm_calls
        {
            get
            {
                return _row.logs_alarm_calls;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("logs_alarm_calls", value);
                OnPropertyChanged("logs_alarm_calls");
            }
        }
        public Int32 logs_checking_calls
        {
            get
            {
                return _row.logs_checking_calls;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("logs_checking_calls", value);
                OnPropertyChanged("logs_checking_calls");
            }
        }
        public Int32 logs_outgoing_calls
        {
            get
            {
                return _row.logs_outgoing_calls;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("logs_outgoing_calls", value);
                OnPropertyChanged("logs_outgoing_calls");
            }
        }
        /// <summary>
        /// plans, maps and storages are three more independent Int32 columns with the same read and
        /// write path.
        /// </summary>
        public Int32 plans
        {
            get
            {
                return _row.plans;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("plans", value);
                OnPropertyChanged("plans");
            }
        }
        public Int32 maps
        {
            get
            {
                return _row.maps;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("maps", value);
                OnPropertyChanged("maps");
            }
        }
        public Int32 storages
        {
            get
            {
                return _row.storages;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("storages", value);
                OnPropertyChanged("storages");
            }
        }
        /// <summary>
        /// The planned and unplanned pairs, each split into an all-groups and a single-group
        /// column, are four separate columns; none of their setters touches another.
        /// </summary>
        public Int32 planned_actions_within_all_lift_groups
        {
            get
            {
                return _row.planned_actions_within_all_lift_groups;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("planned_actions_within_all_lift_groups", value);
                OnPropertyChanged("planned_actions_within_all_lift_groups");
            }
        }
        public Int32 planned_actions_within_single_lift_group
        {
            get
            {
                return _row.planned_actions_within_single_lift_group;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("planned_actions_within_single_lift_group", value);
                OnPropertyChanged("planned_actions_within_single_lift_group");
            }
        }
        public Int32 unplanned_actions_within_all_lift_groups
        {
            get
            {
                return _row.unplanned_actions_within_all_lift_groups;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("unplanned_actions_within_all_lift_groups", value);
                OnPropertyChanged("unplanned_actions_within_all_lift_groups");
            }
        }
        public Int32 unplanned_actions_within_single_lift_group
        {
            get
            {
                return _row.unplanned_actions_within_single_lift_group;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("unplanned_actions_within_single_lift_group", value);
                OnPropertyChanged("unplanned_actions_within_single_lift_group");
            }
        }
        /// <summary>
        /// statistics and checking_calls_settings follow the same path; neither setter validates
        /// the integer it is given.
        /// </summary>
        public Int32 statistics
        {
            get
            {
                return _row.statistics;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("statistics", value);
                OnPropertyChanged("statistics");
            }
        }
        public Int32 checking_calls_settings
        {
            get
            {
                return _row.checking_calls_settings;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("checking_calls_settings", value);
                OnPropertyChanged("checking_calls_settings");
            }
        }
        /// <summary>
        /// The export and import columns are likewise independent: setting export_lifts to 1, for
        /// example, leaves import_lifts unchanged.
        /// </summary>
        public Int32 export_lifts
        {
            get
            {
                return _row.export_lifts;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("export_lifts", value);
                OnPropertyChanged("export_lifts");
            }
        }
        public Int32 export_users
        {
            get
            {
                return _row.export_users;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("export_users", value);
                OnPropertyChanged("export_users");
            }
        }
        public Int32 export_calls
        {
            get
            {
                return _row.export_calls;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("export_calls", value);
                OnPropertyChanged("export_calls");
            }
        }
        public Int32 import_lifts
        {
            get
            {
                return _row.import_lifts;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("import_lifts", value);
                OnPropertyChanged("import_lifts");
            }
        }
        public Int32 import_users
        {
            get
            {
                return _row.import_users;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("import_users", value);
                OnPropertyChanged("import_users");
            }
        }
        /// <summary>
        /// The two surveillance_ columns are separate; writing one raises a change notification for
        /// that name only.
        /// </summary>
        public Int32 surveillance_global_map
        {
            get
            {
                return _row.surveillance_global_map;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("surveillance_global_map", value);
                OnPropertyChanged("surveillance_global_map");
            }
        }
        public Int32 surveillance_io_modules
        {
            get
            {
                return _row.surveillance_io_modules;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("surveillance_io_modules", value);
                OnPropertyChanged("surveillance_io_modules");
            }
        }
        /// <summary>
        /// is_technician has no default, so a new role starts with whatever the row type holds for
        /// it, while is_dispatcher is set to 1 in setDefaultValues.
        /// </summary>
        public Int32 is_technician
        {
            get
            {
                return _row.is_technician;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("is_technician", value);
                OnPropertyChanged("is_technician");
            }
        }
        public Int32 is_dispatcher
        {
            get
            {
                return _row.is_dispatcher;
            }
            set
            {
                if (IsReadOnly) { return; }
                // setDefaultValues goes through this setter, so the default also raises an
                // is_dispatcher notification, unless the entity is already read-only at
                // construction, in which case the default is skipped.
                UpdateColumn("is_dispatcher", value);
                OnPropertyChanged("is_dispatcher");
            }
        }
        public Int32 email_server
        {
            get
            {
                return _row.email_server;
            }
            set
            {
                if (IsReadOnly) { return; }
                // email_server and license are plain Int32 columns here too; their values reach
                // UpdateColumn unchanged.
                UpdateColumn("email_server", value);
                OnPropertyChanged("email_server");
            }
        }
        public Int32 license
        {
            get
            {
                return _row.license;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("license", value);
                OnPropertyChanged("license");
            }
        }
        public Int32 logs_error_calls
        {
            get
            {
                return _row.logs_error_calls;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("logs_error_calls", value);
                OnPropertyChanged("logs_error_calls");
            }
        }

        /// <summary>
        /// Creates a new role not tied to a loaded row; defaults are applied before bindEvents is
        /// called.
        /// </summary>
        internal ROLE(ServerModel model, ModelMapper mapper) : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Wraps an existing row; setDefaultValues is skipped, so the stored is_dispatcher value is
        /// kept, whatever it is.
        /// </summary>
        internal ROLE(ServerModel model, ModelMapper mapper, GenDbROLE row) : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
    		// This is the only default a new role gets, and it goes through UpdateColumn like any
    		// other set.
    		is_dispatcher = 1;
        }

        /// <summary>
        /// Holds the generated row class this entity wraps, available without an instance.
        /// </summary>
        public static System.Type RowType = typeof(pclibCS.Generated.GeneratedTables.GenDbROLE);
    }
}
