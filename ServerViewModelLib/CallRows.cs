/*
 * Wraps call entities as grid rows, each showing the columns of one call kind as read-only
 * properties read live from the entity on every get. AlarmCall and CheckingCall hold the entity as
 * dynamic, so one row type serves both the recent-call table and its archive table, which use the
 * same column names. Member lookup then happens at run time, and a missing column throws only when
 * its property is read. ErrorCall and OutgoingCall cast to their single entity type in the
 * constructor, so a wrong entity fails at construction.
 */
using System;
using pclibCS.Generated.GeneratedTables;
using serverModelLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// A row of the alarm call grid, over an ALARM_CALL_LAST or an archived ALARM_CALL.
    /// </summary>
    public class AlarmCall : EntityRow
    {
        /// <summary>
        /// Typed as dynamic because the recent and archived tables are different types read through
        /// the same property names.
        /// </summary>
        private readonly dynamic _call;

        public AlarmCall(IEntityBase call) : base(call)
        {
            _call = call;
        }

        public DateTime TimeStamp { get { return _call.time_stamp; } }
        public string TelNum { get { return _call.tel_num; } }
        /// <summary>
        /// A call with no lift gives a null name rather than throwing.
        /// </summary>
        public string Lift { get { return _call.lift?.name; } }
        public int ShaftNumber { get { return _call.shaft_number; } }
        public GenAUDIO_UNIT_POSITION AudioUnitPosition { get { return _call.audio_unit_position; } }
        public GenALARM_CALL_STATE CallState { get { return _call.call_state; } }
        public string User { get { return _call.user?.username; } }
        public string CallingUser { get { return _call.calling_user?.username; } }
        public int Duration { get { return _call.duration; } }
        /// <summary>
        /// Flag columns are stored as numbers, and any nonzero value reads as true.
        /// </summary>
        public bool InternalCall { get { return _call.internal_call != 0; } }
        public bool CompletedElsewhere { get { return _call.completed_elsewhere != 0; } }
        public string Note { get { return _call.note; } }
    }

    /// <summary>
    /// A row of the checking call grid, over a CHECKING_CALL_LAST or an archived CHECKING_CALL.
    /// </summary>
    public class CheckingCall : EntityRow
    {
        /// <summary>
        /// Same dynamic access as AlarmCall, so an entity lacking result_string or type fails only
        /// when that column is read.
        /// </summary>
        private readonly dynamic _call;

        public CheckingCall(IEntityBase call) : base(call)
        {
            _call = call;
        }

        public DateTime TimeStamp { get { return _call.time_stamp; } }
        public string TelNum { get { return _call.tel_num; } }
        public string Lift { get { return _call.lift?.name; } }
        public string Result { get { return _call.result_string; } }
        public GenCHECKING_CALL_TYPE Type { get { return _call.type; } }
        public string Note { get { return _call.note; } }
    }

    /// <summary>
    /// A row of the error call grid, over an ERROR_CALL.
    /// </summary>
    public class ErrorCall : EntityRow
    {
        private readonly ERROR_CALL _call;

        public ErrorCall(IEntityBase call) : base(call)
        {
            // Any entity other than an ERROR_CALL throws InvalidCastException here.
            _call = (ERROR_CALL)call;
        }

        public DateTime TimeStamp { get { return _call.time_stamp; } }
        public string TelNum { get { return _call.tel_num; } }
        public string Lift { get { return _call.lift?.name; } }
        public int ShaftNumber { get { return _call.shaft_number; } }
        public GenAUDIO_UNIT_POSITION AudioUnitPosition { get { return _call.audio_unit_position; } }
        public GenERROR_CALL_TYPE Type { get { return _call.type; } }
        public GenERROR_CALL_STATE CallState { get { return _call.call_state; } }
        public string Solver { get { return _call.solver?.username; } }
        /// <summary>
        /// The solution time counts only once a solver is set; an unsolved call shows null even if
        /// the column holds a date.
        /// </summary>
        public DateTime? SolutionTime { get { return _call.solver == null ? (DateTime?)null : _call.solution_time; } }
        public string Note { get { return _call.note; } }
    }

    /// <summary>
    /// A row of the outgoing call grid, over an OUTGOING_CALL.
    /// </summary>
    public class OutgoingCall : EntityRow
    {
        private readonly OUTGOING_CALL _call;

        public OutgoingCall(IEntityBase call) : base(call)
        {
            _call = (OUTGOING_CALL)call;
        }

        public DateTime TimeStamp { get { return _call.time_stamp; } }
        public string User { get { return _call.user?.username; } }
        public string CalledNum { get { return _call.called_num; } }
        public string CalledUser { get { return _call.called_user?.username; } }
        public string CalledLift { get { return _call.called_lift?.name; } }
        public GenALARM_CALL_STATE CallState { get { return _call.call_state; } }
        public int Duration { get { return _call.duration; } }
        public string Note { get { return _call.note; } }
    }
}
