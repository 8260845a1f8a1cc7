/*
 * Exposes a generated TIME row, which stores a point in time as whole seconds since the Unix
 * epoch, as a local DateTime; the entity is read-only, so the setter never writes.
 */
using System;
using pclibCS.Database.Schema;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class TIME : EntityBase<GenDbTIME, TIME>
    {
        
        #region Properties
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
		public DateTime time
        {
            get
            {
                // The epoch has Unspecified kind, which ToLocalTime treats as UTC; for example a
                // stored 86400 gives 1970-01-02 00:00 UTC, shifted to local time.
                DateTime start = new DateTime(1970, 1, 1);
                start = start.AddSeconds(_row.time);
                return start.ToLocalTime();
            }
            set
            {
                if (IsReadOnly) { return; }
                // Inverse of the getter; the uint cast drops fractional seconds.
                UpdateColumn("time", (uint)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
                OnPropertyChanged("time");
            }
        }
		#endregion 

        internal TIME(ServerModel model, pclibCS.Database.Model.ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        internal TIME(ServerModel model, pclibCS.Database.Model.ModelMapper mapper, GenDbTIME row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        }

        public static Type RowType = typeof(GenDbTIME);
    }
}
