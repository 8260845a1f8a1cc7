/*
 * Gives ModelMapper and ModelBase<T> one row class per host table, with the types of their
 * columns. ModelMapper.TableName strips the GenDb prefix, so GenDbLIFT_GROUP is the table
 * "LIFT_GROUP". RowType adds the prefix back and looks the class up in this namespace by exact
 * name, so OnEvent ignores a host event for a table with no class here. Rows go to and from the
 * host as JSON through System.Text.Json with DpProtocol.JsonOptions. ModelBase<T>.UpdateColumn and
 * ModelMapper.Update find a column through the field of the same name, so class and field names
 * are part of what the host and client exchange.
 */
using pclibCS.Database.Model;

// The server's tables: one row class a table, columns as public fields (text as byte[], times as
// Unix seconds, keys as uint), and the enums of its columns.
namespace pclibCS.Generated.GeneratedTables
{
    /// <summary>
    /// Most of these enums declare no members, yet a field of such a type still holds any value of
    /// its underlying int: ToColumnValue uses Enum.ToObject, so ToColumnValue(3,
    /// typeof(GenLIFT_TYPE)) stores (GenLIFT_TYPE)3.
    /// </summary>
    public enum GenALARM_CALL_EVALUATE_TYPE { }
    public enum GenALARM_CALL_STATE { }
    public enum GenAUDIO_UNIT_POSITION { }
    public enum GenCHANNEL_TYPE { }
    public enum GenCHECKING_CALL_TYPE { }
    public enum GenCP_RTP_TYPE { }
    public enum GenCP_TRANSPORT_TYPE { }
    public enum GenERROR_CALL_STATE { }
    public enum GenERROR_CALL_TYPE { }
    /// <summary>
    /// PLANS_STORAGE is 0 and FW_STORAGE is 1, so ToColumnValue(1, typeof(GenFS_STORAGE_TYPE))
    /// gives FW_STORAGE, and a row made by new T() starts with PLANS_STORAGE.
    /// </summary>
    public enum GenFS_STORAGE_TYPE { PLANS_STORAGE, FW_STORAGE }
    public enum GenLICENSE_STATE { }
    public enum GenLIFT_AUTHORIZATION_TYPE { }
    public enum GenLIFT_TYPE { }
    public enum GenLINES_STATE { }
    public enum GenLINE_REGISTRATION_STATE { }
    public enum GenSCHEDULER_TYPE { }
    public enum GenSMTP_AUTH_TYPE { }
    public enum GenTASK_TYPE { }
    public enum GenTRIGGER_TYPE { }

    /// <summary>
    /// A new row made by ModelBase&lt;T&gt; has id 0 until AcceptRow has ModelMapper.Create set the
    /// id from the host's rowId. ModelCollectionBase.AddItem skips an item whose id is already
    /// present, so a second unaccepted row, also with id 0, is not added.
    /// </summary>
    public class GenDbALARM_CALL : GenTableBase
    {
        /// <summary>
        /// Key columns and time_stamp are uint, so ToColumnValue's Convert.ChangeType throws
        /// OverflowException for a negative value such as -1 instead of storing it.
        /// </summary>
        public uint lift;
        public uint lift_tel_num;
        public uint user;
        public uint calling_user;
        public uint shaft;
        public uint time_stamp;
        /// <summary>
        /// Text columns are read back with ModelMapper.GetEncodedString, which decodes UTF-8 and
        /// trims trailing NUL characters: the bytes of "abc" followed by two zero bytes read as
        /// "abc", and null reads as an empty string.
        /// </summary>
        public byte[] tel_num;
        public byte[] sn_number;
        public int shaft_number;
        public GenAUDIO_UNIT_POSITION audio_unit_position;
        public byte[] note;
        public GenALARM_CALL_STATE call_state;
        public int duration;
        /// <summary>
        /// Flag-like columns are int: ToColumnValue passes a bool through Convert.ChangeType, so
        /// true is stored as 1 and false as 0.
        /// </summary>
        public int internal_call;
        public int completed_elsewhere;
        public int dispatched_by_server;
    }

