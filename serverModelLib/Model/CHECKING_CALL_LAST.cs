/*
 * Model entity over one GenDbCHECKING_CALL_LAST row, carrying a timestamp, phone number, result
 * code and text, note and call type, plus eager many-to-one references to a LIFT and a
 * LIFT_TEL_NUM. Getters read from _row, with strings through GetStringColumnValue, or from the
 * reference fields after CheckLazy. Setters do nothing while IsReadOnly is true and otherwise call
 * UpdateColumn and then OnPropertyChanged.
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
    public class CHECKING_CALL_LAST : EntityBase<GenDbCHECKING_CALL_LAST, CHECKING_CALL_LAST>
    {
        #region Declarations

        /// <summary>
        /// Lift reference loaded eagerly through the "lift" relation; separate from the lift_id
        /// string column below.
        /// </summary>
        [ManyToOne("lift", FetchType = FetchType.EAGER)]
        LIFT _lift;

        [ManyToOne("lift_tel_num", FetchType = FetchType.EAGER)]
        LIFT_TEL_NUM _lift_tel_num;

        #endregion

        #region Properties

        public DateTime time_stamp
        {
            get {
                // Reads seconds since the Unix epoch; the epoch has unspecified kind, which
                // ToLocalTime treats as UTC, so a stored 60 is one minute past the epoch in UTC,
                // converted to the local zone.
                var dt = new DateTime(1970, 1, 1);
                dt=dt.AddSeconds(_row.time_stamp);
                return dt.ToLocalTime();
            }
            set {
                if(IsReadOnly) return;
                // Whole seconds only: the UInt32 cast truncates the double, so 10.5 seconds is
                // written as 10.
                UpdateColumn("time_stamp", (UInt32)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                OnPropertyChanged("time_stamp");
            }
        }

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
        /// A string column; nothing in this class keeps it in step with the lift reference.
        /// </summary>
        public String lift_id
        {
            get { return GetStringColumnValue(_row.lift_id); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("lift_id", value);
                OnPropertyChanged("lift_id");
            }
        }

        public LIFT lift
        {
            get {
                // The backing field's name, not the property's, is what CheckLazy receives.
                CheckLazy("_lift");
                return _lift;
            }
            set {
                if(IsReadOnly) return;
                // The field is set first, then UpdateColumn gets the LIFT object under the field
                // name "_lift".
                _lift = value;
                UpdateColumn("_lift", value);
                OnPropertyChanged("lift");
            }
        }

        public LIFT_TEL_NUM lift_tel_num
        {
            get {
                CheckLazy("_lift_tel_num");
                return _lift_tel_num;
            }
            set {
                if(IsReadOnly) return;
                _lift_tel_num = value;
                UpdateColumn("_lift_tel_num", value);
                OnPropertyChanged("lift_tel_num");
            }
        }

        /// <summary>
        /// result is a raw Int32 and result_string a separate text column; nothing here keeps the
        /// two consistent.
        /// </summary>
        public Int32 result
        {
            get { return _row.result; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("result", value);
                OnPropertyChanged("result");
            }
        }

        public String result_string
        {
            get { return GetStringColumnValue(_row.result_string); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("result_string", value);
                OnPropertyChanged("result_string");
            }
        }

        public String note
        {
            get { return GetStringColumnValue(_row.note); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("note", value);
                OnPropertyChanged("note");
            }
        }

        public GenCHECKING_CALL_TYPE type
        {
            get { return _row.type; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("type", value);
                OnPropertyChanged("type");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// New entity: defaults, then bindEvents.
        /// </summary>
        internal CHECKING_CALL_LAST(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Loaded row: defaults are skipped so stored values remain.
        /// </summary>
        internal CHECKING_CALL_LAST(ServerModel model, ModelMapper mapper, GenDbCHECKING_CALL_LAST row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        /// <summary>
        /// No defaults are set for this type.
        /// </summary>
        private void setDefaultValues()
        {
        }

        #endregion

        #region Overridden methods

        #endregion

        /// <summary>
        /// Static handle on GenDbCHECKING_CALL_LAST, the row type the base class is built on.
        /// </summary>
        public static Type RowType = typeof(GenDbCHECKING_CALL_LAST);
    }

}
