/*
 * Presents one LINE_STATE row as read-only. It has a many-to-one link to LINE_CFG through
 * line_cfg_id, per-line counters and flags, and registration settings: domain, user and auth
 * names, password, server, registrar and timeout. Registration status is held as a code, a text
 * and a GenLINE_REGISTRATION_STATE. Plain values come from the generated row, strings come through
 * GetStringColumnValue, and the link comes from its private field after CheckLazy. IsReadOnly is
 * true, so the setters never write.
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
  // TABLE: LINE_STATE
  public class LINE_STATE : EntityBase<GenDbLINE_STATE, LINE_STATE>
  {
    /// <summary>
    /// The attribute maps this field to the column line_cfg_id and asks for eager fetching; the
    /// getter returns this field, not a row value.
    /// </summary>
    [ManyToOne(columnName: "line_cfg_id", FetchType = FetchType.EAGER)]
    private LINE_CFG _line_cfg_id;

    //---------------------------------------------------------
    public override bool IsReadOnly => true;
    //---------------------------------------------------------
    public LINE_CFG line_cfg_id
    {
      set
      {
        // With IsReadOnly fixed to true this return is always taken, so _line_cfg_id is never
        // reassigned through this property.
        if ( IsReadOnly ) return;
        _line_cfg_id = value;
        // UpdateColumn is keyed by the field name _line_cfg_id, matching the CheckLazy call below;
        // renaming the field means updating both strings.
        UpdateColumn("_line_cfg_id", value);
        OnPropertyChanged("line_cfg_id");
      }
      get
      {
        CheckLazy("_line_cfg_id");
        return _line_cfg_id;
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
        // remove_after_call and reconfigure_after_call are int columns, returned as stored without
        // conversion to bool.
        return _row.remove_after_call;
      }
    }
    //---------------------------------------------------------
    public int reconfigure_after_call
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("reconfigure_after_call", value);
        OnPropertyChanged("reconfigure_after_call");
      }
      get
      {
        return _row.reconfigure_after_call;
      }
    }
    //---------------------------------------------------------
    public int active_calls
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("active_calls", value);
        OnPropertyChanged("active_calls");
      }
      get
      {
        // active_calls is read as stored; nothing here keeps it non-negative.
        return _row.active_calls;
      }
    }
    //---------------------------------------------------------
    public int line_id
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("line_id", value);
        OnPropertyChanged("line_id");
      }
      get
      {
        // line_id is a plain integer column, separate from the line_cfg_id link above.
        return _row.line_id;
      }
    }
    //---------------------------------------------------------
    public string domain
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("domain", value);
        OnPropertyChanged("domain");
      }
      get
      {
        return GetStringColumnValue(_row.domain);
      }
    }
    //---------------------------------------------------------
    public string username
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("username", value);
        OnPropertyChanged("username");
      }
      get
      {
        return GetStringColumnValue(_row.username);
      }
    }
    //---------------------------------------------------------
    public string authname
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("authname", value);
        OnPropertyChanged("authname");
      }
      get
      {
        return GetStringColumnValue(_row.authname);
      }
    }
    //---------------------------------------------------------
    public string password
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("password", value);
        OnPropertyChanged("password");
      }
      get
      {
        // The password column is returned as text through GetStringColumnValue, like any other
        // string column.
        return GetStringColumnValue(_row.password);
      }
    }
    //---------------------------------------------------------
    public int reg_state_code
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("reg_state_code", value);
        OnPropertyChanged("reg_state_code");
      }
      get
      {
        // reg_state_code, reg_state_string and registered are three separate columns. No getter
        // here derives one from another, so they agree only if the stored row does.
        return _row.reg_state_code;
      }
    }
    //---------------------------------------------------------
    public string reg_state_string
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("reg_state_string", value);
        OnPropertyChanged("reg_state_string");
      }
      get
      {
        return GetStringColumnValue(_row.reg_state_string);
      }
    }
    //---------------------------------------------------------
    public GenLINE_REGISTRATION_STATE registered
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("registered", value);
        OnPropertyChanged("registered");
      }
      get
      {
        return _row.registered;
      }
    }
    //---------------------------------------------------------
    public int active
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("active", value);
        OnPropertyChanged("active");
      }
      get
      {
        // active is an int column, not an enum or bool, and is returned unchanged.
        return _row.active;
      }
    }
    //---------------------------------------------------------
    public string server
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("server", value);
        OnPropertyChanged("server");
      }
      get
      {
        return GetStringColumnValue(_row.server);
      }
    }
    //---------------------------------------------------------
    public string registrar
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("registrar", value);
        OnPropertyChanged("registrar");
      }
      get
      {
        return GetStringColumnValue(_row.registrar);
      }
    }
    //---------------------------------------------------------
    public int reg_timeout
    {
      set
      {
        if (IsReadOnly) return;
        UpdateColumn("reg_timeout", value);
        OnPropertyChanged("reg_timeout");
      }
      get
      {
        // reg_timeout comes back as stored; this class applies no unit or range.
        return _row.reg_timeout;
      }
    }

    /******* internal ********/

    internal LINE_STATE(ServerModel model, ModelMapper mapper) : base(model, mapper)
    {
      // Defaults, which are empty here, then event binding, and only for a LINE_STATE made without
      // a row.
      setDefaultValues();
      bindEvents();
    }

    internal LINE_STATE(ServerModel model, ModelMapper mapper, GenDbLINE_STATE row) : base(model, mapper, row)
    {
      bindEvents();
    }

    /******* private ********/

    private void setDefaultValues()
    {
    }

    /******* class type ********/

    public static Type RowType = typeof(GenDbLINE_STATE);

  }

}
