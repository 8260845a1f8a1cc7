/*
 * Wraps one CHECKING_CALL_PROCESSOR table row as a read-only entity. Getters read the name and
 * p_struct_pointer columns from the generated row. IsReadOnly is forced to true, so every setter
 * returns before it touches the row or raises a change notification.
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
  // TABLE: CHECKING_CALL_PROCESSOR
  public class CHECKING_CALL_PROCESSOR : EntityBase<GenDbCHECKING_CALL_PROCESSOR, CHECKING_CALL_PROCESSOR>
  {

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public string name
    {
      set
      {
        // IsReadOnly is fixed to true in this class, so this return is always taken and an
        // assignment to name is dropped without an error.
        if (IsReadOnly) return;
        UpdateColumn("name", value);
        OnPropertyChanged("name");
      }
      get
      {
        // String columns go through GetStringColumnValue, while the integer column below is
        // returned straight from the row.
        return GetStringColumnValue(_row.name);
      }
    }
    //---------------------------------------------------------
    public int p_struct_pointer
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("p_struct_pointer", value);
        OnPropertyChanged("p_struct_pointer");
      }
      get
      {
        return _row.p_struct_pointer;
      }
    }

    /******* internal ********/

    internal CHECKING_CALL_PROCESSOR(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // Defaults are applied only when no row is supplied; the constructor that takes a row skips
      // them so the loaded values stay as read.
      setDefaultValues();
      bindEvents();
    }

    internal CHECKING_CALL_PROCESSOR(ServerModel model, ModelMapper mapper, GenDbCHECKING_CALL_PROCESSOR row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbCHECKING_CALL_PROCESSOR);

  }

}
