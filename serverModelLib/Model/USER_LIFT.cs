/*
 * Exposes one GenDbUSER_LIFT row as a model entity holding two UInt32 id columns and no entity
 * references. Getters return the row values directly; setters are ignored while IsReadOnly is true
 * and otherwise call UpdateColumn and then OnPropertyChanged.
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
    public class USER_LIFT : EntityBase<GenDbUSER_LIFT, USER_LIFT>
    {
        #region Properties

        /// <summary>
        /// Raw ids, not USER or LIFT objects; nothing here checks that they match existing rows,
        /// and zero is accepted.
        /// </summary>
        public UInt32 user_id
        {
            get { return _row.user_id; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("user_id", value);
                OnPropertyChanged("user_id");
            }
        }

        public UInt32 lift_id
        {
            get { return _row.lift_id; }
            set {
                if(IsReadOnly) return;
                UpdateColumn("lift_id", value);
                OnPropertyChanged("lift_id");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// New entity: defaults, then bindEvents.
        /// </summary>
        internal USER_LIFT(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Existing row: no defaults are applied.
        /// </summary>
        internal USER_LIFT(ServerModel model, ModelMapper mapper, GenDbUSER_LIFT row)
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
        /// Static handle on GenDbUSER_LIFT, the base class's row type.
        /// </summary>
        public static Type RowType = typeof(GenDbUSER_LIFT);
    }

}
