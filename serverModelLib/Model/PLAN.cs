/*
 * Model entity over one GenDbPLAN row with two string columns and a many-to-many collection of
 * LIFT_GROUP linked through LIFT_GROUP_PLAN. String getters go through GetStringColumnValue;
 * setters are skipped while IsReadOnly is true and otherwise call UpdateColumn and then
 * OnPropertyChanged. The collection has no setter; callers change membership through the returned
 * collection, unless the entity is read-only, in which case they get a read-only wrapper.
 */
using NLog;
using pclibCS;
using pclibCS.Database.Model;
using pclibCS.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace serverModelLib.Model
{
    public class PLAN : EntityBase<GenDbPLAN, PLAN>
    {
        #region Declarations

        /// <summary>
        /// Cached read-only wrapper, created on first read-only access and reused after that.
        /// </summary>
        ReadOnlyObservableCollection<LIFT_GROUP> _lift_groups_ro;

        #endregion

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

        public String file_name
        {
            get { return GetStringColumnValue(_row.file_name); }
            set {
                if(IsReadOnly) return;
                UpdateColumn("file_name", value);
                OnPropertyChanged("file_name");
            }
        }

        public ICollection<LIFT_GROUP> lift_groups
        {
            get {
                // CheckLazy runs before either branch, so read-only and writable callers see the
                // same loaded contents.
                CheckLazy("_lift_groups");
                if(IsReadOnly)
                {
                    // ReadOnlyObservableCollection wraps rather than copies, so later changes to
                    // _lift_groups show through; Add or Remove on the returned ICollection throws
                    // NotSupportedException.
                    if(_lift_groups_ro == null) _lift_groups_ro = new ReadOnlyObservableCollection<LIFT_GROUP>(_lift_groups);
                    return _lift_groups_ro;
                }
                // Writable entities get the live ObservableCollection itself, so caller edits
                // change the entity's own membership.
                return _lift_groups;
            }
        }

        /// <summary>
        /// Join through LIFT_GROUP_PLAN on "plan_id" and "lift_group_id", paired with "_plans" on
        /// the other side; the field starts as an empty collection, so it is never null before
        /// loading.
        /// </summary>
        [ManyToMany(typeof(LIFT_GROUP_PLAN), "plan_id", "lift_group_id", "_plans", FetchType = FetchType.EAGER)]
        ObservableCollection<LIFT_GROUP> _lift_groups = new ObservableCollection<LIFT_GROUP>();

        #endregion

        #region Constructors

        /// <summary>
        /// New entity: setDefaultValues, then bindEvents.
        /// </summary>
        internal PLAN(ServerModel model, ModelMapper mapper)
            : base(model, mapper)
        {
            setDefaultValues();
            bindEvents();
        }

        /// <summary>
        /// Existing row: defaults are skipped.
        /// </summary>
        internal PLAN(ServerModel model, ModelMapper mapper, GenDbPLAN row)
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
        /// Static handle on the row type given to the base class.
        /// </summary>
        public static Type RowType = typeof(GenDbPLAN);
    }

}
