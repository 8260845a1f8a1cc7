// Stand-in for Telerik UI for WPF: RadGridView over WPF's DataGrid, with its columns, cells and filters.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// WPF's DataGrid without the new-item row, so Items holds the shown data rows only. A row is shown when
    /// every predicate in FilterDescriptors accepts its item.
    /// </summary>
    public class RadGridView : DataGrid
    {
        public RadGridView()
        {
            CanUserAddRows = false;
            FilterDescriptors.CollectionChanged += (s, e) =>
                Items.Filter = FilterDescriptors.Count == 0 ? null : item => FilterDescriptors.All(filter => filter(item));
        }

        public ObservableCollection<Predicate<object>> FilterDescriptors { get; } = new ObservableCollection<Predicate<object>>();
    }

    /// <summary>A column whose cells are GridViewCells, with the control that filters it.</summary>
    public class GridViewColumn : DataGridTextColumn
    {
        public IFilteringControl FilteringControl { get; set; }

        /// <summary>The grid the column is in.</summary>
        public RadGridView DataControl
        {
            get { return DataGridOwner as RadGridView; }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var element = new GridViewCell { Column = this };
            if (Binding != null)
            {
                BindingOperations.SetBinding(element, ContentControl.ContentProperty, Binding);
            }
            return element;
        }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        /// <summary>The binding from a row's item to the cell's value.</summary>
        public BindingBase DataMemberBinding
        {
            get { return Binding; }
            set { Binding = value; }
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>What a grid cell shows: the column's binding applied to the row's item, as Value.</summary>
    public class GridViewCell : ContentControl
    {
        public GridViewCell()
        {
            Focusable = false;
        }

        public GridViewColumn Column { get; set; }

        public object Value
        {
            get { return Content; }
        }
    }

    public interface IFilteringControl
    {
        /// <summary>Ties the control to the column it filters.</summary>
        void Prepare(GridViewColumn column);
    }
}
