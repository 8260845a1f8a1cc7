using System.Windows.Controls;

namespace ServerViewLib.Configuration.Lifts
{
    /// <summary>
    /// Interaction logic for LiftsNoView.xaml
    /// </summary>
    public partial class LiftsNoView : Page
    {
        public LiftsNoView()
        {
            InitializeComponent();
        }
    }
}
