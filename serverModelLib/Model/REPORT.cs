/*
 * Exposes one report row as a bindable entity: each public property reads its value from the
 * wrapped generated row and writes through UpdateColumn, then raises a change notification
 * carrying the property's name. Text columns pass through GetStringColumnValue on the way out, int
 * columns are returned as stored, and the lift group link is kept in a private field marked as a
 * many-to-one relation. Two internal constructors separate a freshly created report, which also
 * runs setDefaultValues, from one built around a loaded row; both end with bindEvents.
 */
using System;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Utilities;

namespace serverModelLib.Model {
	/// <summary>
	/// The first generic argument is the row type held in _row, the same type the loading
	/// constructor receives and RowType names.
	/// </summary>
	public class REPORT: EntityBase<GenDbREPORT, REPORT> {
		///
		/// def
		///
		public int def {
			// Returned exactly as held in the row, with no conversion.
			get { return _row.def; }
			set {
				// A read-only entity drops the assignment silently: no column update, no
				// notification and no exception, so the caller cannot tell the write was ignored.
				if (IsReadOnly) return;
				UpdateColumn("def", value);
				// Raised only after UpdateColumn has returned, and the string is kept identical to
				// the property name.
				this.OnPropertyChanged("def");
			}
		}

		///
		/// lift_group
		///
		[ManyToOne("lift_group", FetchType = FetchType.EAGER)]
		private LIFT_GROUP _lift_group;
		public LIFT_GROUP lift_group {
			get {
				// CheckLazy runs on every read before the field is returned, keyed by the private
				// field name rather than the property name.
				CheckLazy("_lift_group");
				return _lift_group;
			}
			set {
				if (IsReadOnly) return;
				// The field is assigned before UpdateColumn, so it already holds the new object
				// when the column update runs.
				this._lift_group = value;
				// The column key is the field name "_lift_group", matching the CheckLazy key,
				// while the notification below uses "lift_group"; renaming the field means
				// changing both of these strings.
				UpdateColumn("_lift_group", value);
				this.OnPropertyChanged("lift_group");
			}
		}

