using System;
using System.Windows;
using System.Windows.Controls;

namespace AppLib.Connect
{
    /// <summary>
    /// The connect screen; the password goes to the view model through PasswordChanged, because a
    /// PasswordBox can't be bound.
    /// </summary>
    public partial class ConnectView : Page
    {
        public enum ViewType
        {
            TCP
        }

        public ConnectView()
        {
            InitializeComponent();
        }

        public event Action<string> PasswordChanged;
        public event Action<string> UsbPasswordChanged;

        public ViewType Type { get; set; }

        public void SetPassword(string password)
        {
            passwordBox.Password = password;
        }

        /// <summary>
        /// This program connects over TCP only: there is no USB password.
        /// </summary>
        public void SetUsbPassword(string password)
        {
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordChanged?.Invoke(passwordBox.Password);
        }
    }
}
