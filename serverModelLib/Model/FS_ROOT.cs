/*
 * Exposes one FS_ROOT row as read-only: a drive string plus free and total sizes as 64-bit values,
 * all read from the generated row. Setters do nothing because IsReadOnly is true.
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
  // TABLE: FS_ROOT
  public class FS_ROOT : EntityBase<GenDbFS_ROOT, FS_ROOT>
  {

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public string drive
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("drive", value);
        OnPropertyChanged("drive");
      }
      get
      {
        // GetStringColumnValue wraps the raw drive column; the long columns below skip it.
        return GetStringColumnValue(_row.drive);
      }
    }
    //---------------------------------------------------------
    public long free_size
    {
      set
      {
        if (IsReadOnly) return;
        // Because the type is long, values above 2,147,483,647 fit here, which they would not in
        // an int column.
        UpdateColumn("free_size", value);
        OnPropertyChanged("free_size");
      }
      get
      {
        return _row.free_size;
      }
    }
    //---------------------------------------------------------
    public long total_size
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("total_size", value);
        OnPropertyChanged("total_size");
      }
      get
      {
        return _row.total_size;
      }
    }

    /******* internal ********/

    internal FS_ROOT(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // setDefaultValues is empty for this table, so a new row-less entity starts with whatever
      // the base constructor gives it.
      setDefaultValues();
      bindEvents();
    }

    internal FS_ROOT(ServerModel model, ModelMapper mapper, GenDbFS_ROOT row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbFS_ROOT);

  }

}
