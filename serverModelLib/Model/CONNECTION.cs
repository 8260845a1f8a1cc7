/*
 * Represents one CONNECTION row as read-only. Three many-to-one links (two to USER, one to LIFT)
 * are held in private fields that the ManyToOne attribute maps to their foreign key columns. The
 * address and port values come straight from the generated row. Because IsReadOnly is true, no
 * setter changes a field or a column, and none raises OnPropertyChanged.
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
  // TABLE: CONNECTION
  public class CONNECTION : EntityBase<GenDbCONNECTION, CONNECTION>
  {
    /// <summary>
    /// user_id and communicator_id both point at USER but through different columns, so they are
    /// two separate links to the same type.
    /// </summary>
    [ManyToOne(columnName: "user_id", FetchType = FetchType.EAGER)]
    private USER _user_id;
    [ManyToOne(columnName: "lift_id", FetchType = FetchType.EAGER)]
    private LIFT _lift_id;
    [ManyToOne(columnName: "communicator_id", FetchType = FetchType.EAGER)]
    private USER _communicator_id;

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public USER user_id
    {
      set
      {
        // The return comes before the field assignment, so _user_id keeps whatever value it was
        // loaded with.
        if ( IsReadOnly ) return;
        _user_id = value;
        // The key passed here is the private field name, with its underscore, not the column name
        // user_id; it and the CheckLazy argument in the getter must be changed together if the
        // field is renamed.
        UpdateColumn("_user_id", value);
        OnPropertyChanged("user_id");
      }
      get
      {
        CheckLazy("_user_id");
        return _user_id;
      }
    }
    //---------------------------------------------------------
    public LIFT lift_id
    {
      set
      {
        if ( IsReadOnly ) return;
        _lift_id = value;
        UpdateColumn("_lift_id", value);
        OnPropertyChanged("lift_id");
      }
      get
      {
        CheckLazy("_lift_id");
        return _lift_id;
      }
    }
    //---------------------------------------------------------
    public USER communicator_id
    {
      set
      {
        if ( IsReadOnly ) return;
        _communicator_id = value;
        UpdateColumn("_communicator_id", value);
        OnPropertyChanged("communicator_id");
      }
      get
      {
        CheckLazy("_communicator_id");
        return _communicator_id;
      }
    }
    //---------------------------------------------------------
    public string ip_addr
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("ip_addr", value);
        OnPropertyChanged("ip_addr");
      }
      get
      {
        // ip_addr is read through GetStringColumnValue, unlike lport and rport, which are plain
        // int columns returned as stored.
        return GetStringColumnValue(_row.ip_addr);
      }
    }
    //---------------------------------------------------------
    public int lport
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("lport", value);
        OnPropertyChanged("lport");
      }
      get
      {
        return _row.lport;
      }
    }
    //---------------------------------------------------------
    public int rport
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("rport", value);
        OnPropertyChanged("rport");
      }
      get
      {
        return _row.rport;
      }
    }

    /******* internal ********/

    internal CONNECTION(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // A new, row-less CONNECTION gets setDefaultValues before bindEvents; the row-based
      // constructor below only binds events.
      setDefaultValues();
      bindEvents();
    }

    internal CONNECTION(ServerModel model, ModelMapper mapper, GenDbCONNECTION row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbCONNECTION);

  }

}