    /// <summary>
    /// Declares the same columns as GenDbALARM_CALL but is a class of its own, so TableName gives
    /// "ALARM_CALL_LAST" and each table's rows deserialize into their own type; a column added to
    /// one class is not added to the other.
    /// </summary>
    public class GenDbALARM_CALL_LAST : GenTableBase
    {
        public uint lift;
        public uint lift_tel_num;
        public uint user;
        public uint calling_user;
        public uint shaft;
        public uint time_stamp;
        public byte[] tel_num;
        public byte[] sn_number;
        public int shaft_number;
        public GenAUDIO_UNIT_POSITION audio_unit_position;
        public byte[] note;
        public GenALARM_CALL_STATE call_state;
        public int duration;
        public int internal_call;
        public int completed_elsewhere;
        public int dispatched_by_server;
    }

    /// <summary>
    /// Has the same columns as GenDbCHECKING_CALL, as a separate class so that RowType resolves
    /// each of the two table names to its own type.
    /// </summary>
    public class GenDbCHECKING_CALL_LAST : GenTableBase
    {
        public uint lift;
        public uint lift_tel_num;
        public uint time_stamp;
        public byte[] tel_num;
        public byte[] lift_id;
        public int result;
        public byte[] result_string;
        public byte[] note;
        public GenCHECKING_CALL_TYPE type;
    }

    public class GenDbCHECKING_CALL_PROCESSOR : GenTableBase
    {
        public byte[] name;
        public int p_struct_pointer;
    }

    public class GenDbCOMPANY : GenTableBase
    {
        public byte[] name;
    }

    public class GenDbCONNECTION : GenTableBase
    {
        public uint user_id;
        public uint lift_id;
        public uint communicator_id;
        public byte[] ip_addr;
        public int lport;
        public int rport;
    }

    public class GenDbERROR_CALL : GenTableBase
    {
        public uint lift;
        public uint lift_tel_num;
        public uint solver;
        public uint time_stamp;
        public byte[] tel_num;
        public byte[] lift_id;
        public int shaft_number;
        public GenAUDIO_UNIT_POSITION audio_unit_position;
        public uint solution_time;
        public GenERROR_CALL_TYPE type;
        public GenERROR_CALL_STATE call_state;
        public byte[] note;
    }

    /// <summary>
    /// UpdateColumn looks fields up with Type.GetField, which is case-sensitive, so an edit must
    /// name "plan_pos_x" exactly; any other spelling makes GetField return null and no column is
    /// written.
    /// </summary>
    public class GenDbLIFT : GenTableBase
    {
        public uint lift_group;
        public uint plan;
        public uint tel_num;
        public uint last_rescue_action_error_call;
        public uint last_battery_failed_error_call;
        public uint last_stucked_button_error_call;
        public uint last_audio_error_call;
        public byte[] name;
        public byte[] password;
        public byte[] lift_id;
        public byte[] ip_address;
        public byte[] description;
        public byte[] address;
        public byte[] geocode;
        public byte[] local_plan;
        public GenLIFT_TYPE lift_type;
        public GenLIFT_AUTHORIZATION_TYPE lift_auth_type;
        public int plan_pos_x;
        public int plan_pos_y;
        public byte[] sn_num;
        public int download_cam_image;
        public int report_was_sent;
        public int rescue_active;
        public int rescue_enabled;
        public int show_plan_communicator;
        public int show_map_communicator;
        public uint last_alarm_call_report_timestamp;
    }

    /// <summary>
    /// Its lift_group column is a field like any other: ModelCollectionBase finds and removes rows
    /// by the inherited id alone.
    /// </summary>
    public class GenDbLIFT_GROUP : GenTableBase
    {
        public uint lift_group;
        public uint lift_plan;
        public byte[] name;
        public GenLIFT_TYPE lift_type;
        public byte[] lift_address;
        public int tel_num_checking_call_periodicity;
        public GenALARM_CALL_EVALUATE_TYPE tel_num_alarm_call_resp_type;
        public byte[] tel_num_checking_call_resp_type;
        public uint sch_first_run;
        public int sch_attempts;
        public int license_users;
        public int license_intercoms;
    }

    /// <summary>
    /// ModelCollectionBase.AddItem compares only the inherited id, so two rows with the same
    /// lift_group_id and user_id but different ids are both kept in a collection.
    /// </summary>
    public class GenDbLIFT_GROUP_USER : GenTableBase
    {
        public uint lift_group_id;
        public uint user_id;
    }

