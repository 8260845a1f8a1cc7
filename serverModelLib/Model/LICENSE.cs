/*
 * Gives read-only access to a LICENSE row: integer limits and hour counters, several descriptive
 * strings, and a GenLICENSE_STATE value. Each is read from the generated row, with strings passed
 * through GetStringColumnValue. IsReadOnly is true, so every setter returns at once and reaches
 * neither UpdateColumn nor OnPropertyChanged. No value is derived or checked here; for example,
 * used_hours is never compared against expire_hours.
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
  // TABLE: LICENSE
  public class LICENSE : EntityBase<GenDbLICENSE, LICENSE>
  {

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public int users
    {
      set
      {
        // The guard sits before UpdateColumn, so setting users leaves the row unchanged and raises
        // no notification; the same holds for every setter in this class.
        if (IsReadOnly) return;
        UpdateColumn("users", value);
        OnPropertyChanged("users");
      }
      get
      {
        // Integer columns are returned as stored, with no range check, so zero or negative counts
        // pass through unchanged.
        return _row.users;
      }
    }
    //---------------------------------------------------------
    public int lifts
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("lifts", value);
        OnPropertyChanged("lifts");
      }
      get
      {
        return _row.lifts;
      }
    }
    //---------------------------------------------------------
    public int expire_hours
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("expire_hours", value);
        OnPropertyChanged("expire_hours");
      }
      get
      {
        // expire_hours, used_hours and used_temporary_hours are three independent columns; this
        // class neither sums nor compares them.
        return _row.expire_hours;
      }
    }
    //---------------------------------------------------------
    public int used_hours
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("used_hours", value);
        OnPropertyChanged("used_hours");
      }
      get
      {
        return _row.used_hours;
      }
    }
    //---------------------------------------------------------
    public int used_temporary_hours
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("used_temporary_hours", value);
        OnPropertyChanged("used_temporary_hours");
      }
      get
      {
        return _row.used_temporary_hours;
      }
    }
    //---------------------------------------------------------
    public string features
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("features", value);
        OnPropertyChanged("features");
      }
      get
      {
        // features is returned as a single string; this class does not parse its contents.
        return GetStringColumnValue(_row.features);
      }
    }
    //---------------------------------------------------------
    public string product
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("product", value);
        OnPropertyChanged("product");
      }
      get
      {
        return GetStringColumnValue(_row.product);
      }
    }
    //---------------------------------------------------------
    public string os
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("os", value);
        OnPropertyChanged("os");
      }
      get
      {
        return GetStringColumnValue(_row.os);
      }
    }
    //---------------------------------------------------------
    public string name
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("name", value);
        OnPropertyChanged("name");
      }
      get
      {
        return GetStringColumnValue(_row.name);
      }
    }
    //---------------------------------------------------------
    public string company
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("company", value);
        OnPropertyChanged("company");
      }
      get
      {
        return GetStringColumnValue(_row.company);
      }
    }
    //---------------------------------------------------------
    public string mail
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("mail", value);
        OnPropertyChanged("mail");
      }
      get
      {
        return GetStringColumnValue(_row.mail);
      }
    }
    //---------------------------------------------------------
    public string server_id
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("server_id", value);
        OnPropertyChanged("server_id");
      }
      get
      {
        // server_id is plain text like the other string columns here, with no format check.
        return GetStringColumnValue(_row.server_id);
      }
    }
    //---------------------------------------------------------
    public GenLICENSE_STATE state
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("state", value);
        OnPropertyChanged("state");
      }
      get
      {
        // state comes straight from the row as a GenLICENSE_STATE and is not recomputed from the
        // hour counters.
        return _row.state;
      }
    }

    /******* internal ********/

    internal LICENSE(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // The row-less constructor runs setDefaultValues and then bindEvents; here the defaults step
      // does nothing.
      setDefaultValues();
      bindEvents();
    }

    internal LICENSE(ServerModel model, ModelMapper mapper, GenDbLICENSE row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbLICENSE);

  }

}
