/*
 * Code-behind for a page that shows alarm calls in a grid and routes its commands to an
 * AlarmCallViewModel that the page creates and uses as its data context. The command handlers
 * filter a column on the value of a clicked cell, clear all filters, export the rows the grid
 * presents, and open the lift or user of a call. Export is allowed for admins and for users with
 * the ExportCalls right. The page advertises Alt+R and Alt+E as the gestures for reset and export.
 * Disposing the page disposes its view model.
 */
using ServerViewLib.Utils;
using ServerViewModelLib;
using SharedStyles;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace ServerViewLib
{
    /// <summary>
    /// Lógica de interacción para AlarmCallView.xaml
    /// </summary>
    public partial class AlarmCallView : Page, IDisposable, IResetFilter, IExport
    {
        /// <summary>
        /// Holds the same instance assigned to DataContext, so Dispose and the lift and user
        /// commands reach the view model the constructor created.
        /// </summary>
        AlarmCallViewModel acvm;

        public AlarmCallView()
        {
            InitializeComponent();
            DataContext = acvm = new AlarmCallViewModel();
        }

        private void ResetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ResetFilter();
        }

        private void SetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is expected to be the grid cell that raised the command;
            // SetFilter_CanExecute enables the command only for a cell whose column has a
            // filtering control.
            GridViewCell cell = e.Parameter as GridViewCell;

            // Prepare ties the filtering control to the column, then ClearFilter runs before
            // SetFilter so the column's previous filter value is replaced by this cell's value.
            cell.Column.FilteringControl.Prepare(cell.Column);
            (cell.Column.FilteringControl as IFilterValue).ClearFilter();
            (cell.Column.FilteringControl as IFilterValue).SetFilter(cell.Value);
        }

        private void SetFilter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewCell cell = e.Parameter as GridViewCell;

            // The null test comes first, so a parameter that is not a cell disables the command
            // before its column is read.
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

        private void ShowLift_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is cast directly, so the command must be raised with an AlarmCall.
            acvm.ShowLift((AlarmCall)e.Parameter);
        }

        private void ShowUser_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            acvm.ShowUser((AlarmCall)e.Parameter);
        }

        #region IExport

        public bool CanExecuteExport()
        {
            // Admins may export regardless of rights; other users need the ExportCalls right.
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportCalls;
        }

        /// <summary>
        /// Exports the grid's Items, which are the rows as the grid presents them after its
        /// filters, cast to AlarmCall.
        /// </summary>
        public void ExecuteExport()
        {
            ((AlarmCallViewModel)DataContext).Export(callGrid.Items.Cast<AlarmCall>());
        }

        #endregion

        #region IResetFilter

        public void ResetFilter()
        {
            // Removing every filter descriptor returns the grid to showing all of its rows.
            callGrid.FilterDescriptors.Clear();
        }

        #endregion

        public void Dispose()
        {
            if (acvm != null)
            {
                acvm.Dispose();
            }
        }
        /// <summary>
        /// Alt+R is described twice, once as display text and once as key plus modifier, so both
        /// must be changed together.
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

        #region IExport
        /// <summary>
        /// Alt+E is likewise described both as text and as key plus modifier.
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
