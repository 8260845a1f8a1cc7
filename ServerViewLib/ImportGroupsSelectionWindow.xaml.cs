/*
 * Dialog for choosing the groups an import should go to. The view model is built from the imported
 * type and the line count. Confirming with at least one checked group returns true and exposes the
 * checked items as SelectedGroups; with none checked, the user-group dialog's error window is
 * shown and the window stays open.
 */
using AppLib.ModalDialogs;
using ServerViewModelLib;
using SharedStyles;
using serverModelLib.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ServerViewLib
{
    /// <summary>
    /// Interaction logic for ImportGroupsSelectionWindow.xaml
    /// </summary>
    public partial class ImportGroupsSelectionWindow : Window
    {
        ImportGroupsSelectionViewModel vm = null;

        public ImportGroupsSelectionWindow(ServerViewModelLib.ImportedType type, int numberOfLines)
        {
            InitializeComponent();
            DataContext = vm = new ServerViewModelLib.ImportGroupsSelectionViewModel(type, numberOfLines);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (vm.Groups.Any(x => x.IsChecked))
            {
                DialogResult = true;
                // Where is evaluated lazily, so SelectedGroups reflects each item's IsChecked when
                // the caller enumerates it, not at the moment of confirming.
                SelectedGroups = vm.Groups.Where(x => x.IsChecked);
                Close();
            }
            else
            {
                new ErrorWindow().ShowDialog(Application.Current.MainWindow, SharedStrings.Resources.Server_GroupsForUserView_ConfirmTitle,
                    SharedStrings.Resources.Server_GroupsForUserView_ConfirmMessage,
                    SharedStrings.Resources.Server_GroupsForUserView_ConfirmSolution);
            }
        }

        /// <summary>
        /// Stays null unless the dialog was confirmed with a selection.
        /// </summary>
        public IEnumerable<ServerViewModelLib.ImportGroupItem> SelectedGroups { get; set; }

    }
}
