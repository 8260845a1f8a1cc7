using System;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace SharedStyles.Helpers
{
    /// <summary>
    /// The filtering control of a grid column: SetFilter shows only the rows whose value in the
    /// column equals the value given, ClearFilter shows them all again.
    /// </summary>
    public class ColumnFilteringControl : IFilteringControl, IFilterValue
    {
        private readonly FrameworkElement _probe = new FrameworkElement();
        private GridViewColumn _column;
        private Predicate<object> _filter;

        public void Prepare(GridViewColumn column)
        {
            _column = column;
            BindingOperations.SetBinding(_probe, FrameworkElement.TagProperty, column.Binding);
        }

        public void ClearFilter()
        {
            if (_filter != null)
                _column.DataControl.FilterDescriptors.Remove(_filter);
            _filter = null;
        }

        /// <summary>
        /// The column's own binding gives each row's value, as it gives the value of its cells.
        /// </summary>
        public void SetFilter(object value)
        {
            _filter = item =>
            {
                _probe.DataContext = item;
                return Equals(_probe.Tag, value);
            };
            _column.DataControl.FilterDescriptors.Add(_filter);
        }
    }
}
