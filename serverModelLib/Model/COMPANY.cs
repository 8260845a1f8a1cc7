/*
 * Wraps one generated company row as a model entity with a single string column, name, read
 * through GetStringColumnValue and written through UpdateColumn followed by a change notification.
 */
using System;
using System.Linq.Expressions;

using pclibCS.Database.Model;
using pclibCS.Database;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class COMPANY : EntityBase<GenDbCOMPANY, COMPANY>
    {
        public string name
        {
            get
            {
                return GetStringColumnValue(_row.name);
            }
            set
            {
                // A read-only entity drops the assignment silently, with no column update, no
                // notification and no exception.
                if (IsReadOnly) { return; }
                UpdateColumn("name", value);
                OnPropertyChanged("name");
            }
        }

        internal COMPANY(ServerModel model, ModelMapper mapper) : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Used for an already loaded row, so setDefaultValues is not run.
        /// </summary>
        internal COMPANY(ServerModel model, ModelMapper mapper, GenDbCOMPANY row) : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        }

        public static System.Type RowType = typeof(pclibCS.Generated.GeneratedTables.GenDbCOMPANY);
    }
}
