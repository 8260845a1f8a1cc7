using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using serverModelLib;

namespace ServerViewModelLib
{
    /// <summary>
    /// A row a view shows for one entity; it tells the view when the entity changes.
    /// </summary>
    public abstract class EntityRow : INotifyPropertyChanged
    {
        protected EntityRow(IEntityBase entity)
        {
            Entity = entity;
            entity.PropertyChanged += EntityChanged;
        }

        internal IEntityBase Entity { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        internal void Detach()
        {
            Entity.PropertyChanged -= EntityChanged;
        }

        private void EntityChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Writes the rows as CSV: a header of the row type's own properties, the grid's columns,
        /// then one line a row.
        /// </summary>
        public static void Write<T>(string fileName, IEnumerable<T> rows)
        {
            var columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            Csv.Write(fileName, new[] { columns.Select(c => (object)c.Name) }.Concat(rows.Select(r => columns.Select(c => c.GetValue(r)))));
        }
    }

    /// <summary>
    /// Rows made from the entities of one or more tables and kept in step with them; Filter picks
    /// the entities shown.
    /// </summary>
    public class RowCollection<TRow> : ObservableCollection<TRow>, IDisposable where TRow : EntityRow
    {
        private readonly Func<IEntityBase, TRow> _create;
        private readonly List<IList> _sources = new List<IList>();
        private Func<IEntityBase, bool> _filter = e => true;

        public RowCollection(Func<IEntityBase, TRow> create)
        {
            _create = create;
        }

        public Func<IEntityBase, bool> Filter
        {
            set { _filter = value; Refresh(); }
        }

        public void Follow<T>(ObservableCollection<T> source) where T : IEntityBase
        {
            _sources.Add(source);
            source.CollectionChanged += SourceChanged;
            AddRows(source);
        }

        /// <summary>
        /// Builds the rows again, as after a change of the filter.
        /// </summary>
        public void Refresh()
        {
            ClearRows();
            foreach (var source in _sources)
                AddRows(source);
        }

        public void Dispose()
        {
            foreach (INotifyCollectionChanged source in _sources)
                source.CollectionChanged -= SourceChanged;
            ClearRows();
        }

        private void SourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Refresh();
                return;
            }
            if (e.OldItems != null)
            {
                foreach (var row in this.Where(r => e.OldItems.Contains(r.Entity)).ToList())
                {
                    row.Detach();
                    Remove(row);
                }
            }
            if (e.NewItems != null)
                AddRows(e.NewItems);
        }

        private void AddRows(IEnumerable entities)
        {
            foreach (IEntityBase entity in entities)
            {
                if (_filter(entity))
                    Add(_create(entity));
            }
        }

        private void ClearRows()
        {
            foreach (var row in this)
                row.Detach();
            Clear();
        }
    }
}
