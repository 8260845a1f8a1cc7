/*
 * Wraps one generated TASK_STATE row as a read-only entity with an eagerly mapped many-to-one link
 * to its TASK, plus four integer and four string result columns. Getters read straight from the
 * underlying row, string columns through GetStringColumnValue, and the task link after a CheckLazy
 * call. Because IsReadOnly always returns true, every setter returns before UpdateColumn or
 * OnPropertyChanged, so values come only from the row the entity was built from.
 */
using System;
using pclibCS.Generated.GeneratedTables;

namespace serverModelLib.Model
{
    public class TASK_STATE : EntityBase<GenDbTASK_STATE, TASK_STATE>
    {
        
        #region Properties
        /// <summary>
        /// The attribute names the task_id column, while CheckLazy and UpdateColumn below receive
        /// the field name _task_id.
        /// </summary>
        [ManyToOne("task_id", FetchType = FetchType.EAGER)]
        private TASK _task_id;
        /// <summary>
        /// Fixed to true, which turns every setter in this class into a no-op.
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
		public TASK task_id
        {
            get
            {
                // Called with the backing field name, not the property name, before the field is
                // read.
                CheckLazy("_task_id");
                return _task_id;
            }
            set
            {
                if (IsReadOnly) { return; }
                _task_id = value;
                // Unlike the scalar setters, this keeps the object in the field and passes the
                // field name rather than a column name.
                UpdateColumn("_task_id", value);
                OnPropertyChanged("task_id");
            }
        }
		public int result1
        {
            get
            {
                // Scalar values come straight from the wrapped row; no field caches them.
                return _row.result1;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("result1", value);
                OnPropertyChanged("result1");
            }
        }
		public int result2
        {
            get
            {
                return _row.result2;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("result2", value);
                OnPropertyChanged("result2");
            }
        }
		public int result3
        {
            get
            {
                return _row.result3;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("result3", value);
                OnPropertyChanged("result3");
            }
        }
		public int result4
        {
            get
            {
                return _row.result4;
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("result4", value);
                OnPropertyChanged("result4");
            }
        }
		public string strresult1
        {
            get
            {
                // String columns go through GetStringColumnValue instead of being returned raw.
                return GetStringColumnValue(_row.strresult1);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("strresult1", value);
                OnPropertyChanged("strresult1");
            }
        }
		public string strresult2
        {
            get
            {
                return GetStringColumnValue(_row.strresult2);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("strresult2", value);
                OnPropertyChanged("strresult2");
            }
        }
		public string strresult3
        {
            get
            {
                return GetStringColumnValue(_row.strresult3);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("strresult3", value);
                OnPropertyChanged("strresult3");
            }
        }
		public string strresult4
        {
            get
            {
                return GetStringColumnValue(_row.strresult4);
            }
            set
            {
                if (IsReadOnly) { return; }
                UpdateColumn("strresult4", value);
                OnPropertyChanged("strresult4");
            }
        }
		#endregion 

        /// <summary>
        /// Used for a new entity: defaults are applied before events are bound.
        /// </summary>
        internal TASK_STATE(ServerModel model, pclibCS.Database.Model.ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Wraps an existing row, so no defaults are applied over its values.
        /// </summary>
        internal TASK_STATE(ServerModel model, pclibCS.Database.Model.ModelMapper mapper, GenDbTASK_STATE row)
            : base(model, mapper, row)
        {
            bindEvents();
        }

        private void setDefaultValues()
        {
        }

        /// <summary>
        /// Lets callers get the generated row type without an instance.
        /// </summary>
        public static Type RowType = typeof(GenDbTASK_STATE);
    }
}
