/*
 * Wraps a LINES_STATE row as read-only. It covers port numbers, line and call limits, flag-like
 * integers, transport and RTP enums, a state enum with its text, and a certificate string, all
 * read from the generated row. Setters return early because IsReadOnly is true. The constructor
 * for a new entity runs setDefaultValues, which assigns log_pjsip and rtp_port through the same
 * public setters.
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
  // TABLE: LINES_STATE
  public class LINES_STATE : EntityBase<GenDbLINES_STATE, LINES_STATE>
  {

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public int local_port
    {
      set
      {
        // Every setter is guarded by IsReadOnly, which this class fixes to true, so writes never
        // reach UpdateColumn.
        if (IsReadOnly) return;
        UpdateColumn("local_port", value);
        OnPropertyChanged("local_port");
      }
      get
      {
        // Port values are returned as stored; nothing here limits them to the 0 to 65535 port
        // range.
        return _row.local_port;
      }
    }
    //---------------------------------------------------------
    public int maximum_lines_count
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("maximum_lines_count", value);
        OnPropertyChanged("maximum_lines_count");
      }
      get
      {
        return _row.maximum_lines_count;
      }
    }
    //---------------------------------------------------------
    public int maximum_calls
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("maximum_calls", value);
        OnPropertyChanged("maximum_calls");
      }
      get
      {
        return _row.maximum_calls;
      }
    }
    //---------------------------------------------------------
    public int remove_after_call
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("remove_after_call", value);
        OnPropertyChanged("remove_after_call");
      }
      get
      {
        // remove_after_call is stored and returned as an int, not a bool.
        return _row.remove_after_call;
      }
    }
    //---------------------------------------------------------
    public GenLINES_STATE state
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("state", value);
        OnPropertyChanged("state");
      }
      get
      {
        // state and state_string are separate columns; reading one does not derive the other.
        return _row.state;
      }
    }
    //---------------------------------------------------------
    public string state_string
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("state_string", value);
        OnPropertyChanged("state_string");
      }
      get
      {
        return GetStringColumnValue(_row.state_string);
      }
    }
    //---------------------------------------------------------
    public int log_pjsip
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("log_pjsip", value);
        OnPropertyChanged("log_pjsip");
      }
      get
      {
        return _row.log_pjsip;
      }
    }
    //---------------------------------------------------------
    public GenCP_RTP_TYPE rtp_type
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("rtp_type", value);
        OnPropertyChanged("rtp_type");
      }
      get
      {
        // rtp_type and transport_type come back as generated enum values, without conversion.
        return _row.rtp_type;
      }
    }
    //---------------------------------------------------------
    public GenCP_TRANSPORT_TYPE transport_type
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("transport_type", value);
        OnPropertyChanged("transport_type");
      }
      get
      {
        return _row.transport_type;
      }
    }
    //---------------------------------------------------------
    public string certificate
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("certificate", value);
        OnPropertyChanged("certificate");
      }
      get
      {
        // certificate is returned as text through GetStringColumnValue; this class does not load
        // or check it.
        return GetStringColumnValue(_row.certificate);
      }
    }
    //---------------------------------------------------------
    public int rtp_port
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("rtp_port", value);
        OnPropertyChanged("rtp_port");
      }
      get
      {
        return _row.rtp_port;
      }
    }

    /******* internal ********/

    internal LINES_STATE(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // setDefaultValues runs before bindEvents, so the default assignments happen before any
      // event wiring.
      setDefaultValues();
      bindEvents();
    }

    internal LINES_STATE(ServerModel model, ModelMapper mapper, GenDbLINES_STATE row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
      // These assignments run only for entities created without a row; rows read through the other
      // constructor keep their stored log_pjsip and rtp_port.
      log_pjsip = 1;
      rtp_port = 0;
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbLINES_STATE);

  }

}
