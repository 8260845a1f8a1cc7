using System.Windows;

namespace ServerViewLib.Configuration.Lifts
{
    /// <summary>
    /// Interaction logic for LiftsPinView.xaml
    /// </summary>
    public partial class LiftsPinView : Window
    {
        public LiftsPinView()
        {
            InitializeComponent();
        }
    }
}
