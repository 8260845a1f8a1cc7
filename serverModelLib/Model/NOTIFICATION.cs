/*
 * Wraps a NOTIFICATION row as read-only, giving an integer table_type and row_id read directly
 * from the generated row. IsReadOnly is true, so the setters do nothing.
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
  // TABLE: NOTIFICATION
  public class NOTIFICATION : EntityBase<GenDbNOTIFICATION, NOTIFICATION>
  {

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public int table_type
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("table_type", value);
        OnPropertyChanged("table_type");
      }
      get
      {
        // table_type is a raw int rather than an enum, and this class does not map it to a table.
        return _row.table_type;
      }
    }
    //---------------------------------------------------------
    public int row_id
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("row_id", value);
        OnPropertyChanged("row_id");
      }
      get
      {
        // row_id is returned as stored; this class does not resolve it to an entity.
        return _row.row_id;
      }
    }

    /******* internal ********/

    internal NOTIFICATION(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // A new NOTIFICATION runs the empty defaults step and then bindEvents.
      setDefaultValues();
      bindEvents();
    }

    internal NOTIFICATION(ServerModel model, ModelMapper mapper, GenDbNOTIFICATION row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbNOTIFICATION);

  }

}
