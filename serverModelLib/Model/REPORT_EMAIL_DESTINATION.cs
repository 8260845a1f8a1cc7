/*
 * Links a REPORT to email destinations. The report is a many-to-one field mapped to the column
 * report; def and three destination strings, for checking, outgoing and alarm calls, come from the
 * generated row. IsReadOnly is not overridden here, so setters write when the base class allows
 * it; each then calls UpdateColumn before OnPropertyChanged.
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
  // TABLE: REPORT_EMAIL_DESTINATION
  public class REPORT_EMAIL_DESTINATION : EntityBase<GenDbREPORT_EMAIL_DESTINATION, REPORT_EMAIL_DESTINATION>
  {
    [ManyToOne(columnName: "report", FetchType = FetchType.EAGER)]
    private REPORT _report;

    //---------------------------------------------------------
    //---------------------------------------------------------
    public REPORT report
    {
      set
      {
        if ( IsReadOnly ) return;
        // The field is assigned before UpdateColumn, so the getter returns the new report straight
        // after the set. UpdateColumn is keyed by the field name _report, not by the column name.
        _report = value;
        UpdateColumn("_report", value);
        OnPropertyChanged("report");
      }
      get
      {
        CheckLazy("_report");
        return _report;
      }
    }
    //---------------------------------------------------------
    public int def
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("def", value);
        OnPropertyChanged("def");
      }
      get
      {
        // def is an int column, returned as stored.
        return _row.def;
      }
    }
    //---------------------------------------------------------
    public string checking_call_destination
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("checking_call_destination", value);
        OnPropertyChanged("checking_call_destination");
      }
      get
      {
        // The three destination columns are independent strings, each read through
        // GetStringColumnValue; no format or address check is done here.
        return GetStringColumnValue(_row.checking_call_destination);
      }
    }
    //---------------------------------------------------------
    public string outgoing_call_destination
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("outgoing_call_destination", value);
        OnPropertyChanged("outgoing_call_destination");
      }
      get
      {
        return GetStringColumnValue(_row.outgoing_call_destination);
      }
    }
    //---------------------------------------------------------
    public string alarm_call_destination
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("alarm_call_destination", value);
        OnPropertyChanged("alarm_call_destination");
      }
      get
      {
        return GetStringColumnValue(_row.alarm_call_destination);
      }
    }

    /******* internal ********/

    internal REPORT_EMAIL_DESTINATION(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // Only the row-less constructor calls setDefaultValues, and it does so before bindEvents.
      setDefaultValues();
      bindEvents();
    }

    internal REPORT_EMAIL_DESTINATION(ServerModel model, ModelMapper mapper, GenDbREPORT_EMAIL_DESTINATION row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbREPORT_EMAIL_DESTINATION);

  }

}
