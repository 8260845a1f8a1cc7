/*
 * Code-behind for the user detail form. The constructor creates the view model, sets it as data
 * context, calls SetUserWithoutRights and then listens for its property changes. Those changes
 * switch the SIP and RTP port areas between an automatic label and the port editor. The form also
 * moves the tab control off hidden tabs, shows a user's groups in an information dialog, and makes
 * password boxes select their text on the first click.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SharedStyles;
using serverModelLib.Model;
using ServerViewModelLib;
using System.Linq;
using AppLib.ModalDialogs;
using AppLib;
using Telerik.Windows.Controls;

namespace ServerViewLib
{
    public partial class UserDetailView : UserControl, IDisposable
    {
        public static readonly RoutedUICommand ShowGroups = new RoutedUICommand
            (
                "ShowGroups",
                "ShowGroups",
                typeof(UserDetailView)
            );

        private UserDetailViewModel udvm;

        public UserDetailView()
        {
            this.InitializeComponent();
            this.DataContext = udvm = new UserDetailViewModel();
            udvm.SetUserWithoutRights();
            udvm.PropertyChanged += udvm_PropertyChanged;
        }

        void udvm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "SipPort")
            {
                // A port of zero means automatic, so the label is shown and the port field
                // collapsed. Any other value shows the field instead.
                SetVisibility(udvm.User.SipPort != 0);
            }
            else if (e.PropertyName == "SipRtpPort")
            {
                SetRtpVisibility(udvm.User.SipRtpPort != 0);
            }
        }

        public void Dispose()
        {
            if (udvm != null) udvm.Dispose();
        }

        private void TabItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var ti = (TabItem2N)sender;
            // When the selected tab becomes hidden, selection moves to the first tab instead of
            // staying on a page the user can no longer see.
            if (e.NewValue != null && !((bool)e.NewValue))
            {
                if(ti.IsSelected)
                {
                    tabControl.SelectedIndex = 0;
                }
            }
        }

        private void ShowGroup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowGroup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var iw = new InformationWindow();
            // The command parameter must be a sequence of LIFT_GROUP. Their names are joined with
            // commas and shown in a modal window owned by the main window.
            iw.ShowDialog(Application.Current.MainWindow, SharedStrings.Resources.Groups, SharedStrings.Resources.Server_UserDetailView_ShowGroups,  string.Join(", ", ((IEnumerable<LIFT_GROUP>)e.Parameter).Select(x => x.name)));
        }

        private void PasswordBox2N_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as PasswordBox2N).SelectAll();
        }

        private void PasswordBox2N_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as PasswordBox2N;

            // The first click only focuses the box and is marked handled, so the mouse does not
            // place the caret and undo the select-all done in the GotFocus handler. Later clicks
            // behave normally.
            if (!tb.IsFocused)
            {
                tb.Focus();
                e.Handled = true;
            }
        }

        private void SetVisibility(bool vis)
        {
            if (vis)
            {
                SipAutomatic.Visibility = System.Windows.Visibility.Collapsed;
                SipPort.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                SipAutomatic.Visibility = System.Windows.Visibility.Visible;
                SipPort.Visibility = System.Windows.Visibility.Collapsed;
            }   
        }
        

        private void SetRtpVisibility(bool vis)
        {
            if (vis)
            {
                RtpAutomatic.Visibility = System.Windows.Visibility.Collapsed;
                RtpPort.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                RtpAutomatic.Visibility = System.Windows.Visibility.Visible;
                RtpPort.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
