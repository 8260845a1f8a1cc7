/*
 * Wraps one generated parameter row as a model entity exposing two string columns, name and value,
 * each read through GetStringColumnValue and, unless the entity is read-only, written through
 * UpdateColumn and announced with OnPropertyChanged.
 */
using System;
using System.Linq.Expressions;

using pclibCS.Database.Model;
using pclibCS.Database;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class PARAM : EntityBase<GenDbPARAM, PARAM>
    {
        public string name
        {
            get
            {
                return GetStringColumnValue(_row.name);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("name", value);
                OnPropertyChanged("name");
            }
        }
        public string value
        {
            get
            {
                return GetStringColumnValue(_row.value);
            }
            set
            {
                // Inside this setter, value is the setter's implicit parameter, which hides the
                // property of the same name, so the column receives the assigned value.
                if (IsReadOnly) { return; }
                UpdateColumn("value", value);
                OnPropertyChanged("value");
            }
        }

        internal PARAM(ServerModel model, ModelMapper mapper) : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Builds the entity around an already loaded row and skips setDefaultValues, so the stored
        /// name and value are kept.
        /// </summary>
        internal PARAM(ServerModel model, ModelMapper mapper, GenDbPARAM row) : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        }

        public static System.Type RowType = typeof(pclibCS.Generated.GeneratedTables.GenDbPARAM);
    }
}
