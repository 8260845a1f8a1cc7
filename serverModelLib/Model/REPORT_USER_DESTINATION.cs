/*
 * Pairs a REPORT with a USER through two many-to-one fields mapped to the columns report and user,
 * both fetched eagerly. Getters call CheckLazy with the field name before returning the field.
 * Setters, when the base IsReadOnly allows, store the field, call UpdateColumn with the field name
 * and then raise OnPropertyChanged.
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
  // TABLE: REPORT_USER_DESTINATION
  public class REPORT_USER_DESTINATION : EntityBase<GenDbREPORT_USER_DESTINATION, REPORT_USER_DESTINATION>
  {
    [ManyToOne(columnName: "report", FetchType = FetchType.EAGER)]
    private REPORT _report;
    /// <summary>
    /// Column user maps to this field; its name _user is the string that the setter and getter pass
    /// on.
    /// </summary>
    [ManyToOne(columnName: "user", FetchType = FetchType.EAGER)]
    private USER _user;

    //---------------------------------------------------------
    //---------------------------------------------------------
    public REPORT report
    {
      set
      {
        if ( IsReadOnly ) return;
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
    public USER user
    {
      set
      {
        if ( IsReadOnly ) return;
        _user = value;
        // UpdateColumn runs after the field is set and before the notification, so listeners are
        // told only once both steps are done.
        UpdateColumn("_user", value);
        OnPropertyChanged("user");
      }
      get
      {
        CheckLazy("_user");
        return _user;
      }
    }

    /******* internal ********/

    internal REPORT_USER_DESTINATION(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // The row-less constructor runs the empty defaults step before bindEvents.
      setDefaultValues();
      bindEvents();
    }

    internal REPORT_USER_DESTINATION(ServerModel model, ModelMapper mapper, GenDbREPORT_USER_DESTINATION row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbREPORT_USER_DESTINATION);

  }

}
