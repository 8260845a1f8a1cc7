using System;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Utilities;

namespace serverModelLib.Model {
	/// <summary>
	/// Task row run by a SCHEDULER. It holds a type, a name, and four integer and four string
	/// parameters. Setters on a read-only instance are ignored.
	/// </summary>
	public class TASK: EntityBase<GenDbTASK, TASK> {

		///
		/// type
		///
		public GenTASK_TYPE type {
			get { return _row.type; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("type", value);
				this.OnPropertyChanged("type");
			}
		}

		///
		/// name
		///
		public string name {
			// String columns are read through GetStringColumnValue and not straight from the row,
			// so every text property here gets the same conversion of the stored value.
			get { return GetStringColumnValue(_row.name); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("name", value);
				this.OnPropertyChanged("name");
			}
		}

		///
		/// par1
		///
		public int par1 {
			get { return _row.par1; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("par1", value);
				this.OnPropertyChanged("par1");
			}
		}

		///
		/// par2
		///
		public int par2 {
			get { return _row.par2; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("par2", value);
				this.OnPropertyChanged("par2");
			}
		}

		///
		/// par3
		///
		public int par3 {
			get { return _row.par3; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("par3", value);
				this.OnPropertyChanged("par3");
			}
		}

		///
		/// par4
		///
		public int par4 {
			get { return _row.par4; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("par4", value);
				this.OnPropertyChanged("par4");
			}
		}

		///
		/// strpar1
		///
		public string strpar1 {
			get { return GetStringColumnValue(_row.strpar1); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("strpar1", value);
				this.OnPropertyChanged("strpar1");
			}
		}

		///
		/// strpar2
		///
		public string strpar2 {
			get { return GetStringColumnValue(_row.strpar2); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("strpar2", value);
				this.OnPropertyChanged("strpar2");
			}
		}

		///
		/// strpar3
		///
		public string strpar3 {
			get { return GetStringColumnValue(_row.strpar3); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("strpar3", value);
				this.OnPropertyChanged("strpar3");
			}
		}

		///
		/// strpar4
		///
		public string strpar4 {
			get { return GetStringColumnValue(_row.strpar4); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("strpar4", value);
				this.OnPropertyChanged("strpar4");
			}
		}


				
		///
		///This is the constructor that is used internally for creating new TASK objects.  This is not supposed to be used by third party code.
		///
		internal TASK(ServerModel model, ModelMapper mapper): base(model, mapper) { 
			// Defaults come first and event binding second, so filling in defaults on a new task
			// raises no change events.
			this.setDefaultValues();
			this.bindEvents();
		}

		///
		///This is the constructor that is used internally for creating TASK objects when loading from the database.  This is not supposed to be used by third party code.
		///
		internal TASK(ServerModel model, ModelMapper mapper, GenDbTASK row): base(model, mapper, row) {	
			// A task loaded from the database keeps its stored values, because defaults are
			// applied only to new rows.
			this.bindEvents();
		}

		///
		///This sets the default values of the freshly created object
		///
		private void setDefaultValues() {
		}

		///
		///This defines the database type of this object so it can be saved into and loaded from the database
		///
		public static new Type RowType = typeof(GenDbTASK);
	}
}
