/*
 * Wraps one generated state-table row as a model entity with two Int32 columns, table_type and
 * row_id, returned straight from the row and written, unless the entity is read-only, through
 * UpdateColumn followed by a change notification.
 */
using System;
using System.Linq.Expressions;

using pclibCS.Database.Model;
using pclibCS.Database;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class STATE_TABLE : EntityBase<GenDbSTATE_TABLE, STATE_TABLE>
    {
        public Int32 table_type
        {
            get
            {
                return _row.table_type;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("table_type", value);
                OnPropertyChanged("table_type");
            }
        }
        /// <summary>
        /// row_id is a plain Int32 here with no link to another entity in this class, and nothing
        /// in this class checks that it refers to an existing row.
        /// </summary>
        public Int32 row_id
        {
            get
            {
                return _row.row_id;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("row_id", value);
                OnPropertyChanged("row_id");
            }
        }

        internal STATE_TABLE(ServerModel model, ModelMapper mapper) : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        internal STATE_TABLE(ServerModel model, ModelMapper mapper, GenDbSTATE_TABLE row) : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        }

        public static System.Type RowType = typeof(pclibCS.Generated.GeneratedTables.GenDbSTATE_TABLE);
    }
}