		///
		/// checking_body_text
		///
		public string checking_body_text {
			// Text columns go through GetStringColumnValue before being returned, unlike the int
			// columns, so the getter need not hand back the raw row value.
			get { return GetStringColumnValue(_row.checking_body_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("checking_body_text", value);
				this.OnPropertyChanged("checking_body_text");
			}
		}

		///
		/// checking_subject_text
		///
		public string checking_subject_text {
			get { return GetStringColumnValue(_row.checking_subject_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("checking_subject_text", value);
				this.OnPropertyChanged("checking_subject_text");
			}
		}

		///
		/// alarm_body_text
		///
		public string alarm_body_text {
			get { return GetStringColumnValue(_row.alarm_body_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("alarm_body_text", value);
				this.OnPropertyChanged("alarm_body_text");
			}
		}

		///
		/// alarm_subject_text
		///
		public string alarm_subject_text {
			get { return GetStringColumnValue(_row.alarm_subject_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("alarm_subject_text", value);
				this.OnPropertyChanged("alarm_subject_text");
			}
		}

		///
		/// outgoing_body_text
		///
		public string outgoing_body_text {
			get { return GetStringColumnValue(_row.outgoing_body_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("outgoing_body_text", value);
				this.OnPropertyChanged("outgoing_body_text");
			}
		}

		///
		/// outgoing_subject_text
		///
		public string outgoing_subject_text {
			get { return GetStringColumnValue(_row.outgoing_subject_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("outgoing_subject_text", value);
				this.OnPropertyChanged("outgoing_subject_text");
			}
		}

		///
		/// checking_calls
		///
		public int checking_calls {
			// Count columns come straight from the row; nothing here rejects negative values.
			get { return _row.checking_calls; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("checking_calls", value);
				this.OnPropertyChanged("checking_calls");
			}
		}

		///
		/// alarm_calls
		///
		public int alarm_calls {
			get { return _row.alarm_calls; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("alarm_calls", value);
				this.OnPropertyChanged("alarm_calls");
			}
		}

		///
		/// outgoing_calls
		///
		public int outgoing_calls {
			get { return _row.outgoing_calls; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("outgoing_calls", value);
				this.OnPropertyChanged("outgoing_calls");
			}
		}

		///
		/// checking_calls_filter
		///
		public int checking_calls_filter {
			// Each filter column is separate from its matching count, and setting one leaves the
			// other unchanged.
			get { return _row.checking_calls_filter; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("checking_calls_filter", value);
				this.OnPropertyChanged("checking_calls_filter");
			}
		}

		///
		/// alarm_calls_filter
		///
		public int alarm_calls_filter {
			get { return _row.alarm_calls_filter; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("alarm_calls_filter", value);
				this.OnPropertyChanged("alarm_calls_filter");
			}
		}

		///
		/// outgoing_calls_filter
		///
		public int outgoing_calls_filter {
			get { return _row.outgoing_calls_filter; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("outgoing_calls_filter", value);
				this.OnPropertyChanged("outgoing_calls_filter");
			}
		}

		///
		/// is_instant_report_check_calls_active
		///
		public int is_instant_report_check_calls_active {
			// Although the name reads as a flag, the column is an int and any int is stored as
			// given; nothing maps it to 0 or 1.
			get { return _row.is_instant_report_check_calls_active; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("is_instant_report_check_calls_active", value);
				this.OnPropertyChanged("is_instant_report_check_calls_active");
			}
		}

		///
		/// is_instant_report_alarm_calls_active
		///
		public int is_instant_report_alarm_calls_active {
			get { return _row.is_instant_report_alarm_calls_active; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("is_instant_report_alarm_calls_active", value);
				this.OnPropertyChanged("is_instant_report_alarm_calls_active");
			}
		}

		///
		/// instant_checking_body_text
		///
		public string instant_checking_body_text {
			// The instant texts are independent of the regular checking and alarm texts; changing
			// one does not update the other.
			get { return GetStringColumnValue(_row.instant_checking_body_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("instant_checking_body_text", value);
				this.OnPropertyChanged("instant_checking_body_text");
			}
		}

		///
		/// instant_checking_subject_text
		///
		public string instant_checking_subject_text {
			get { return GetStringColumnValue(_row.instant_checking_subject_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("instant_checking_subject_text", value);
				this.OnPropertyChanged("instant_checking_subject_text");
			}
		}

		///
		/// instant_group_description
		///
		public string instant_group_description {
			get { return GetStringColumnValue(_row.instant_group_description); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("instant_group_description", value);
				this.OnPropertyChanged("instant_group_description");
			}
		}

		///
		/// instant_alarm_body_text
		///
		public string instant_alarm_body_text {
			get { return GetStringColumnValue(_row.instant_alarm_body_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("instant_alarm_body_text", value);
				this.OnPropertyChanged("instant_alarm_body_text");
			}
		}

		///
		/// instant_alarm_subject_text
		///
		public string instant_alarm_subject_text {
			get { return GetStringColumnValue(_row.instant_alarm_subject_text); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("instant_alarm_subject_text", value);
				this.OnPropertyChanged("instant_alarm_subject_text");
			}
		}


				
		///
		///This is the constructor that is used internally for creating new REPORT objects.  This is not supposed to be used by third party code.
		///
		internal REPORT(ServerModel model, ModelMapper mapper): base(model, mapper) { 
			// setDefaultValues has an empty body, so a new report starts with whatever the base
			// constructor leaves in the row before bindEvents runs.
			this.setDefaultValues();
			this.bindEvents();
		}

		///
		///This is the constructor that is used internally for creating REPORT objects when loading from the database.  This is not supposed to be used by third party code.
		///
		internal REPORT(ServerModel model, ModelMapper mapper, GenDbREPORT row): base(model, mapper, row) {	
			// Loaded reports skip setDefaultValues, so values read from the database are not
			// replaced by defaults; only bindEvents runs.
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
		public static new Type RowType = typeof(GenDbREPORT);
	}
}
