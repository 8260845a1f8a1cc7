/*
 * Exposes one GenDbMAP row as a model entity with four string columns and no references. Each
 * getter returns GetStringColumnValue of the row field. Each setter does nothing while IsReadOnly
 * is true and otherwise calls UpdateColumn with the column name and then OnPropertyChanged.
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
    public class MAP : EntityBase<GenDbMAP, MAP>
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

        public String key
        {
            get { return GetStringColumnValue(_row.key); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("key", value);
                OnPropertyChanged("key");
            }
        }

        /// <summary>
        /// url_map and url_addr are stored as given; nothing in this class checks their format.
        /// </summary>
        public String url_map
        {
            get { return GetStringColumnValue(_row.url_map); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("url_map", value);
                OnPropertyChanged("url_map");
            }
        }

        public String url_addr
        {
            get { return GetStringColumnValue(_row.url_addr); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("url_addr", value);
                OnPropertyChanged("url_addr");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// New entity: setDefaultValues, then bindEvents.
        /// </summary>
        internal MAP(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Existing row: defaults are skipped.
        /// </summary>
        internal MAP(ServerModel model, ModelMapper mapper, GenDbMAP row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        /// <summary>
        /// No defaults, so all four strings start as the base constructor leaves them.
        /// </summary>
        private void setDefaultValues()
        {
        }

        #endregion

        #region Overridden methods

        #endregion

        /// <summary>
        /// Static handle on the row type named in the base class.
        /// </summary>
        public static Type RowType = typeof(GenDbMAP);
    }

}
