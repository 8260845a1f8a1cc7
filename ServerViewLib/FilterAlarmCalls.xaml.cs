/*
 * Modal filter dialog for alarm calls. OK sets DialogResult to true and Cancel sets it to false
 * before closing, so the caller of ShowDialog can tell whether to apply the filter.
 */
namespace ServerViewLib
{
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for FilterAlarmCalls.xaml
    /// </summary>
    public partial class FilterAlarmCalls : Window
    {
        public FilterAlarmCalls()
        {
            this.InitializeComponent();
        }

        public FilterAlarmCalls(Boolean showUnknownCaller)
        {
            this.InitializeComponent();

            // The three unknown-caller controls are shown or hidden together; Hidden keeps their
            // layout space, so the dialog layout is the same either way.
            this.cbUnknown.Visibility = showUnknownCaller ? Visibility.Visible : Visibility.Hidden;
            this.ccUnknown.Visibility = showUnknownCaller ? Visibility.Visible : Visibility.Hidden;
            this.lbUnknown.Visibility = showUnknownCaller ? Visibility.Visible : Visibility.Hidden;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
