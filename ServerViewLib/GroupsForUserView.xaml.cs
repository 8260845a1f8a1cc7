/*
 * Dialog for choosing a user's lift groups. On load, groups already in the assigned User's
 * LiftGroups are checked. On confirm, at least one group must be checked: if one is, the view
 * model updates the User when one is set and the dialog returns true; if none is, an error window
 * explains this and the dialog stays open.
 */
using AppLib.ModalDialogs;
using ServerViewLib.Utils;
using ServerViewModelLib;
using SharedStyles;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ServerViewLib
{
    /// <summary>
    /// Lógica de interacción para GroupsForUserView.xaml
    /// </summary>
    public partial class GroupsForUserView : Window
    {
        GroupsForUserViewModel vm;


        public GroupsForUserView()
        {
            InitializeComponent();
            DataContext = vm = new GroupsForUserViewModel();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Requires a checked group; with none checked, the error window is shown and the
            // dialog stays open.
            if (vm.Groups.Any(x => x.IsChecked))
            {                
                // Without a User, nothing is applied here, but the dialog still closes with true.
                if (User != null)
                    vm.UpdateUser(User);

                DialogResult = true;
                Close();
            }
            else
            {
                new ErrorWindow().ShowDialog(Application.Current.MainWindow, SharedStrings.Resources.Server_GroupsForUserView_ConfirmTitle,
                    SharedStrings.Resources.Server_GroupsForUserView_ConfirmMessage,
                    SharedStrings.Resources.Server_GroupsForUserView_ConfirmSolution);
            }
        }

        public User User { get; set; }

        /// <summary>
        /// User must be assigned before the window loads for its current groups to be pre-checked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (User != null)
            {
                foreach (var group in vm.Groups)
                {
                    // Groups are matched by Equals against each item's Group.
                    if (User.LiftGroups.Any(x=>x.Equals(group.Group)))
                    {
                        group.IsChecked = true;
                        // The enabled state is refreshed after IsChecked is set, so it reflects
                        // the new check.
                        group.UpdateIsEnabled();
                    }
                }
            }
        }
    }
}
