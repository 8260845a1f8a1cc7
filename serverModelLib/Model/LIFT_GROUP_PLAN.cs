using System;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Utilities;

namespace serverModelLib.Model {
	/// <summary>
	/// Link row between a lift group and a plan. It stores both ids as raw unsigned numbers, not as
	/// entity references, so nothing is lazily loaded here.
	/// </summary>
	public class LIFT_GROUP_PLAN: EntityBase<GenDbLIFT_GROUP_PLAN, LIFT_GROUP_PLAN> {
		///
		/// lift_group_id
		///
		public uint lift_group_id {
			// The id is returned as stored. Zero is passed through like any other id, and this
			// class does not check that the group exists.
			get { return _row.lift_group_id; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("lift_group_id", value);
				this.OnPropertyChanged("lift_group_id");
			}
		}

		///
		/// plan_id
		///
		public uint plan_id {
			get { return _row.plan_id; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("plan_id", value);
				this.OnPropertyChanged("plan_id");
			}
		}


				
		///
		///This is the constructor that is used internally for creating new LIFT_GROUP_PLAN objects.  This is not supposed to be used by third party code.
		///
		internal LIFT_GROUP_PLAN(ServerModel model, ModelMapper mapper): base(model, mapper) { 
			// A new link gets its defaults before events are bound.
			this.setDefaultValues();
			this.bindEvents();
		}

		///
		///This is the constructor that is used internally for creating LIFT_GROUP_PLAN objects when loading from the database.  This is not supposed to be used by third party code.
		///
		internal LIFT_GROUP_PLAN(ServerModel model, ModelMapper mapper, GenDbLIFT_GROUP_PLAN row): base(model, mapper, row) {	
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
		public static new Type RowType = typeof(GenDbLIFT_GROUP_PLAN);
	}
}
