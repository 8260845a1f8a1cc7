using System.Windows;
using System.Windows.Controls;

namespace ControlPanel
{
    /// <summary>
    /// The menu of the logged user's pages, with their context actions, save, undo, pin and logout.
    /// </summary>
    public partial class MainMenuView : Page
    {
        public MainMenuView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The main window takes the shortcuts of the page shown.
        /// </summary>
        private void SubMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Application.Current.MainWindow is MainWindowView window)
                window.ContentContext = subMenu.SelectedItem;
        }
    }
}
