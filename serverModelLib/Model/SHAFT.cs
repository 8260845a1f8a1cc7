using System;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Utilities;

namespace serverModelLib.Model {
	/// <summary>
	/// Lift shaft row. It holds a number, text fields, an optional plan with an x/y position on it,
	/// and the lift it belongs to. Both references are eager ManyToOne fields.
	/// </summary>
	public class SHAFT: EntityBase<GenDbSHAFT, SHAFT> {
		///
		/// number
		///
		public int number {
			get { return _row.number; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("number", value);
				this.OnPropertyChanged("number");
			}
		}

		///
		/// description
		///
		public string description {
			get { return GetStringColumnValue(_row.description); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("description", value);
				this.OnPropertyChanged("description");
			}
		}

		///
		/// address
		///
		public string address {
			get { return GetStringColumnValue(_row.address); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("address", value);
				this.OnPropertyChanged("address");
			}
		}

		///
		/// geocode
		///
		public string geocode {
			get { return GetStringColumnValue(_row.geocode); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("geocode", value);
				this.OnPropertyChanged("geocode");
			}
		}

		///
		/// local_plan
		///
		public string local_plan {
			get { return GetStringColumnValue(_row.local_plan); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("local_plan", value);
				this.OnPropertyChanged("local_plan");
			}
		}

		///
		/// plan
		///
		[ManyToOne("plan", FetchType = FetchType.EAGER)]
		private PLAN _plan;
		public PLAN plan {
			get {
				// The key is the field name "_plan". It has to match the ManyToOne field above for
				// the load to find it.
				CheckLazy("_plan");
				return _plan;
			}
			set {
				if (IsReadOnly) return;
				// The cached reference is set before the column write, so the getter reflects the
				// new plan right away.
				this._plan = value;
				UpdateColumn("_plan", value);
				this.OnPropertyChanged("plan");
			}
		}

		///
		/// plan_pos_x
		///
		public int plan_pos_x {
			// The position is meaningful relative to the plan above. Changing the plan does not
			// change this position or plan_pos_y.
			get { return _row.plan_pos_x; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("plan_pos_x", value);
				this.OnPropertyChanged("plan_pos_x");
			}
		}

		///
		/// plan_pos_y
		///
		public int plan_pos_y {
			get { return _row.plan_pos_y; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("plan_pos_y", value);
				this.OnPropertyChanged("plan_pos_y");
			}
		}

		///
		/// lift
		///
		[ManyToOne("lift", FetchType = FetchType.EAGER)]
		private LIFT _lift;
		public LIFT lift {
			get {
				// Loads the eager lift reference through its field name before it is returned.
				CheckLazy("_lift");
				return _lift;
			}
			set {
				if (IsReadOnly) return;
				this._lift = value;
				// The column key is the field name "_lift". The event uses the property name
				// "lift", which listeners bind to.
				UpdateColumn("_lift", value);
				this.OnPropertyChanged("lift");
			}
		}


				
		///
		///This is the constructor that is used internally for creating new SHAFT objects.  This is not supposed to be used by third party code.
		///
		internal SHAFT(ServerModel model, ModelMapper mapper): base(model, mapper) { 
			// Defaults are applied before events are bound, so they raise no notifications.
			this.setDefaultValues();
			this.bindEvents();
		}

		///
		///This is the constructor that is used internally for creating SHAFT objects when loading from the database.  This is not supposed to be used by third party code.
		///
		internal SHAFT(ServerModel model, ModelMapper mapper, GenDbSHAFT row): base(model, mapper, row) {	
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
		public static new Type RowType = typeof(GenDbSHAFT);
	}
}
