/*
 * Model entity over one GenDbLIFT_TEL_NUM row, which holds checking-call and alarm-call settings
 * and last results for a telephone number. Getters read _row directly, with strings through
 * GetStringColumnValue; the two last-call times are stored as whole seconds since the Unix epoch
 * and returned as local DateTime. Setters are skipped while IsReadOnly is true and otherwise call
 * UpdateColumn and then OnPropertyChanged. New instances receive two defaults through the public
 * setters before bindEvents runs.
 */
using NLog;
using pclibCS;
using pclibCS.Database.Model;
using pclibCS.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Linq;
using System;
using System.Linq.Expressions;

namespace serverModelLib.Model
{
    public class LIFT_TEL_NUM : EntityBase<GenDbLIFT_TEL_NUM, LIFT_TEL_NUM>
    {
        #region Properties

        public String tel_num
        {
            get { return GetStringColumnValue(_row.tel_num); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("tel_num", value);
                OnPropertyChanged("tel_num");
            }
        }

        /// <summary>
        /// Int32 column with no range check here; the new-entity default is 72.
        /// </summary>
        public Int32 checking_call_periodicity
        {
            get { return _row.checking_call_periodicity; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("checking_call_periodicity", value);
                OnPropertyChanged("checking_call_periodicity");
            }
        }

        /// <summary>
        /// Plain string column, unlike lift_alarm_call_resp_type, which is an enum; the new-entity
        /// default is set as text.
        /// </summary>
        public String lift_checking_call_resp_type
        {
            get { return GetStringColumnValue(_row.lift_checking_call_resp_type); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("lift_checking_call_resp_type", value);
                OnPropertyChanged("lift_checking_call_resp_type");
            }
        }

        public DateTime last_checking_call
        {
            get {
                // Unspecified-kind epoch plus stored seconds, then ToLocalTime, which treats
                // unspecified as UTC: a stored 0 comes back as the epoch itself shifted into the
                // local zone.
                var dt = new DateTime(1970, 1, 1);
                dt=dt.AddSeconds(_row.last_checking_call);
                return dt.ToLocalTime();
            }
            set {
                if(IsReadOnly) return;
                // The UTC form of value minus the UTC epoch, truncated by the UInt32 cast, so 30.9
                // seconds is stored as 30.
                UpdateColumn("last_checking_call", (UInt32)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                OnPropertyChanged("last_checking_call");
            }
        }

        public GenALARM_CALL_EVALUATE_TYPE lift_alarm_call_resp_type
        {
            get { return _row.lift_alarm_call_resp_type; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("lift_alarm_call_resp_type", value);
                OnPropertyChanged("lift_alarm_call_resp_type");
            }
        }

        public DateTime last_alarm_call
        {
            get {
                var dt = new DateTime(1970, 1, 1);
                dt=dt.AddSeconds(_row.last_alarm_call);
                return dt.ToLocalTime();
            }
            set {
                if(IsReadOnly) return;
                // Same conversion as last_checking_call: the UTC difference is cut to whole
                // seconds by the cast.
                UpdateColumn("last_alarm_call", (UInt32)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                OnPropertyChanged("last_alarm_call");
            }
        }

        /// <summary>
        /// The result text and the Int32 result below are separate columns; nothing here keeps them
        /// consistent.
        /// </summary>
        public String last_checking_call_result_string
        {
            get { return GetStringColumnValue(_row.last_checking_call_result_string); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("last_checking_call_result_string", value);
                OnPropertyChanged("last_checking_call_result_string");
            }
        }

        public Int32 last_checking_call_result
        {
            get { return _row.last_checking_call_result; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("last_checking_call_result", value);
                OnPropertyChanged("last_checking_call_result");
            }
        }

        public GenCHECKING_CALL_TYPE checking_call_direction
        {
            get { return _row.checking_call_direction; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("checking_call_direction", value);
                OnPropertyChanged("checking_call_direction");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// New entity: setDefaultValues runs before bindEvents, so both defaults are written and
        /// notified before events are bound.
        /// </summary>
        internal LIFT_TEL_NUM(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Existing row: no defaults are applied, so stored settings are left as loaded.
        /// </summary>
        internal LIFT_TEL_NUM(ServerModel model, ModelMapper mapper, GenDbLIFT_TEL_NUM row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
            // Defaults go through the public setters, so each is skipped if IsReadOnly is already
            // true and otherwise passes through UpdateColumn and OnPropertyChanged like any other
            // write.
            checking_call_periodicity = 72;
            lift_checking_call_resp_type = "DB_15";
        }

        #endregion

        #region Overridden methods

        #endregion

        /// <summary>
        /// Static handle on GenDbLIFT_TEL_NUM, the base class's row type.
        /// </summary>
        public static Type RowType = typeof(GenDbLIFT_TEL_NUM);
    }

}
