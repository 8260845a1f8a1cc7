/*
 * Modal filter dialog for checking calls. OK sets DialogResult to true and Cancel sets it to
 * false, and both close the window, so ShowDialog returns that value to the caller.
 */
namespace ServerViewLib
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for FilterCheckingCalls.xaml
    /// </summary>
    public partial class FilterCheckingCalls : Window
    {
        public FilterCheckingCalls()
        {
            this.InitializeComponent();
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
