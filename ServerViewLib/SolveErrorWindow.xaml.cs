using System.Windows;

namespace ServerViewLib
{
    /// <summary>
    /// Asks for the note that solves an error call; OK confirms it, Cancel drops it.
    /// </summary>
    public partial class SolveErrorWindow : Window
    {
        public SolveErrorWindow()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
