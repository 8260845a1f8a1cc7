/*
 * Wraps one generated row pairing a user_id with a channel_type_id, the latter typed as the
 * generated GenCHANNEL_TYPE enum; both are returned from the row as stored and written, unless the
 * entity is read-only, through UpdateColumn and a change notification.
 */
using System;
using System.Linq.Expressions;

using pclibCS.Database.Model;
using pclibCS.Database;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class USER_CHANNEL_TYPE : EntityBase<GenDbUSER_CHANNEL_TYPE, USER_CHANNEL_TYPE>
    {
        /// <summary>
        /// user_id is a UInt32 column holding the number only; this class keeps no USER reference
        /// and does not check that the user exists.
        /// </summary>
        public UInt32 user_id
        {
            get
            {
                return _row.user_id;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("user_id", value);
                OnPropertyChanged("user_id");
            }
        }
        public GenCHANNEL_TYPE channel_type_id
        {
            get
            {
                return _row.channel_type_id;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("channel_type_id", value);
                OnPropertyChanged("channel_type_id");
            }
        }

        internal USER_CHANNEL_TYPE(ServerModel model, ModelMapper mapper) : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        internal USER_CHANNEL_TYPE(ServerModel model, ModelMapper mapper, GenDbUSER_CHANNEL_TYPE row) : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        }

        public static System.Type RowType = typeof(pclibCS.Generated.GeneratedTables.GenDbUSER_CHANNEL_TYPE);
    }
}