    public class GenDbLINES_CFG : GenTableBase
    {
        public int active;
        public int local_port;
        public int outgoing_calls_repeat_cnt;
        public byte[] outgoing_calls_message_format;
        public int outgoing_calls_repeat_sec_interval;
        public int outgoing_calls_hangup_sec_interval;
        public int outgoing_calls_max_simultaneous_calls;
        public byte[] outgoing_calls_message_dest;
        public int clip_length;
        public int log_pjsip;
        public GenCP_RTP_TYPE rtp_type;
        public GenCP_TRANSPORT_TYPE transport_type;
        /// <summary>
        /// ToColumnValue keeps a byte[] value as given and encodes only strings as UTF-8, so binary
        /// content can be written here unchanged, while a null string becomes an empty array.
        /// </summary>
        public byte[] certificate;
        public int rtp_port;
    }

    public class GenDbLINE_CFG : GenTableBase
    {
        public uint lines_cfg_id;
        public int active;
        public byte[] domain;
        public byte[] username;
        public byte[] authname;
        public byte[] password;
        public int max_inactivity_duration_ms;
        public byte[] server;
        public byte[] registrar;
        public int outgoing_calls;
        public int reg_timeout;
        public int is_local;
        public int is_communicator;
    }

    public class GenDbCHECKING_CALL : GenTableBase
    {
        public uint lift;
        public uint lift_tel_num;
        public uint time_stamp;
        public byte[] tel_num;
        public byte[] lift_id;
        public int result;
        public byte[] result_string;
        public byte[] note;
        public GenCHECKING_CALL_TYPE type;
    }

    public class GenDbFS_ROOT : GenTableBase
    {
        public byte[] drive;
        /// <summary>
        /// long columns take smaller integers through Convert.ChangeType, e.g. the int 5 becomes
        /// 5L.
        /// </summary>
        public long free_size;
        public long total_size;
    }

    public class GenDbFS_STORAGE : GenTableBase
    {
        public byte[] name;
        public GenFS_STORAGE_TYPE type;
        public byte[] root;
        public byte[] path;
        public long maximum_size;
    }

    public class GenDbLICENSE : GenTableBase
    {
        public int users;
        public int lifts;
        public int expire_hours;
        public int used_hours;
        public int used_temporary_hours;
        public byte[] features;
        public byte[] product;
        public byte[] os;
        public byte[] name;
        public byte[] company;
        public byte[] mail;
        public byte[] server_id;
        public GenLICENSE_STATE state;
    }

    /// <summary>
    /// ModelMapper.Delete sends only the table name and the inherited id, so removing a row here
    /// never matches on lift_group_id or plan_id.
    /// </summary>
    public class GenDbLIFT_GROUP_PLAN : GenTableBase
    {
        public uint lift_group_id;
        public uint plan_id;
    }

    public class GenDbLIFT_TEL_NUM : GenTableBase
    {
        public byte[] tel_num;
        public int checking_call_periodicity;
        public byte[] lift_checking_call_resp_type;
        public uint last_checking_call;
        public GenALARM_CALL_EVALUATE_TYPE lift_alarm_call_resp_type;
        public uint last_alarm_call;
        public byte[] last_checking_call_result_string;
        public int last_checking_call_result;
        public GenCHECKING_CALL_TYPE checking_call_direction;
    }

    public class GenDbLINES_STATE : GenTableBase
    {
        public int local_port;
        public int maximum_lines_count;
        public int maximum_calls;
        public int remove_after_call;
        public GenLINES_STATE state;
        public byte[] state_string;
        public int log_pjsip;
        public GenCP_RTP_TYPE rtp_type;
        public GenCP_TRANSPORT_TYPE transport_type;
        public byte[] certificate;
        public int rtp_port;
    }

    public class GenDbLINE_STATE : GenTableBase
    {
        public uint line_cfg_id;
        public int remove_after_call;
        public int reconfigure_after_call;
        public int active_calls;
        public int line_id;
        public byte[] domain;
        public byte[] username;
        public byte[] authname;
        public byte[] password;
        public int reg_state_code;
        public byte[] reg_state_string;
        public GenLINE_REGISTRATION_STATE registered;
        public int active;
        public byte[] server;
        public byte[] registrar;
        public int reg_timeout;
    }

