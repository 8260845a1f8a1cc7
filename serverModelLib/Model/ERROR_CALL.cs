/*
 * Models an ERROR_CALL row. Plain columns (telephone number, shaft, note, and the type and state
 * enums) are read from the generated row. Three many-to-one links, to LIFT, LIFT_TEL_NUM and USER,
 * are held in attributed fields. The two time columns are stored as whole seconds since the Unix
 * epoch and converted to local DateTime values on read. IsReadOnly is not overridden here, so the
 * base class decides whether setters write; when they do, each setter calls UpdateColumn and then
 * OnPropertyChanged.
 */
using System;

using pclibCS;
using pclibCS.Database;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Generated.GeneratedUpdates;
using pclibCS.Database.Orm;
using NLog;

namespace serverModelLib.Model
{
  // TABLE: ERROR_CALL
  public class ERROR_CALL : EntityBase<GenDbERROR_CALL, ERROR_CALL>
  {
    /// <summary>
    /// The lift link uses the column lift, which is separate from the lift_id text column, and
    /// nothing in this class keeps the two consistent.
    /// </summary>
    [ManyToOne(columnName: "lift", FetchType = FetchType.EAGER)]
    private LIFT _lift;
    [ManyToOne(columnName: "lift_tel_num", FetchType = FetchType.EAGER)]
    private LIFT_TEL_NUM _lift_tel_num;
    [ManyToOne(columnName: "solver", FetchType = FetchType.EAGER)]
    private USER _solver;

    //---------------------------------------------------------
    //---------------------------------------------------------
    public DateTime time_stamp
    {
      set
      {
        if (IsReadOnly) return;
        // The value is converted to UTC first (a Local or Unspecified value is treated as local
        // time), then the epoch is subtracted and the result is cast to uint, which drops
        // fractional seconds. For example, 00:00:30.9 UTC one day after the epoch gives 86400 + 30
        // = 86430. Values before the epoch, or more than about 136 years after it, do not fit in a
        // uint.
        UpdateColumn("time_stamp", (uint)((value.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds));
        OnPropertyChanged("time_stamp");
      }
      get
      {
        // The epoch is built with Kind Unspecified, and ToLocalTime treats Unspecified as UTC. The
        // stored seconds are therefore read as UTC and shifted into the machine's time zone, which
        // mirrors the setter's conversion.
        DateTime result = new DateTime ( 1970, 1, 1);
        result = result.AddSeconds ( _row.time_stamp);
        return result.ToLocalTime();
      }
    }
    //---------------------------------------------------------
    public string tel_num
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("tel_num", value);
        OnPropertyChanged("tel_num");
      }
      get
      {
        return GetStringColumnValue(_row.tel_num);
      }
    }
    //---------------------------------------------------------
    public string lift_id
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("lift_id", value);
        OnPropertyChanged("lift_id");
      }
      get
      {
        // lift_id is text from its own column and is not the key of the lift link below.
        return GetStringColumnValue(_row.lift_id);
      }
    }
    //---------------------------------------------------------
    public LIFT lift
    {
      set
      {
        if ( IsReadOnly ) return;
        _lift = value;
        // Relation setters assign the private field first, so the getter returns the new value
        // straight away. They then pass the field name, with its underscore, to UpdateColumn;
        // CheckLazy in the getter uses the same string, so both must follow the field if it is
        // renamed.
        UpdateColumn("_lift", value);
        OnPropertyChanged("lift");
      }
      get
      {
        CheckLazy("_lift");
        return _lift;
      }
    }
    //---------------------------------------------------------
    public LIFT_TEL_NUM lift_tel_num
    {
      set
      {
        if ( IsReadOnly ) return;
        _lift_tel_num = value;
        UpdateColumn("_lift_tel_num", value);
        OnPropertyChanged("lift_tel_num");
      }
      get
      {
        CheckLazy("_lift_tel_num");
        return _lift_tel_num;
      }
    }
    //---------------------------------------------------------
    public int shaft_number
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("shaft_number", value);
        OnPropertyChanged("shaft_number");
      }
      get
      {
        return _row.shaft_number;
      }
    }
    //---------------------------------------------------------
    public GenAUDIO_UNIT_POSITION audio_unit_position
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("audio_unit_position", value);
        OnPropertyChanged("audio_unit_position");
      }
      get
      {
        // Enum-typed columns are returned exactly as the generated row holds them, with no
        // conversion.
        return _row.audio_unit_position;
      }
    }
    //---------------------------------------------------------
    public USER solver
    {
      set
      {
        if ( IsReadOnly ) return;
        _solver = value;
        UpdateColumn("_solver", value);
        OnPropertyChanged("solver");
      }
      get
      {
        CheckLazy("_solver");
        return _solver;
      }
    }
    //---------------------------------------------------------
    public DateTime solution_time
    {
      set
      {
        if (IsReadOnly) return;
        // Uses the same epoch encoding as time_stamp. A stored 0 is not treated specially and
        // reads back as the epoch in local time.
        UpdateColumn("solution_time", (uint)((value.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds));
        OnPropertyChanged("solution_time");
      }
      get
      {
        DateTime result = new DateTime ( 1970, 1, 1);
        result = result.AddSeconds ( _row.solution_time);
        return result.ToLocalTime();
      }
    }
    //---------------------------------------------------------
    public GenERROR_CALL_TYPE type
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("type", value);
        OnPropertyChanged("type");
      }
      get
      {
        return _row.type;
      }
    }
    //---------------------------------------------------------
    public GenERROR_CALL_STATE call_state
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("call_state", value);
        OnPropertyChanged("call_state");
      }
      get
      {
        return _row.call_state;
      }
    }
    //---------------------------------------------------------
    public string note
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("note", value);
        OnPropertyChanged("note");
      }
      get
      {
        return GetStringColumnValue(_row.note);
      }
    }

    /******* internal ********/

    internal ERROR_CALL(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // Only entities created without a row run setDefaultValues; that happens before bindEvents.
      setDefaultValues();
      bindEvents();
    }

    internal ERROR_CALL(ServerModel model, ModelMapper mapper, GenDbERROR_CALL row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbERROR_CALL);

  }

}
