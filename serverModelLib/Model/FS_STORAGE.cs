/*
 * Exposes one GenDbFS_STORAGE row as a model entity with five plain columns and no references.
 * Each getter reads _row, with strings through GetStringColumnValue. Each setter is ignored while
 * IsReadOnly is true and otherwise passes the value to UpdateColumn under the column name, then
 * raises OnPropertyChanged.
 */
using NLog;
using pclibCS;
using pclibCS.Database.Model;
using pclibCS.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Linq;
using System;
using System.Linq.Expressions;

namespace serverModelLib.Model
{
    public class FS_STORAGE : EntityBase<GenDbFS_STORAGE, FS_STORAGE>
    {
        #region Properties

        public String name
        {
            get { return GetStringColumnValue(_row.name); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("name", value);
                OnPropertyChanged("name");
            }
        }

        /// <summary>
        /// Enum column stored and returned as is; no conversion happens here.
        /// </summary>
        public GenFS_STORAGE_TYPE type
        {
            get { return _row.type; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("type", value);
                OnPropertyChanged("type");
            }
        }

        public String root
        {
            get { return GetStringColumnValue(_row.root); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("root", value);
                OnPropertyChanged("root");
            }
        }

        /// <summary>
        /// root and path are independent string columns; this class does not combine or check them.
        /// </summary>
        public String path
        {
            get { return GetStringColumnValue(_row.path); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("path", value);
                OnPropertyChanged("path");
            }
        }

        /// <summary>
        /// Int64 column with no bounds check here, so zero or negative values are passed through
        /// unchanged.
        /// </summary>
        public Int64 maximum_size
        {
            get { return _row.maximum_size; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("maximum_size", value);
                OnPropertyChanged("maximum_size");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// New entity: setDefaultValues runs before bindEvents.
        /// </summary>
        internal FS_STORAGE(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Existing row: defaults are skipped so loaded values are kept.
        /// </summary>
        internal FS_STORAGE(ServerModel model, ModelMapper mapper, GenDbFS_STORAGE row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        }

        #endregion

        #region Overridden methods

        #endregion

        /// <summary>
        /// Static handle on the row type passed to the base class.
        /// </summary>
        public static Type RowType = typeof(GenDbFS_STORAGE);
    }

}
