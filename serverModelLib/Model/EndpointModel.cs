/*
 * Maps database rows to observable entity objects for lifts, lift groups, group-user links, line
 * configuration and checking calls. Each scalar property reads its column from the wrapped
 * generated row in _row. Unless IsReadOnly is set, a setter writes through UpdateColumn and then
 * raises OnPropertyChanged with the property name. Foreign keys are held as entity fields marked
 * ManyToOne, and many-to-many sets as ObservableCollection fields marked ManyToMany; their getters
 * call CheckLazy with the field name before returning. Every class has two constructors: one for a
 * new entity that runs setDefaultValues and then bindEvents, and one for an existing row that only
 * runs bindEvents.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using pclibCS.Database.Connection;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;



namespace serverModelLib.Model 
{
	#region  tables

	public partial class LIFT : EntityBase<GenDbLIFT, LIFT>
	{
		/// <summary>
		/// Read-only view over _users. It is built the first time users is read while IsReadOnly is
		/// set, and the same instance is reused afterwards.
		/// </summary>
		private ReadOnlyObservableCollection<USER> _users_ro;
		/// <summary>
		/// The attribute names the column that stores the reference, while the field holds the
		/// loaded LIFT_GROUP entity that the lift_group getter returns after CheckLazy.
		/// </summary>
		[ManyToOne("lift_group", FetchType=FetchType.EAGER)]
		private LIFT_GROUP _lift_group;
		[ManyToOne("plan", FetchType=FetchType.EAGER)]
		private PLAN _plan;
		[ManyToOne("tel_num", FetchType=FetchType.EAGER)]
		private LIFT_TEL_NUM _tel_num;
		/// <summary>
		/// Four separate ERROR_CALL references follow, each with its own column; setting one leaves
		/// the other three untouched.
		/// </summary>
		[ManyToOne("last_rescue_action_error_call", FetchType=FetchType.EAGER)]
		private ERROR_CALL _last_rescue_action_error_call;
		[ManyToOne("last_battery_failed_error_call", FetchType=FetchType.EAGER)]
		private ERROR_CALL _last_battery_failed_error_call;
		[ManyToOne("last_stucked_button_error_call", FetchType=FetchType.EAGER)]
		private ERROR_CALL _last_stucked_button_error_call;
		[ManyToOne("last_audio_error_call", FetchType=FetchType.EAGER)]
		private ERROR_CALL _last_audio_error_call;

		/// <summary>
		/// Every plain setter in this class follows one pattern. A read-only entity silently
		/// ignores the assignment without throwing, so the setter gives the caller no sign of
		/// whether the value took effect.
		/// </summary>
		public String name 
		{ 
			get
			{ 
				// Text columns go through GetStringColumnValue instead of returning the row field
				// directly, unlike the int and enum columns below.
				return GetStringColumnValue(_row.name); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("name", value);
				OnPropertyChanged("name");
			}
		}
		public String password 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.password); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("password", value);
				OnPropertyChanged("password");
			}
		}
		public String lift_id 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.lift_id); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("lift_id", value);
				OnPropertyChanged("lift_id");
			}
		}
		public String ip_address 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.ip_address); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("ip_address", value);
				OnPropertyChanged("ip_address");
			}
		}
		public String description 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.description); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("description", value);
				OnPropertyChanged("description");
			}
		}
		public String address 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.address); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("address", value);
				OnPropertyChanged("address");
			}
		}
		public String geocode 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.geocode); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("geocode", value);
				OnPropertyChanged("geocode");
			}
		}
		public String local_plan 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.local_plan); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("local_plan", value);
				OnPropertyChanged("local_plan");
			}
		}
		/// <summary>
		/// Writable entities get the backing collection itself, and read-only entities get a
		/// ReadOnlyObservableCollection wrapper. The wrapper sits over the same underlying list, so
		/// later changes to _users show through it rather than being frozen as a snapshot.
		/// </summary>
		public ICollection<USER> users
		{ 
			get
			{ 
				CheckLazy("_users");
				if (IsReadOnly) 
				{
					// Caching the wrapper means repeated reads return the same instance, so change
					// listeners attached to it keep receiving notifications.
					if (_users_ro == null) _users_ro = new ReadOnlyObservableCollection<USER>(_users);
					return _users_ro;
				}
				return _users; 
			} 
		}
		/// <summary>
		/// Links to USER through the USER_LIFT link type, with lift_id for this side and user_id
		/// for the other. The collection is created inline, so it is never null even before
		/// anything is loaded.
		/// </summary>
		[ManyToMany(typeof(USER_LIFT), "lift_id", "user_id", "_lifts", FetchType=FetchType.EAGER)]
		private ObservableCollection<USER> _users = new ObservableCollection<USER>();
		public LIFT_GROUP lift_group 
		{ 
			get
			{ 
				CheckLazy("_lift_group");
				return _lift_group; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				// Unlike scalar setters, reference setters first store the entity in the private
				// field, so the getter returns the new value at once. They then pass the field
				// name, underscore included, to UpdateColumn rather than a column name.
				_lift_group = value;
				UpdateColumn("_lift_group", value);
				OnPropertyChanged("lift_group");
			}
		}
		/// <summary>
		/// Enum-typed columns are returned straight from the row with no conversion.
		/// </summary>
		public GenLIFT_TYPE lift_type 
		{ 
			get
			{ 
				return _row.lift_type; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("lift_type", value);
				OnPropertyChanged("lift_type");
			}
		}
		public GenLIFT_AUTHORIZATION_TYPE lift_auth_type 
		{ 
			get
			{ 
				return _row.lift_auth_type; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("lift_auth_type", value);
				OnPropertyChanged("lift_auth_type");
			}
		}
		public PLAN plan 
		{ 
			get
			{ 
				CheckLazy("_plan");
				return _plan; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_plan = value;
				UpdateColumn("_plan", value);
				OnPropertyChanged("plan");
			}
		}
		/// <summary>
		/// Two independent int columns; neither setter checks a range or looks at the other
		/// coordinate.
		/// </summary>
		public int plan_pos_x 
		{ 
			get
			{ 
				return _row.plan_pos_x; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("plan_pos_x", value);
				OnPropertyChanged("plan_pos_x");
			}
		}
		public int plan_pos_y 
		{ 
			get
			{ 
				return _row.plan_pos_y; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("plan_pos_y", value);
				OnPropertyChanged("plan_pos_y");
			}
		}
		public LIFT_TEL_NUM tel_num 
		{ 
			get
			{ 
				CheckLazy("_tel_num");
				return _tel_num; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_tel_num = value;
				UpdateColumn("_tel_num", value);
				OnPropertyChanged("tel_num");
			}
		}
		public String sn_num 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.sn_num); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("sn_num", value);
				OnPropertyChanged("sn_num");
			}
		}
		/// <summary>
		/// download_cam_image, report_was_sent and rescue_active are int columns rather than bool,
		/// so their setters accept any integer, not just 0 and 1.
		/// </summary>
		public int download_cam_image 
		{ 
			get
			{ 
				return _row.download_cam_image; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("download_cam_image", value);
				OnPropertyChanged("download_cam_image");
			}
		}
		public int report_was_sent 
		{ 
			get
			{ 
				return _row.report_was_sent; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("report_was_sent", value);
				OnPropertyChanged("report_was_sent");
			}
		}
		public int rescue_active 
		{ 
			get
			{ 
				return _row.rescue_active; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("rescue_active", value);
				OnPropertyChanged("rescue_active");
			}
		}
		public ERROR_CALL last_rescue_action_error_call 
		{ 
			get
			{ 
				CheckLazy("_last_rescue_action_error_call");
				return _last_rescue_action_error_call; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_last_rescue_action_error_call = value;
				UpdateColumn("_last_rescue_action_error_call", value);
				OnPropertyChanged("last_rescue_action_error_call");
			}
		}
		public ERROR_CALL last_battery_failed_error_call 
		{ 
			get
			{ 
				CheckLazy("_last_battery_failed_error_call");
				return _last_battery_failed_error_call; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_last_battery_failed_error_call = value;
				UpdateColumn("_last_battery_failed_error_call", value);
				OnPropertyChanged("last_battery_failed_error_call");
			}
		}
		public ERROR_CALL last_stucked_button_error_call 
		{ 
			get
			{ 
				CheckLazy("_last_stucked_button_error_call");
				return _last_stucked_button_error_call; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_last_stucked_button_error_call = value;
				UpdateColumn("_last_stucked_button_error_call", value);
				OnPropertyChanged("last_stucked_button_error_call");
			}
		}
		public ERROR_CALL last_audio_error_call 
		{ 
			get
			{ 
				CheckLazy("_last_audio_error_call");
				return _last_audio_error_call; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_last_audio_error_call = value;
				UpdateColumn("_last_audio_error_call", value);
				OnPropertyChanged("last_audio_error_call");
			}
		}
		public int rescue_enabled 
		{ 
			get
			{ 
				return _row.rescue_enabled; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("rescue_enabled", value);
				OnPropertyChanged("rescue_enabled");
			}
		}
		public int show_plan_communicator 
		{ 
			get
			{ 
				return _row.show_plan_communicator; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("show_plan_communicator", value);
				OnPropertyChanged("show_plan_communicator");
			}
		}
		public int show_map_communicator 
		{ 
			get
			{ 
				return _row.show_map_communicator; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("show_map_communicator", value);
				OnPropertyChanged("show_map_communicator");
			}
		}
		/// <summary>
		/// Stored as whole seconds since 1 January 1970. The epoch is built with unspecified kind,
		/// which ToLocalTime treats as UTC. So a stored 3600 reads back as 01:00 UTC on that day,
		/// converted to the machine's local zone.
		/// </summary>
		public DateTime last_alarm_call_report_timestamp 
		{ 
			get
			{ 
				var v = new DateTime(1970, 1, 1);
				v = v.AddSeconds(_row.last_alarm_call_report_timestamp);
				return v.ToLocalTime();
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				// The value is first converted to UTC; a DateTime of unspecified kind is taken as
				// local. It is then subtracted from the UTC epoch, and the UInt32 cast drops
				// fractional seconds. So 12:00:00.900 is stored as 12:00:00 and reads back without
				// the 900 ms.
				UpdateColumn("last_alarm_call_report_timestamp", (UInt32)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				OnPropertyChanged("last_alarm_call_report_timestamp");
			}
		}
		/// <summary>
		/// Constructor for a brand-new entity: the defaults are assigned through the public
		/// setters, and only afterwards does bindEvents run.
		/// </summary>
		internal LIFT(ServerModel model, ModelMapper mapper) : base(model, mapper) 
		{
			setDefaultValues();
			bindEvents();
		}
		/// <summary>
		/// Constructor for an entity loaded from an existing row. setDefaultValues is skipped so
		/// the stored values are kept exactly as read.
		/// </summary>
		internal LIFT(ServerModel model, ModelMapper mapper, GenDbLIFT row) : base (model, mapper, row) 
		{
			bindEvents();
		}

		/// <summary>
		/// A new lift starts with both communicator flags at 1; every other column is left as the
		/// new row holds it.
		/// </summary>
		private void setDefaultValues()
		{
			show_plan_communicator = 1;
			show_map_communicator = 1;
		}

		/// <summary>
		/// Exposes the generated row class that LIFT wraps, the same type as the first type
		/// argument of EntityBase.
		/// </summary>
		public static System.Type RowType = typeof(GenDbLIFT);
	}

	public partial class LIFT_GROUP : EntityBase<GenDbLIFT_GROUP, LIFT_GROUP>
	{
		/// <summary>
		/// A lift group can reference another LIFT_GROUP through its own lift_group column, so one
		/// group can point at another group of the same type.
		/// </summary>
		[ManyToOne("lift_group", FetchType=FetchType.EAGER)]
		private LIFT_GROUP _lift_group;
		[ManyToOne("lift_plan", FetchType=FetchType.EAGER)]
		private PLAN _lift_plan;
		/// <summary>
		/// Cached read-only wrappers for users and plans, each created the first time its
		/// collection is read while IsReadOnly is set.
		/// </summary>
		private ReadOnlyObservableCollection<USER> _users_ro;
		private ReadOnlyObservableCollection<PLAN> _plans_ro;

		public String name 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.name); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("name", value);
				OnPropertyChanged("name");
			}
		}
		public LIFT_GROUP lift_group 
		{ 
			get
			{ 
				CheckLazy("_lift_group");
				return _lift_group; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_lift_group = value;
				UpdateColumn("_lift_group", value);
				OnPropertyChanged("lift_group");
			}
		}
		public GenLIFT_TYPE lift_type 
		{ 
			get
			{ 
				return _row.lift_type; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("lift_type", value);
				OnPropertyChanged("lift_type");
			}
		}
		public String lift_address 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.lift_address); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("lift_address", value);
				OnPropertyChanged("lift_address");
			}
		}
		public PLAN lift_plan 
		{ 
			get
			{ 
				CheckLazy("_lift_plan");
				return _lift_plan; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_lift_plan = value;
				UpdateColumn("_lift_plan", value);
				OnPropertyChanged("lift_plan");
			}
		}
		public int tel_num_checking_call_periodicity 
		{ 
			get
			{ 
				return _row.tel_num_checking_call_periodicity; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("tel_num_checking_call_periodicity", value);
				OnPropertyChanged("tel_num_checking_call_periodicity");
			}
		}
		public GenALARM_CALL_EVALUATE_TYPE tel_num_alarm_call_resp_type 
		{ 
			get
			{ 
				return _row.tel_num_alarm_call_resp_type; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("tel_num_alarm_call_resp_type", value);
				OnPropertyChanged("tel_num_alarm_call_resp_type");
			}
		}
		/// <summary>
		/// This response type is free text, whereas tel_num_alarm_call_resp_type above is an enum,
		/// so the setter accepts any string. New groups start with "DB_ACCEPT".
		/// </summary>
		public String tel_num_checking_call_resp_type 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.tel_num_checking_call_resp_type); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("tel_num_checking_call_resp_type", value);
				OnPropertyChanged("tel_num_checking_call_resp_type");
			}
		}
		/// <summary>
		/// Uses the same seconds-since-1970 storage as the lift timestamp. The getter returns local
		/// time, and the setter stores whole UTC seconds with fractions dropped.
		/// </summary>
		public DateTime sch_first_run 
		{ 
			get
			{ 
				var v = new DateTime(1970, 1, 1);
				v = v.AddSeconds(_row.sch_first_run);
				return v.ToLocalTime();
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("sch_first_run", (UInt32)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				OnPropertyChanged("sch_first_run");
			}
		}
		public int sch_attempts 
		{ 
			get
			{ 
				return _row.sch_attempts; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("sch_attempts", value);
				OnPropertyChanged("sch_attempts");
			}
		}
		public ICollection<USER> users
		{ 
			get
			{ 
				CheckLazy("_users");
				if (IsReadOnly) 
				{
					if (_users_ro == null) _users_ro = new ReadOnlyObservableCollection<USER>(_users);
					return _users_ro;
				}
				return _users; 
			} 
		}
		/// <summary>
		/// Group membership uses LIFT_GROUP_USER as the link type; the lift_group_id and user_id
		/// properties of that class are the two columns named here.
		/// </summary>
		[ManyToMany(typeof(LIFT_GROUP_USER), "lift_group_id", "user_id", "_lift_groups", FetchType=FetchType.EAGER)]
		private ObservableCollection<USER> _users = new ObservableCollection<USER>();
		public int license_users 
		{ 
			get
			{ 
				return _row.license_users; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("license_users", value);
				OnPropertyChanged("license_users");
			}
		}
		public int license_intercoms 
		{ 
			get
			{ 
				return _row.license_intercoms; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("license_intercoms", value);
				OnPropertyChanged("license_intercoms");
			}
		}
		/// <summary>
		/// Follows the same rule as users: writable entities get _plans itself, and read-only
		/// entities get the cached wrapper over it.
		/// </summary>
		public ICollection<PLAN> plans
		{ 
			get
			{ 
				CheckLazy("_plans");
				if (IsReadOnly) 
				{
					if (_plans_ro == null) _plans_ro = new ReadOnlyObservableCollection<PLAN>(_plans);
					return _plans_ro;
				}
				return _plans; 
			} 
		}
		/// <summary>
		/// Plans are linked through LIFT_GROUP_PLAN by lift_group_id and plan_id. This set is
		/// separate from the single lift_plan reference above, and changing one does not touch the
		/// other.
		/// </summary>
		[ManyToMany(typeof(LIFT_GROUP_PLAN), "lift_group_id", "plan_id", "_lift_groups", FetchType=FetchType.EAGER)]
		private ObservableCollection<PLAN> _plans = new ObservableCollection<PLAN>();
		internal LIFT_GROUP(ServerModel model, ModelMapper mapper) : base(model, mapper) 
		{
			setDefaultValues();
			bindEvents();
		}
		internal LIFT_GROUP(ServerModel model, ModelMapper mapper, GenDbLIFT_GROUP row) : base (model, mapper, row) 
		{
			bindEvents();
		}

		/// <summary>
		/// Both defaults go through the property setters, so they are recorded with UpdateColumn
		/// and announced with OnPropertyChanged just like a later edit.
		/// </summary>
		private void setDefaultValues()
		{
			tel_num_checking_call_periodicity = 72;
			tel_num_checking_call_resp_type = "DB_ACCEPT";
		}

		public static System.Type RowType = typeof(GenDbLIFT_GROUP);
	}

	public partial class LIFT_GROUP_USER : EntityBase<GenDbLIFT_GROUP_USER, LIFT_GROUP_USER>
	{
		/// <summary>
		/// Raw link-table keys held as UInt32 rather than entity references; LIFT_GROUP.users names
		/// this type as its link, with these two columns as its keys.
		/// </summary>
		public UInt32 lift_group_id 
		{ 
			get
			{ 
				return _row.lift_group_id; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("lift_group_id", value);
				OnPropertyChanged("lift_group_id");
			}
		}
		public UInt32 user_id 
		{ 
			get
			{ 
				return _row.user_id; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("user_id", value);
				OnPropertyChanged("user_id");
			}
		}
		internal LIFT_GROUP_USER(ServerModel model, ModelMapper mapper) : base(model, mapper) 
		{
			setDefaultValues();
			bindEvents();
		}
		internal LIFT_GROUP_USER(ServerModel model, ModelMapper mapper, GenDbLIFT_GROUP_USER row) : base (model, mapper, row) 
		{
			bindEvents();
		}

		/// <summary>
		/// Nothing is defaulted here; both keys keep whatever the new row holds until they are
		/// assigned.
		/// </summary>
		private void setDefaultValues()
		{
		}

		public static System.Type RowType = typeof(GenDbLIFT_GROUP_USER);
	}

	public partial class LINES_CFG : EntityBase<GenDbLINES_CFG, LINES_CFG>
	{
		/// <summary>
		/// The line-wide settings below are plain ints and strings with no range checks; active and
		/// log_pjsip are int flags.
		/// </summary>
		public int active 
		{ 
			get
			{ 
				return _row.active; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("active", value);
				OnPropertyChanged("active");
			}
		}
		public int local_port 
		{ 
			get
			{ 
				return _row.local_port; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("local_port", value);
				OnPropertyChanged("local_port");
			}
		}
		public int outgoing_calls_repeat_cnt 
		{ 
			get
			{ 
				return _row.outgoing_calls_repeat_cnt; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("outgoing_calls_repeat_cnt", value);
				OnPropertyChanged("outgoing_calls_repeat_cnt");
			}
		}
		public String outgoing_calls_message_format 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.outgoing_calls_message_format); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("outgoing_calls_message_format", value);
				OnPropertyChanged("outgoing_calls_message_format");
			}
		}
		public int outgoing_calls_repeat_sec_interval 
		{ 
			get
			{ 
				return _row.outgoing_calls_repeat_sec_interval; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("outgoing_calls_repeat_sec_interval", value);
				OnPropertyChanged("outgoing_calls_repeat_sec_interval");
			}
		}
		public int outgoing_calls_hangup_sec_interval 
		{ 
			get
			{ 
				return _row.outgoing_calls_hangup_sec_interval; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("outgoing_calls_hangup_sec_interval", value);
				OnPropertyChanged("outgoing_calls_hangup_sec_interval");
			}
		}
		public int outgoing_calls_max_simultaneous_calls 
		{ 
			get
			{ 
				return _row.outgoing_calls_max_simultaneous_calls; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("outgoing_calls_max_simultaneous_calls", value);
				OnPropertyChanged("outgoing_calls_max_simultaneous_calls");
			}
		}
		public String outgoing_calls_message_dest 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.outgoing_calls_message_dest); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("outgoing_calls_message_dest", value);
				OnPropertyChanged("outgoing_calls_message_dest");
			}
		}
		public int clip_length 
		{ 
			get
			{ 
				return _row.clip_length; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("clip_length", value);
				OnPropertyChanged("clip_length");
			}
		}
		public int log_pjsip 
		{ 
			get
			{ 
				return _row.log_pjsip; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("log_pjsip", value);
				OnPropertyChanged("log_pjsip");
			}
		}
		public GenCP_RTP_TYPE rtp_type 
		{ 
			get
			{ 
				return _row.rtp_type; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("rtp_type", value);
				OnPropertyChanged("rtp_type");
			}
		}
		public GenCP_TRANSPORT_TYPE transport_type 
		{ 
			get
			{ 
				return _row.transport_type; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("transport_type", value);
				OnPropertyChanged("transport_type");
			}
		}
		public String certificate 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.certificate); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("certificate", value);
				OnPropertyChanged("certificate");
			}
		}
		public int rtp_port 
		{ 
			get
			{ 
				return _row.rtp_port; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("rtp_port", value);
				OnPropertyChanged("rtp_port");
			}
		}
		internal LINES_CFG(ServerModel model, ModelMapper mapper) : base(model, mapper) 
		{
			setDefaultValues();
			bindEvents();
		}
		internal LINES_CFG(ServerModel model, ModelMapper mapper, GenDbLINES_CFG row) : base (model, mapper, row) 
		{
			bindEvents();
		}

		private void setDefaultValues()
		{
			// A new configuration starts with a repeat count of 3, a repeat interval of 10, a
			// hangup interval of 5, at most 8 simultaneous calls, a clip length of 9 and log_pjsip
			// set to 1.
			outgoing_calls_repeat_cnt = 3;
			outgoing_calls_repeat_sec_interval = 10;
			outgoing_calls_hangup_sec_interval = 5;
			outgoing_calls_max_simultaneous_calls = 8;
			clip_length = 9;
			log_pjsip = 1;
			// rtp_port is assigned 0 explicitly, so even this value passes through UpdateColumn
			// and OnPropertyChanged on a new configuration.
			rtp_port = 0;
		}

		public static System.Type RowType = typeof(GenDbLINES_CFG);
	}

	public partial class LINE_CFG : EntityBase<GenDbLINE_CFG, LINE_CFG>
	{
		/// <summary>
		/// Despite the _id suffix, this field holds the LINES_CFG entity, and the lines_cfg_id
		/// property returns that entity rather than a number.
		/// </summary>
		[ManyToOne("lines_cfg_id", FetchType=FetchType.EAGER)]
		private LINES_CFG _lines_cfg_id;

		public int active 
		{ 
			get
			{ 
				return _row.active; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("active", value);
				OnPropertyChanged("active");
			}
		}
		public LINES_CFG lines_cfg_id 
		{ 
			get
			{ 
				CheckLazy("_lines_cfg_id");
				return _lines_cfg_id; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_lines_cfg_id = value;
				UpdateColumn("_lines_cfg_id", value);
				OnPropertyChanged("lines_cfg_id");
			}
		}
		public String domain 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.domain); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("domain", value);
				OnPropertyChanged("domain");
			}
		}
		public String username 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.username); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("username", value);
				OnPropertyChanged("username");
			}
		}
		public String authname 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.authname); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("authname", value);
				OnPropertyChanged("authname");
			}
		}
		public String password 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.password); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("password", value);
				OnPropertyChanged("password");
			}
		}
		public int max_inactivity_duration_ms 
		{ 
			get
			{ 
				return _row.max_inactivity_duration_ms; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("max_inactivity_duration_ms", value);
				OnPropertyChanged("max_inactivity_duration_ms");
			}
		}
		public String server 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.server); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("server", value);
				OnPropertyChanged("server");
			}
		}
		public String registrar 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.registrar); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("registrar", value);
				OnPropertyChanged("registrar");
			}
		}
		/// <summary>
		/// outgoing_calls, is_local and is_communicator are int flags whose setters accept any
		/// integer.
		/// </summary>
		public int outgoing_calls 
		{ 
			get
			{ 
				return _row.outgoing_calls; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("outgoing_calls", value);
				OnPropertyChanged("outgoing_calls");
			}
		}
		public int reg_timeout 
		{ 
			get
			{ 
				return _row.reg_timeout; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("reg_timeout", value);
				OnPropertyChanged("reg_timeout");
			}
		}
		public int is_local 
		{ 
			get
			{ 
				return _row.is_local; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("is_local", value);
				OnPropertyChanged("is_local");
			}
		}
		public int is_communicator 
		{ 
			get
			{ 
				return _row.is_communicator; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("is_communicator", value);
				OnPropertyChanged("is_communicator");
			}
		}
		internal LINE_CFG(ServerModel model, ModelMapper mapper) : base(model, mapper) 
		{
			setDefaultValues();
			bindEvents();
		}
		internal LINE_CFG(ServerModel model, ModelMapper mapper, GenDbLINE_CFG row) : base (model, mapper, row) 
		{
			bindEvents();
		}

		/// <summary>
		/// max_inactivity_duration_ms is the only LINE_CFG column given a default, 60000; all the
		/// others keep what the new row holds.
		/// </summary>
		private void setDefaultValues()
		{
			max_inactivity_duration_ms = 60000;
		}

		public static System.Type RowType = typeof(GenDbLINE_CFG);
	}

	public partial class CHECKING_CALL : EntityBase<GenDbCHECKING_CALL, CHECKING_CALL>
	{
		/// <summary>
		/// A checking call references a LIFT and a LIFT_TEL_NUM entity, alongside the separate text
		/// columns lift_id and tel_num.
		/// </summary>
		[ManyToOne("lift", FetchType=FetchType.EAGER)]
		private LIFT _lift;
		[ManyToOne("lift_tel_num", FetchType=FetchType.EAGER)]
		private LIFT_TEL_NUM _lift_tel_num;

		/// <summary>
		/// Same seconds-since-1970 handling as the other timestamps; a stored 0 reads back as the
		/// epoch shown in local time.
		/// </summary>
		public DateTime time_stamp 
		{ 
			get
			{ 
				var v = new DateTime(1970, 1, 1);
				v = v.AddSeconds(_row.time_stamp);
				return v.ToLocalTime();
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("time_stamp", (UInt32)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				OnPropertyChanged("time_stamp");
			}
		}
		public String tel_num 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.tel_num); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("tel_num", value);
				OnPropertyChanged("tel_num");
			}
		}
		/// <summary>
		/// This text column is independent of the lift reference below. Setting either one leaves
		/// the other unchanged, so the two can differ unless both are set.
		/// </summary>
		public String lift_id 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.lift_id); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("lift_id", value);
				OnPropertyChanged("lift_id");
			}
		}
		public LIFT lift 
		{ 
			get
			{ 
				CheckLazy("_lift");
				return _lift; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_lift = value;
				UpdateColumn("_lift", value);
				OnPropertyChanged("lift");
			}
		}
		public LIFT_TEL_NUM lift_tel_num 
		{ 
			get
			{ 
				CheckLazy("_lift_tel_num");
				return _lift_tel_num; 
			} 
			set
			{ 
				if (IsReadOnly) return;
				_lift_tel_num = value;
				UpdateColumn("_lift_tel_num", value);
				OnPropertyChanged("lift_tel_num");
			}
		}
		/// <summary>
		/// result is an int and result_string a separate text column; neither setter derives one
		/// value from the other.
		/// </summary>
		public int result 
		{ 
			get
			{ 
				return _row.result; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("result", value);
				OnPropertyChanged("result");
			}
		}
		public String result_string 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.result_string); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("result_string", value);
				OnPropertyChanged("result_string");
			}
		}
		public String note 
		{ 
			get
			{ 
				return GetStringColumnValue(_row.note); 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("note", value);
				OnPropertyChanged("note");
			}
		}
		public GenCHECKING_CALL_TYPE type 
		{ 
			get
			{ 
				return _row.type; 
			} 
			set
			{ 
				if (IsReadOnly) return;
						
				UpdateColumn("type", value);
				OnPropertyChanged("type");
			}
		}
		internal CHECKING_CALL(ServerModel model, ModelMapper mapper) : base(model, mapper) 
		{
			setDefaultValues();
			bindEvents();
		}
		internal CHECKING_CALL(ServerModel model, ModelMapper mapper, GenDbCHECKING_CALL row) : base (model, mapper, row) 
		{
			bindEvents();
		}

		/// <summary>
		/// A new checking call gets no defaults; every column keeps what the new row holds until
		/// assigned.
		/// </summary>
		private void setDefaultValues()
		{
		}

		public static System.Type RowType = typeof(GenDbCHECKING_CALL);
	}


	#endregion //tables
}