    public class GenDbMAP : GenTableBase
    {
        public byte[] name;
        public byte[] key;
        public byte[] url_map;
        public byte[] url_addr;
    }

    /// <summary>
    /// Has the same two columns as GenDbSTATE_TABLE; OnEvent picks the class from the event's table
    /// name, so the events of each table give rows of its own class.
    /// </summary>
    public class GenDbNOTIFICATION : GenTableBase
    {
        public int table_type;
        public int row_id;
    }

    public class GenDbOUTGOING_CALL : GenTableBase
    {
        public uint user;
        public uint called_user;
        public uint called_lift;
        public byte[] called_num;
        public byte[] note;
        public uint time_stamp;
        public GenALARM_CALL_STATE call_state;
        public int duration;
        public int internal_call;
    }

    /// <summary>
    /// Both columns are byte[], so a string set through ToColumnValue is stored as its UTF-8 bytes,
    /// e.g. "ab" as the two bytes 0x61 and 0x62.
    /// </summary>
    public class GenDbPARAM : GenTableBase
    {
        public byte[] name;
        public byte[] value;
    }

    public class GenDbPLAN : GenTableBase
    {
        public byte[] name;
        public byte[] file_name;
    }

    public class GenDbREPORT : GenTableBase
    {
        public uint lift_group;
        public int def;
        public byte[] checking_body_text;
        public byte[] checking_subject_text;
        public byte[] alarm_body_text;
        public byte[] alarm_subject_text;
        public byte[] outgoing_body_text;
        public byte[] outgoing_subject_text;
        public int checking_calls;
        public int alarm_calls;
        public int outgoing_calls;
        public int checking_calls_filter;
        public int alarm_calls_filter;
        public int outgoing_calls_filter;
        public int is_instant_report_check_calls_active;
        public int is_instant_report_alarm_calls_active;
        public byte[] instant_checking_body_text;
        public byte[] instant_checking_subject_text;
        public byte[] instant_group_description;
        public byte[] instant_alarm_body_text;
        public byte[] instant_alarm_subject_text;
    }

    public class GenDbREPORT_EMAIL_DESTINATION : GenTableBase
    {
        public uint report;
        public int def;
        public byte[] checking_call_destination;
        public byte[] outgoing_call_destination;
        public byte[] alarm_call_destination;
    }

    public class GenDbREPORT_USER_DESTINATION : GenTableBase
    {
        public uint report;
        public uint user;
    }

    /// <summary>
    /// ModelMapper.Create sends the whole row as JSON in one request, so every permission column
    /// set before AcceptRow reaches the host together with the create.
    /// </summary>
    public class GenDbROLE : GenTableBase
    {
        public byte[] name;
        public int default_role;
        public int user_management;
        public int role_management;
        public int lift_management;
        public int lift_management_create_lift;
        public int lift_management_delete_lift;
        public int group_management;
        public int logs_alarm_calls;
        public int logs_checking_calls;
        public int logs_outgoing_calls;
        public int plans;
        public int maps;
        public int storages;
        public int planned_actions_within_all_lift_groups;
        public int planned_actions_within_single_lift_group;
        public int unplanned_actions_within_all_lift_groups;
        public int unplanned_actions_within_single_lift_group;
        public int statistics;
        public int checking_calls_settings;
        public int export_lifts;
        public int export_users;
        public int export_calls;
        public int import_lifts;
        public int import_users;
        public int surveillance_global_map;
        public int surveillance_io_modules;
        public int is_technician;
        public int is_dispatcher;
        public int email_server;
        public int license;
        public int logs_error_calls;
    }

    /// <summary>
    /// day1 to day32 and january to december are separate fields, each updated on its own by name;
    /// UpdateColumn has no array form to address them as a group.
    /// </summary>
    public class GenDbSCHEDULER : GenTableBase
    {
        public uint task;
        public GenSCHEDULER_TYPE type;
        public uint next_run;
        public uint first_run;
        public uint last_run;
        public int ran;
        public int minutes;
        public int hours;
        public int days;
        public int weeks;
        public int months;
        public int years;
        public int day1;
        public int day2;
        public int day3;
        public int day4;
        public int day5;
        public int day6;
        public int day7;
        public int day8;
        public int day9;
        public int day10;
        public int day11;
        public int day12;
        public int day13;
        public int day14;
        public int day15;
        public int day16;
        public int day17;
        public int day18;
        public int day19;
        public int day20;
        public int day21;
        public int day22;
        public int day23;
        public int day24;
        public int day25;
        public int day26;
        public int day27;
        public int day28;
        public int day29;
        public int day30;
        public int day31;
        public int day32;
        public int january;
        public int february;
        public int march;
        public int april;
        public int may;
        public int june;
        public int july;
        public int august;
        public int september;
        public int october;
        public int november;
        public int december;
    }

