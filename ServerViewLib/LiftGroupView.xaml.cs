/*
 * User control for lift groups that creates a LiftGroupViewModel as its DataContext, feeds the
 * text of two search boxes into the assigned-lift and available-lift searches, and passes its
 * MainWindow on to the embedded reporting view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ServerViewModelLib;

namespace ServerViewLib
{
    public partial class LiftGroupView : UserControl, IDisposable
    {
        LiftGroupViewModel lgvm;

        private Window _window;
        public Window MainWindow
        {
            get
            {
                return _window;
            }
            set
            {
                _window = value;
                // The embedded reporting view gets the same window whenever it is set.
                vLiftGroupReporting.MainWindow = value;
            }
        }

        public LiftGroupView()
        {
            InitializeComponent();

            this.DataContext = lgvm = new LiftGroupViewModel();
        }

        private void tbLeft_TextChanged(object sender, TextChangedEventArgs e)
        {
            LiftGroupViewModel vm = (LiftGroupViewModel)this.DataContext;
            // Runs on every text change, so each keystroke searches again with the whole box text.
            vm.SearchAssignedLifts(((TextBox)sender).Text);
        }

        private void tbRight_TextChanged(object sender, TextChangedEventArgs e)
        {
            LiftGroupViewModel vm = (LiftGroupViewModel)this.DataContext;
            vm.SearchAvailableLifts(((TextBox)sender).Text);
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the group model and the embedded reporting view.
        /// </summary>
        public void Dispose()
        {
            if (lgvm != null)
                lgvm.Dispose();
            vLiftGroupReporting.Dispose();
        }

        #endregion
    }
}
