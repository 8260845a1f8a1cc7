/*
 * Wraps one GenDbALARM_CALL row as a model entity. Scalar properties read straight from _row, with
 * strings going through GetStringColumnValue, and write through UpdateColumn followed by
 * OnPropertyChanged. Five many-to-one references (lift, telephone number, two users, shaft) live
 * in private fields, and their getters pass through CheckLazy before returning. Every setter
 * returns without any change while IsReadOnly is true. New instances get defaults before
 * bindEvents; instances built over an existing row skip the defaults.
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
    public class ALARM_CALL : EntityBase<GenDbALARM_CALL, ALARM_CALL>
    {
        #region Declarations

        /// <summary>
        /// Related lift, held in a field marked ManyToOne on "lift" with eager fetch; only the lift
        /// property below reads or writes it.
        /// </summary>
        [ManyToOne("lift", FetchType = FetchType.EAGER)]
        LIFT _lift;

        [ManyToOne("lift_tel_num", FetchType = FetchType.EAGER)]
        LIFT_TEL_NUM _lift_tel_num;

        [ManyToOne("user", FetchType = FetchType.EAGER)]
        USER _user;

        /// <summary>
        /// A second USER reference, separate from _user; both fields have the same type, so only
        /// the attribute string "calling_user" and the field name tell them apart.
        /// </summary>
        [ManyToOne("calling_user", FetchType = FetchType.EAGER)]
        USER _calling_user;

        [ManyToOne("shaft", FetchType = FetchType.EAGER)]
        SHAFT _shaft;

        #endregion

        #region Properties

        public DateTime time_stamp
        {
            get {
                // The epoch is built with unspecified kind, and ToLocalTime treats unspecified as
                // UTC. A stored 3600 therefore means one hour past the epoch in UTC, which a UTC+2
                // zone sees as 03:00.
                var dt = new DateTime(1970, 1, 1);
                dt=dt.AddSeconds(_row.time_stamp);
                return dt.ToLocalTime();
            }
            set {
                if(IsReadOnly) return;
                // Converting to UTC before subtracting the UTC epoch makes local and UTC inputs
                // give the same count; a value of unspecified kind is taken as local by
                // ToUniversalTime. The UInt32 cast drops fractions, so 90.7 seconds is stored as
                // 90 and a read back can trail the set value by under a second.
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

        public String sn_number
        {
            get { return GetStringColumnValue(_row.sn_number); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("sn_number", value);
                OnPropertyChanged("sn_number");
            }
        }

        public LIFT lift
        {
            get {
                // CheckLazy is given the backing field's name, not the property's, before the
                // field is returned; keep the string equal to the field name if either is renamed.
                CheckLazy("_lift");
                return _lift;
            }
            set {
                if(IsReadOnly) return;
                // The field is assigned before UpdateColumn, which then gets the whole entity
                // keyed by the field name, unlike the scalar setters that pass a column name and a
                // plain value.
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

        public USER user
        {
            get {
                CheckLazy("_user");
                return _user;
            }
            set {
                if(IsReadOnly) return;
                _user = value;
                UpdateColumn("_user", value);
                OnPropertyChanged("user");
            }
        }

        /// <summary>
        /// shaft_number is an Int32 column kept apart from the shaft reference; neither setter
        /// touches the other, so the two can disagree.
        /// </summary>
        public Int32 shaft_number
        {
            get { return _row.shaft_number; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("shaft_number", value);
                OnPropertyChanged("shaft_number");
            }
        }

        public GenAUDIO_UNIT_POSITION audio_unit_position
        {
            get { return _row.audio_unit_position; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("audio_unit_position", value);
                OnPropertyChanged("audio_unit_position");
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

        public GenALARM_CALL_STATE call_state
        {
            get { return _row.call_state; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("call_state", value);
                OnPropertyChanged("call_state");
            }
        }

        public USER calling_user
        {
            get {
                CheckLazy("_calling_user");
                return _calling_user;
            }
            set {
                if(IsReadOnly) return;
                _calling_user = value;
                UpdateColumn("_calling_user", value);
                OnPropertyChanged("calling_user");
            }
        }

        public SHAFT shaft
        {
            get {
                CheckLazy("_shaft");
                return _shaft;
            }
            set {
                if(IsReadOnly) return;
                _shaft = value;
                UpdateColumn("_shaft", value);
                OnPropertyChanged("shaft");
            }
        }

        /// <summary>
        /// duration, internal_call, completed_elsewhere and dispatched_by_server are raw Int32
        /// columns; nothing here limits their range.
        /// </summary>
        public Int32 duration
        {
            get { return _row.duration; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("duration", value);
                OnPropertyChanged("duration");
            }
        }

        public Int32 internal_call
        {
            get { return _row.internal_call; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("internal_call", value);
                OnPropertyChanged("internal_call");
            }
        }

        public Int32 completed_elsewhere
        {
            get { return _row.completed_elsewhere; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("completed_elsewhere", value);
                OnPropertyChanged("completed_elsewhere");
            }
        }

        public Int32 dispatched_by_server
        {
            get { return _row.dispatched_by_server; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("dispatched_by_server", value);
                OnPropertyChanged("dispatched_by_server");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for a new entity: setDefaultValues runs before bindEvents, so defaults
        /// written through setters are in place before events are bound.
        /// </summary>
        internal ALARM_CALL(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Constructor over an existing row: setDefaultValues is skipped so loaded values are not
        /// overwritten.
        /// </summary>
        internal ALARM_CALL(ServerModel model, ModelMapper mapper, GenDbALARM_CALL row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        /// <summary>
        /// Sets nothing, so a new ALARM_CALL starts with whatever the base constructor leaves in
        /// the row.
        /// </summary>
        private void setDefaultValues()
        {
        }

        #endregion

        #region Overridden methods

        #endregion

        /// <summary>
        /// Static handle on the row type, the same type given as the base class's first type
        /// argument.
        /// </summary>
        public static Type RowType = typeof(GenDbALARM_CALL);
    }

}
