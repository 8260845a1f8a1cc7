/*
 * Shows outgoing calls in a grid page whose DataContext is a new OutgoingCallViewModel. It routes
 * the reset-filter, set-filter and export commands to the grid's filter descriptors and to the
 * view model. Through IResetFilter and IExport it also reports the Alt+R and Alt+E shortcuts.
 * Export sends the rows held in the grid's Items to the view model, and only admins or users with
 * the ExportCalls right may use it.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using AppLib;
using ServerViewLib.Utils;
using ServerViewModelLib;
using SharedStyles;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ServerViewLib
{
    public partial class OutgoingCallView : Page, IDisposable, IResetFilter, IExport
    {
        /// <summary>
        /// The view model is kept in this field as well as in DataContext so that Dispose can
        /// release it.
        /// </summary>
        OutgoingCallViewModel ocvm;
        
        public OutgoingCallView()
        {
            InitializeComponent();
            DataContext = ocvm = new OutgoingCallViewModel();
        }

        private void ResetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ResetFilter();
        }

        private void SetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewCell cell = e.Parameter as GridViewCell;

            // The filtering control is prepared for its column before it is used, and any earlier
            // filter is cleared before the cell's value is applied. The code requires each
            // column's filtering control to implement IFilterValue, because CanExecute checks only
            // that the control is not null.
            cell.Column.FilteringControl.Prepare(cell.Column);
            (cell.Column.FilteringControl as IFilterValue).ClearFilter();
            (cell.Column.FilteringControl as IFilterValue).SetFilter(cell.Value);
        }

        private void SetFilter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewCell cell = e.Parameter as GridViewCell;

            // The command is disabled when the parameter is not a GridViewCell or when the cell's
            // column has no filtering control.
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

        public bool CanExecuteExport()
        {
            // Admins can always export. Other users need the ExportCalls right.
            return LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportCalls;
        }

        public void ExecuteExport()
        {
            // The export uses the grid's Items rather than a list held by the view model. Cast
            // throws during enumeration if any item is not an OutgoingCall.
            ocvm.Export(callGrid.Items.Cast<OutgoingCall>());
        }

        public void ResetFilter()
        {
            // Removes every column filter at once, which puts all rows back in the grid.
            callGrid.FilterDescriptors.Clear();
        }
        
        public void Dispose()
        {
            if(ocvm != null)
            {
                ocvm.Dispose();
            }            
        }

        /// <summary>
        /// This text must match ResetFilterKey and ResetFilterModifierKeys below. The same holds
        /// for the export trio.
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
    }
}
