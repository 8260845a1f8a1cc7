/*
 * Wraps one scheduler row as a bindable entity that links to a task and holds run times plus a
 * long set of int columns for intervals, days and months. Run times are kept in the row as seconds
 * from the 1970 epoch in UTC, converted to local DateTime values on read and back to whole seconds
 * on write. Every setter follows the same order: return silently when read-only, call
 * UpdateColumn, then raise the change notification. New objects get setDefaultValues before
 * bindEvents, loaded ones only bindEvents.
 */
using System;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Utilities;

namespace serverModelLib.Model {
	/// <summary>
	/// Rows of the generated scheduler type back every getter through _row.
	/// </summary>
	public class SCHEDULER: EntityBase<GenDbSCHEDULER, SCHEDULER> {
		///
		/// task
		///
		[ManyToOne("task", FetchType = FetchType.EAGER)]
		private TASK _task;

		///
		/// type
		///
		public GenSCHEDULER_TYPE type {
			// The enum value is returned and written as is; no check limits it to defined members.
			get { return _row.type; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("type", value);
				this.OnPropertyChanged("type");
			}
		}


		///
		/// task
		///
		public TASK task {
			get {
				// CheckLazy is keyed by the field name "_task", not the property name, and runs
				// before every read of the field.
				CheckLazy("_task");
				return _task;
			}
			set {
				if (IsReadOnly) return;
				// Assigned before UpdateColumn, so the field already holds the new task when the
				// column update runs.
				this._task = value;
				// Column key and CheckLazy key both use "_task"; renaming the field means changing
				// both strings.
				UpdateColumn("_task", value);
				this.OnPropertyChanged("task");
			}
		}

