/*
 * Wraps a TUNNEL row as read-only with two many-to-one links: conn_id to a CONNECTION, and
 * itunnel_id to another TUNNEL row. Each is held in an eagerly fetched private field. IsReadOnly
 * is true, so neither setter changes a field or the row.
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
  // TABLE: TUNNEL
  public class TUNNEL : EntityBase<GenDbTUNNEL, TUNNEL>
  {
    [ManyToOne(columnName: "conn_id", FetchType = FetchType.EAGER)]
    private CONNECTION _conn_id;
    /// <summary>
    /// itunnel_id refers back to the TUNNEL type itself, so one tunnel row can point at another
    /// through the column itunnel_id.
    /// </summary>
    [ManyToOne(columnName: "itunnel_id", FetchType = FetchType.EAGER)]
    private TUNNEL _itunnel_id;

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public CONNECTION conn_id
    {
      set
      {
        if ( IsReadOnly ) return;
        _conn_id = value;
        UpdateColumn("_conn_id", value);
        OnPropertyChanged("conn_id");
      }
      get
      {
        CheckLazy("_conn_id");
        return _conn_id;
      }
    }
    //---------------------------------------------------------
    public TUNNEL itunnel_id
    {
      set
      {
        if ( IsReadOnly ) return;
        _itunnel_id = value;
        UpdateColumn("_itunnel_id", value);
        OnPropertyChanged("itunnel_id");
      }
      get
      {
        // CheckLazy takes the field name _itunnel_id, which must match the private field above.
        CheckLazy("_itunnel_id");
        return _itunnel_id;
      }
    }

    /******* internal ********/

    internal TUNNEL(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // A new TUNNEL runs setDefaultValues and then bindEvents; the row-based constructor skips
      // the defaults.
      setDefaultValues();
      bindEvents();
    }

    internal TUNNEL(ServerModel model, ModelMapper mapper, GenDbTUNNEL row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbTUNNEL);

  }

}
