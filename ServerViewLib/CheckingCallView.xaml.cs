/*
 * Code-behind for a page that lists checking calls in a grid. The constructor creates the view
 * model and keeps it both as DataContext and in a field, so Dispose can release it. Routed command
 * handlers let the user clear every grid filter, filter a column to the value of a chosen cell,
 * and export the calls in the grid. Export is allowed only for admins or users with the
 * export-calls right. The shortcut properties report fixed Alt+R and Alt+E gestures through the
 * reset-filter and export interfaces.
 */
using serverModelLib.Model;
using ServerViewModelLib;
using ServerViewLib.Utils;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using SharedStyles;
using System;
using System.Windows;
using System.Windows.Input;
using AppLib;
using System.Linq;

namespace ServerViewLib
{
    public partial class CheckingCallView : Page, IDisposable, IResetFilter, IExport
    {
        private CheckingCallViewModel chcvm;

        public CheckingCallView()
        {
            this.InitializeComponent();
            this.DataContext = chcvm = new CheckingCallViewModel();
        }

        private void ResetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ResetFilter();
        }

        private void SetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is the grid cell the command was invoked on, and SetFilter_CanExecute
            // enables the command only when it is a cell whose column has a filtering control. The
            // control is prepared for that column, its current filter is cleared, and then it is
            // set to the cell's value. The column therefore ends up filtered to that one value
            // instead of adding to an earlier filter.
            var cell = e.Parameter as GridViewCell;
            cell.Column.FilteringControl.Prepare(cell.Column);
            (cell.Column.FilteringControl as IFilterValue).ClearFilter();
            (cell.Column.FilteringControl as IFilterValue).SetFilter(cell.Value);
        }

        private void SetFilter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var cell = e.Parameter as GridViewCell;
            e.CanExecute = (cell != null) && (cell.Column.FilteringControl != null);
        }

        private void CommandBinding_CanExecute_Export(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteExport();
        }

        private void CommandBinding_Executed_Export(object sender, ExecutedRoutedEventArgs e)
        {
            ExecuteExport();
        }

        public bool CanExecuteExport()
        {
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportCalls;
        }

        public void ExecuteExport()
        {
            ((CheckingCallViewModel)this.DataContext).Export(callGrid.Items.Cast<CheckingCall>());
        }

        public void ResetFilter()
        {
            callGrid.FilterDescriptors.Clear();
        }

        public void Dispose()
        {
            if (chcvm != null) chcvm.Dispose();
        }

        public string ResetFilterDisplayString
        {
            get
            {
                return "ALT+R";
            }
        }

        public Key ResetFilterKey
        {
            get
            {
                return Key.R;
            }
        }

        public ModifierKeys ResetFilterModifierKeys
        {
            get
            {
                return ModifierKeys.Alt;
            }
        }

        public string ExportDisplayString
        {
            get
            {
                return "ALT+E";
            }
        }

        public Key ExportKey
        {
            get
            {
                return Key.E;
            }
        }
        
        public ModifierKeys ExportModifierKeys
        {
            get
            {
                return ModifierKeys.Alt;
            }
        }
    }
}