		///
		/// next_run
		///
		public DateTime next_run {
			get {
				// The epoch is built with unspecified kind, and ToLocalTime treats such a value as
				// UTC, so the stored seconds are read as UTC and then shifted to the machine's
				// time zone.
				DateTime retDate = new DateTime(1970, 1, 1);
				// A stored 90 becomes 00:01:30 UTC on the epoch day, which reads back as 01:01:30
				// on a machine one hour ahead of UTC.
				retDate = retDate.AddSeconds(_row.next_run);
				return retDate.ToLocalTime();
			}
			set {
				if (IsReadOnly) return;
				// The input is converted to UTC first, so local and unspecified values are shifted
				// before subtraction; the double from TotalSeconds is cast to uint, dropping
				// fractions, so 90.7 seconds past the epoch is stored as 90.
				UpdateColumn("next_run", (uint)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				this.OnPropertyChanged("next_run");
			}
		}

		///
		/// first_run
		///
		public DateTime first_run {
			get {
				// Same storage format and conversion as next_run, so the three run times can be
				// compared as DateTime values.
				DateTime retDate = new DateTime(1970, 1, 1);
				retDate = retDate.AddSeconds(_row.first_run);
				return retDate.ToLocalTime();
			}
			set {
				if (IsReadOnly) return;
				// Same UTC conversion and truncating uint cast as the next_run setter.
				UpdateColumn("first_run", (uint)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				this.OnPropertyChanged("first_run");
			}
		}

		///
		/// last_run
		///
		public DateTime last_run {
			get {
				// Unspecified-kind epoch again, read as UTC by ToLocalTime.
				DateTime retDate = new DateTime(1970, 1, 1);
				retDate = retDate.AddSeconds(_row.last_run);
				return retDate.ToLocalTime();
			}
			set {
				if (IsReadOnly) return;
				// A set-then-get round trip returns the same instant with Kind Local, minus any
				// fractional seconds.
				UpdateColumn("last_run", (uint)(value.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
				this.OnPropertyChanged("last_run");
			}
		}

		///
		/// ran
		///
		public int ran {
			// Plain int, unlike the run times: no epoch or time-zone conversion.
			get { return _row.ran; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("ran", value);
				this.OnPropertyChanged("ran");
			}
		}

		///
		/// minutes
		///
		public int minutes {
			// minutes through years are independent int columns; the setters do not normalise
			// them, so 90 minutes stays 90 rather than becoming one hour and 30.
			get { return _row.minutes; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("minutes", value);
				this.OnPropertyChanged("minutes");
			}
		}

		///
		/// hours
		///
		public int hours {
			get { return _row.hours; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("hours", value);
				this.OnPropertyChanged("hours");
			}
		}

		///
		/// days
		///
		public int days {
			get { return _row.days; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("days", value);
				this.OnPropertyChanged("days");
			}
		}

		///
		/// weeks
		///
		public int weeks {
			get { return _row.weeks; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("weeks", value);
				this.OnPropertyChanged("weeks");
			}
		}

		///
		/// months
		///
		public int months {
			get { return _row.months; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("months", value);
				this.OnPropertyChanged("months");
			}
		}

		///
		/// years
		///
		public int years {
			get { return _row.years; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("years", value);
				this.OnPropertyChanged("years");
			}
		}

		///
		/// day1
		///
		public int day1 {
			// day1 through day32 are 32 separate int columns, each read and written without
			// conversion or range checks.
			get { return _row.day1; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day1", value);
				this.OnPropertyChanged("day1");
			}
		}

		///
		/// day2
		///
		public int day2 {
			get { return _row.day2; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day2", value);
				this.OnPropertyChanged("day2");
			}
		}

		///
		/// day3
		///
		public int day3 {
			get { return _row.day3; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day3", value);
				this.OnPropertyChanged("day3");
			}
		}

		///
		/// day4
		///
		public int day4 {
			get { return _row.day4; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day4", value);
				this.OnPropertyChanged("day4");
			}
		}

		///
		/// day5
		///
		public int day5 {
			get { return _row.day5; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day5", value);
				this.OnPropertyChanged("day5");
			}
		}

		///
		/// day6
		///
		public int day6 {
			get { return _row.day6; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day6", value);
				this.OnPropertyChanged("day6");
			}
		}

		///
		/// day7
		///
		public int day7 {
			get { return _row.day7; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day7", value);
				this.OnPropertyChanged("day7");
			}
		}

		///
		/// day8
		///
		public int day8 {
			// Same pattern as day1; each day column raises its own notification name only.
			get { return _row.day8; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day8", value);
				this.OnPropertyChanged("day8");
			}
		}

		///
		/// day9
		///
		public int day9 {
			get { return _row.day9; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day9", value);
				this.OnPropertyChanged("day9");
			}
		}

		///
		/// day10
		///
		public int day10 {
			get { return _row.day10; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day10", value);
				this.OnPropertyChanged("day10");
			}
		}

		///
		/// day11
		///
		public int day11 {
			get { return _row.day11; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day11", value);
				this.OnPropertyChanged("day11");
			}
		}

		///
		/// day12
		///
		public int day12 {
			get { return _row.day12; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day12", value);
				this.OnPropertyChanged("day12");
			}
		}

		///
		/// day13
		///
		public int day13 {
			get { return _row.day13; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day13", value);
				this.OnPropertyChanged("day13");
			}
		}

		///
		/// day14
		///
		public int day14 {
			get { return _row.day14; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day14", value);
				this.OnPropertyChanged("day14");
			}
		}

		///
		/// day15
		///
		public int day15 {
			get { return _row.day15; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day15", value);
				this.OnPropertyChanged("day15");
			}
		}

		///
		/// day16
		///
		public int day16 {
			get { return _row.day16; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day16", value);
				this.OnPropertyChanged("day16");
			}
		}

		///
		/// day17
		///
		public int day17 {
			get { return _row.day17; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day17", value);
				this.OnPropertyChanged("day17");
			}
		}

		///
		/// day18
		///
		public int day18 {
			get { return _row.day18; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day18", value);
				this.OnPropertyChanged("day18");
			}
		}

		///
		/// day19
		///
		public int day19 {
			get { return _row.day19; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day19", value);
				this.OnPropertyChanged("day19");
			}
		}

		///
		/// day20
		///
		public int day20 {
			get { return _row.day20; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day20", value);
				this.OnPropertyChanged("day20");
			}
		}

		///
		/// day21
		///
		public int day21 {
			get { return _row.day21; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day21", value);
				this.OnPropertyChanged("day21");
			}
		}

		///
		/// day22
		///
		public int day22 {
			get { return _row.day22; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day22", value);
				this.OnPropertyChanged("day22");
			}
		}

		///
		/// day23
		///
		public int day23 {
			get { return _row.day23; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day23", value);
				this.OnPropertyChanged("day23");
			}
		}

		///
		/// day24
		///
		public int day24 {
			get { return _row.day24; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day24", value);
				this.OnPropertyChanged("day24");
			}
		}

		///
		/// day25
		///
		public int day25 {
			get { return _row.day25; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day25", value);
				this.OnPropertyChanged("day25");
			}
		}

		///
		/// day26
		///
		public int day26 {
			get { return _row.day26; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day26", value);
				this.OnPropertyChanged("day26");
			}
		}

		///
		/// day27
		///
		public int day27 {
			get { return _row.day27; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day27", value);
				this.OnPropertyChanged("day27");
			}
		}

		///
		/// day28
		///
		public int day28 {
			get { return _row.day28; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day28", value);
				this.OnPropertyChanged("day28");
			}
		}

		///
		/// day29
		///
		public int day29 {
			get { return _row.day29; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day29", value);
				this.OnPropertyChanged("day29");
			}
		}

		///
		/// day30
		///
		public int day30 {
			get { return _row.day30; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day30", value);
				this.OnPropertyChanged("day30");
			}
		}

		///
		/// day31
		///
		public int day31 {
			get { return _row.day31; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day31", value);
				this.OnPropertyChanged("day31");
			}
		}

		///
		/// day32
		///
		public int day32 {
			// Last of the day columns, handled exactly like day1.
			get { return _row.day32; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("day32", value);
				this.OnPropertyChanged("day32");
			}
		}

		///
		/// january
		///
		public int january {
			// The twelve month columns are separate ints like the day columns, read straight from
			// the row.
			get { return _row.january; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("january", value);
				this.OnPropertyChanged("january");
			}
		}

		///
		/// february
		///
		public int february {
			get { return _row.february; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("february", value);
				this.OnPropertyChanged("february");
			}
		}

		///
		/// march
		///
		public int march {
			get { return _row.march; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("march", value);
				this.OnPropertyChanged("march");
			}
		}

		///
		/// april
		///
		public int april {
			get { return _row.april; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("april", value);
				this.OnPropertyChanged("april");
			}
		}

		///
		/// may
		///
		public int may {
			get { return _row.may; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("may", value);
				this.OnPropertyChanged("may");
			}
		}

		///
		/// june
		///
		public int june {
			get { return _row.june; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("june", value);
				this.OnPropertyChanged("june");
			}
		}

		///
		/// july
		///
		public int july {
			get { return _row.july; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("july", value);
				this.OnPropertyChanged("july");
			}
		}

		///
		/// august
		///
		public int august {
			get { return _row.august; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("august", value);
				this.OnPropertyChanged("august");
			}
		}

		///
		/// september
		///
		public int september {
			get { return _row.september; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("september", value);
				this.OnPropertyChanged("september");
			}
		}

		///
		/// october
		///
		public int october {
			get { return _row.october; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("october", value);
				this.OnPropertyChanged("october");
			}
		}

		///
		/// november
		///
		public int november {
			get { return _row.november; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("november", value);
				this.OnPropertyChanged("november");
			}
		}

		///
		/// december
		///
		public int december {
			// Last month column, same read and write path as january.
			get { return _row.december; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("december", value);
				this.OnPropertyChanged("december");
			}
		}


				
		///
		///This is the constructor that is used internally for creating new SCHEDULER objects.  This is not supposed to be used by third party code.
		///
		internal SCHEDULER(ServerModel model, ModelMapper mapper): base(model, mapper) { 
			// setDefaultValues has an empty body, so a new scheduler starts with whatever the base
			// constructor leaves in the row, including zero-second run times if the row holds
			// zeros.
			this.setDefaultValues();
			// Called after defaults, as in the other constructor's pairing.
			this.bindEvents();
		}

		///
		///This is the constructor that is used internally for creating SCHEDULER objects when loading from the database.  This is not supposed to be used by third party code.
		///
		internal SCHEDULER(ServerModel model, ModelMapper mapper, GenDbSCHEDULER row): base(model, mapper, row) {	
			// Loaded schedulers skip setDefaultValues, so run times and counters read from the
			// database are kept as loaded.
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
		public static new Type RowType = typeof(GenDbSCHEDULER);
	}
}
