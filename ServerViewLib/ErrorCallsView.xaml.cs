/*
 * Code-behind for a page that lists error calls in a grid backed by an ErrorCallsViewModel, which
 * the page creates and also disposes. Its commands filter a column on a clicked cell's value,
 * clear the grid's filters, and export the rows the grid presents, but only for admins or users
 * with the ExportCalls right. It exposes Alt+R and Alt+E as the gestures for reset and export.
 */
using ServerViewLib.Utils;
using ServerViewModelLib;
using SharedStyles;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace ServerViewLib
{
    /// <summary>
    /// Lógica de interacción para ErrorCallsView.xaml
    /// </summary>
    public partial class ErrorCallsView : Page, System.IDisposable, IResetFilter, IExport
    {
        /// <summary>
        /// Kept next to DataContext so Dispose can reach the view model the constructor created.
        /// </summary>
        ErrorCallsViewModel ecvm;

        public ErrorCallsView()
        {
            InitializeComponent();
            DataContext = ecvm = new ErrorCallsViewModel();
        }

        private void ResetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ResetFilter();
        }

        private void SetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // CanExecute allows this only when the parameter is a cell whose column has a
            // filtering control.
            GridViewCell cell = e.Parameter as GridViewCell;

            // The filter is cleared before being set, so the column ends up filtered on this
            // cell's value alone.
            cell.Column.FilteringControl.Prepare(cell.Column);
            (cell.Column.FilteringControl as IFilterValue).ClearFilter();
            (cell.Column.FilteringControl as IFilterValue).SetFilter(cell.Value);
        }

        private void SetFilter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewCell cell = e.Parameter as GridViewCell;

            e.CanExecute = cell != null && cell.Column.FilteringControl != null;
        }

        private void CommandBinding_CanExecute_Export(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteExport();
        }

        private void CommandBinding_Executed_Export(object sender, ExecutedRoutedEventArgs e)
        {
            ExecuteExport();
        }

        #region IExport

        public bool CanExecuteExport()
        {
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportCalls;
        }

        /// <summary>
        /// The grid's Items are the rows it presents after filtering, cast to ErrorCall before
        /// export.
        /// </summary>
        public void ExecuteExport()
        {
            ((ErrorCallsViewModel)DataContext).Export(callGrid.Items.Cast<ErrorCall>());
        }

        #endregion

        #region IResetFilter

        public void ResetFilter()
        {
            callGrid.FilterDescriptors.Clear();
        }
        public void Dispose()
        {
            if (ecvm != null)
            {
                ecvm.Dispose();
            }
        }

        /// <summary>
        /// The text "ALT+R" must match the Key and ModifierKeys members below.
        /// </summary>
        public string ResetFilterDisplayString
        {
            get { return "ALT+R"; }
        }
        public Key ResetFilterKey
        {
            get { return Key.R; }
        }
        public ModifierKeys ResetFilterModifierKeys
        {
            get { return ModifierKeys.Alt; }
        }

        #endregion

        #region IExport
        /// <summary>
        /// The text "ALT+E" must match ExportKey and ExportModifierKeys.
        /// </summary>
        public string ExportDisplayString
        {
            get { return "ALT+E"; }
        }
        public Key ExportKey
        {
            get { return Key.E; }
        }
        public ModifierKeys ExportModifierKeys
        {
            get { return ModifierKeys.Alt; }
        }
        #endregion
    }
}