    public class GenDbSHAFT : GenTableBase
    {
        public uint plan;
        public uint lift;
        public int number;
        public byte[] description;
        public byte[] address;
        public byte[] geocode;
        public byte[] local_plan;
        public int plan_pos_x;
        public int plan_pos_y;
    }

    public class GenDbSMTP_CLIENT : GenTableBase
    {
        public byte[] smtp_server;
        public int port;
        public GenSMTP_AUTH_TYPE auth_type;
        public byte[] username;
        public byte[] password;
        public byte[] from_url;
        public byte[] domain;
        public int verify;
    }

    public class GenDbSTATE_TABLE : GenTableBase
    {
        public int table_type;
        public int row_id;
    }

    /// <summary>
    /// ToColumnValue converts a value by the type of the field it targets: the string "7" becomes
    /// the int 7 for par1 through Convert.ChangeType, but UTF-8 bytes for strpar1.
    /// </summary>
    public class GenDbTASK : GenTableBase
    {
        public GenTASK_TYPE type;
        public byte[] name;
        public int par1;
        public int par2;
        public int par3;
        public int par4;
        public byte[] strpar1;
        public byte[] strpar2;
        public byte[] strpar3;
        public byte[] strpar4;
    }

    public class GenDbTASK_STATE : GenTableBase
    {
        public uint task_id;
        public int result1;
        public int result2;
        public int result3;
        public int result4;
        public byte[] strresult1;
        public byte[] strresult2;
        public byte[] strresult3;
        public byte[] strresult4;
    }

    /// <summary>
    /// A single uint column besides id; Convert.ChangeType rejects a larger value such as
    /// 4294967296L with OverflowException.
    /// </summary>
    public class GenDbTIME : GenTableBase
    {
        public uint time;
    }

    public class GenDbTUNNEL : GenTableBase
    {
        public uint conn_id;
        public uint itunnel_id;
    }

    /// <summary>
    /// A db.updated event for this table gives RowUpdated a new GenDbUSER built from the event's
    /// JSON, together with the column name, rather than an instance held elsewhere, so listeners
    /// must find their own row by id.
    /// </summary>
    public class GenDbUSER : GenTableBase
    {
        public uint role;
        public byte[] username;
        public byte[] password;
        public byte[] firstname;
        public byte[] surname;
        public byte[] tel_num;
        public byte[] email;
        public byte[] description;
        public int user_flags;
        public byte[] company;
        public int is_online;
        public uint last_time_online;
        public byte[] sip_domain;
        public byte[] sip_username;
        public byte[] sip_authname;
        public byte[] sip_password;
        public byte[] sip_server;
        public byte[] sip_registrar;
        public int sip_reg_timeout;
        public GenCP_RTP_TYPE sip_rtp_type;
        public GenCP_TRANSPORT_TYPE sip_transport_type;
        public int sip_rtp_port;
        public int sip_port;
        public int sip_use_local;
    }

    /// <summary>
    /// channel_type_id is a GenCHANNEL_TYPE, an enum with no declared members, so only its number
    /// tells the values apart.
    /// </summary>
    public class GenDbUSER_CHANNEL_TYPE : GenTableBase
    {
        public uint user_id;
        public GenCHANNEL_TYPE channel_type_id;
    }

    public class GenDbUSER_LIFT : GenTableBase
    {
        public uint user_id;
        public uint lift_id;
    }

    /// <summary>
    /// Like the other two-column tables here, a row is told apart from others only by its inherited
    /// id, not by the pair of user_id and trigger_type_id.
    /// </summary>
    public class GenDbUSER_TRIGGER_TYPE : GenTableBase
    {
        public uint user_id;
        public GenTRIGGER_TYPE trigger_type_id;
    }
}
