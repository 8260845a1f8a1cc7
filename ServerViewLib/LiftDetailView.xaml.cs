/*
 * Code-behind for a lift detail control that creates its own LiftDetailViewModel as DataContext
 * and disposes it in Dispose. Clicks on the local plan image move the lift's plan position. Filter
 * commands clear or set filters on the call, alarm or error grid, picked by tab index. Export
 * hands the rows of whichever call list the view model flags as selected to the matching export
 * method, and the other handlers tune password box focus and record the scheme viewer's size.
 */
using AppLib;
using ServerViewLib.Utils;
using ServerViewModelLib;
using SharedStyles;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using SharedStyles.Helpers;
using Telerik.Windows.Controls.GridView;
using SharedStrings;


namespace ServerViewLib
{
    public partial class LiftDetailView : UserControl, IDisposable
    {
        public static readonly RoutedUICommand Export = new RoutedUICommand("Export", "Export", typeof(LiftDetailView));
        LiftDetailViewModel ldvm;

        public LiftDetailView()
        {
            InitializeComponent();

            // The field keeps this instance for Dispose; LiftsView reads the same instance back
            // through this control's DataContext.
            DataContext = ldvm = new LiftDetailViewModel();
        }

        private void imgLocalPlan_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LiftDetailViewModel ldvm = (LiftDetailViewModel)((FrameworkElement)sender).DataContext;

            Point p = e.GetPosition(e.Device.Target);
            // Offsets the click by 25 pixels on each axis, so a click at (100, 80) stores PlanPosX
            // 75 and PlanPosY 55.
            ldvm.Lift.PlanPosX = ((int)p.X) - 25;
            ldvm.Lift.PlanPosY = ((int)p.Y) - 25;           
        }

        #region Filter
        void ResetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ResetFilter();
        }

        public void ResetFilter()
        {
            // Only tab indexes 2, 3 and 4 have a grid to clear; on any other tab nothing happens.
            if (this.tabControlMain.SelectedIndex == 2)
                callGrid.FilterDescriptors.Clear(); 
            if (this.tabControlMain.SelectedIndex == 3)
                alarmGrid.FilterDescriptors.Clear();
            if (this.tabControlMain.SelectedIndex == 4)
                errorGrid.FilterDescriptors.Clear();
        }

        void SetFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewCell dataCell = e.Parameter as GridViewCell;
            // Replaces any existing filter on the clicked cell's column with one on that cell's
            // value; SetFilter_CanExecute requires the cell and its filtering control to be
            // non-null.
            dataCell.Column.FilteringControl.Prepare(dataCell.Column);
            (dataCell.Column.FilteringControl as IFilterValue).ClearFilter();
            (dataCell.Column.FilteringControl as IFilterValue).SetFilter(dataCell.Value);
        }

        void SetFilter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewCell dataCell = e.Parameter as GridViewCell;
            e.CanExecute = dataCell != null && dataCell.Column.FilteringControl != null;
        }

        #endregion

        #region Export

        void CommandBinding_CanExecute_Export(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (LoggedUser.User.IsAdmin || LoggedUser.User.Rights.ExportCalls);
        }

        void CommandBinding_Executed_Export(object sender, ExecutedRoutedEventArgs e)
        {
            ExportCalls();
        }

        public void ExportCalls()
        {
            LiftDetailViewModel ldvm = (LiftDetailViewModel)this.DataContext;
            // The flags are checked in this order and at most one export runs; each grid's Items
            // are cast to its row type, so the grid must hold only that type.
            if (ldvm.IsAlarmCallsSelected)
            {
                ldvm.ExportAlarmCalls(alarmGrid.Items.Cast<AlarmCall>());
            }
            else if (ldvm.IsCheckingCallsSelected)
            {
                ldvm.ExportCheckingCalls(callGrid.Items.Cast<CheckingCall>());
            }
            else if (ldvm.IsErrorCallsSelected)
            {
                LiftDetailViewModel.ExportErrorCalls(errorGrid.Items.Cast<ErrorCall>(), ldvm.Lift.Name);
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (ldvm != null)
                ldvm.Dispose();
        }

        #endregion

        private void PasswordBox2N_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as PasswordBox2N).SelectAll();
        }

        private void PasswordBox2N_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PasswordBox2N pb = sender as PasswordBox2N;
            // The first click only focuses the box and is marked handled so it does not move the
            // caret, leaving GotFocus's select-all in place; later clicks behave normally.
            if (!pb.IsFocused)
            {
                pb.Focus();
                e.Handled = true;
            }
        }

        private void Scheme_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext != null)
                (DataContext as LiftDetailViewModel).Lift.HwSetupData.SizeVisual = (sender as CentralViewLib.DeviceInfo.DevInfoSchemeViewer).RenderSize;
        }
    }
}
