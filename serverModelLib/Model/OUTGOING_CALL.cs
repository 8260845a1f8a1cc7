/*
 * Model entity over one GenDbOUTGOING_CALL row: the number dialled, note, time, state, duration
 * and an internal-call flag, plus eager references to the user who placed the call and to a called
 * user or called lift. Row-backed getters read _row directly, with strings through
 * GetStringColumnValue; reference getters run CheckLazy on the field name first. Setters stop
 * while IsReadOnly is true; otherwise they store the value, call UpdateColumn, and then call
 * OnPropertyChanged. The timestamp is kept as whole seconds since the Unix epoch.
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
    public class OUTGOING_CALL : EntityBase<GenDbOUTGOING_CALL, OUTGOING_CALL>
    {
        #region Declarations

        /// <summary>
        /// Two USER references, _user and _called_user, share one type; only the relation names
        /// tell them apart.
        /// </summary>
        [ManyToOne("user", FetchType = FetchType.EAGER)]
        USER _user;

        [ManyToOne("called_user", FetchType = FetchType.EAGER)]
        USER _called_user;

        /// <summary>
        /// A lift as call target, held beside called_user and the called_num string; nothing here
        /// requires one of them over another.
        /// </summary>
        [ManyToOne("called_lift", FetchType = FetchType.EAGER)]
        LIFT _called_lift;

        #endregion

        #region Properties

        public USER user
        {
            get {
                CheckLazy("_user");
                return _user;
            }
            set {
                if(IsReadOnly) return;
                // Assigns the field, then gives UpdateColumn the USER object under the field name
                // "_user" rather than a column name.
                _user = value;
                UpdateColumn("_user", value);
                OnPropertyChanged("user");
            }
        }

        public String called_num
        {
            get { return GetStringColumnValue(_row.called_num); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("called_num", value);
                OnPropertyChanged("called_num");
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

        public DateTime time_stamp
        {
            get {
                // The epoch is unspecified kind, and ToLocalTime treats that as UTC; a stored 120
                // is two minutes past the epoch in UTC, shown in local time.
                var dt = new DateTime(1970, 1, 1);
                dt=dt.AddSeconds(_row.time_stamp);
                return dt.ToLocalTime();
            }
            set {
                if(IsReadOnly) return;
                // The cast to UInt32 truncates, so 5.99 seconds after the epoch is stored as 5.
                UpdateColumn("time_stamp", (UInt32)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                OnPropertyChanged("time_stamp");
            }
        }

        /// <summary>
        /// Uses the same GenALARM_CALL_STATE type as the alarm-call entities.
        /// </summary>
        public GenALARM_CALL_STATE call_state
        {
            get { return _row.call_state; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("call_state", value);
                OnPropertyChanged("call_state");
            }
        }

        public USER called_user
        {
            get {
                CheckLazy("_called_user");
                return _called_user;
            }
            set {
                if(IsReadOnly) return;
                _called_user = value;
                UpdateColumn("_called_user", value);
                OnPropertyChanged("called_user");
            }
        }

        public LIFT called_lift
        {
            get {
                // The string is the backing field's name and must match it for CheckLazy.
                CheckLazy("_called_lift");
                return _called_lift;
            }
            set {
                if(IsReadOnly) return;
                _called_lift = value;
                UpdateColumn("_called_lift", value);
                OnPropertyChanged("called_lift");
            }
        }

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

        #endregion

        #region Constructors

        /// <summary>
        /// New entity: defaults first, then bindEvents.
        /// </summary>
        internal OUTGOING_CALL(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Loaded row: defaults are not applied.
        /// </summary>
        internal OUTGOING_CALL(ServerModel model, ModelMapper mapper, GenDbOUTGOING_CALL row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        /// <summary>
        /// No defaults are set for outgoing calls.
        /// </summary>
        private void setDefaultValues()
        {
        }

        #endregion

        #region Overridden methods

        #endregion

        /// <summary>
        /// Static handle on GenDbOUTGOING_CALL, the row type used by the base class.
        /// </summary>
        public static Type RowType = typeof(GenDbOUTGOING_CALL);
    }

}
