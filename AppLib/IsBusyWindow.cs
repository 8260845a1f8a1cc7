using System.Windows;
using System.Windows.Controls;
using Strings = SharedStrings.Resources;

namespace AppLib
{
    /// <summary>
    /// The busy overlay over the main window: shown while the program is busy or connecting, with
    /// a button that interrupts the connecting. It takes the focus only when the main window has it.
    /// </summary>
    public static class IsBusyWindow
    {
        private static Window _window;
        private static Button _interrupt;
        private static bool _isBusy;
        private static bool _isInterruptButtonVisible;

        public static LnMain LnMain { get; set; }
        public static bool IsActivated { get; set; }

        public static bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                Update();
            }
        }

        public static bool IsInterruptButtonVisible
        {
            get { return _isInterruptButtonVisible; }
            set
            {
                _isInterruptButtonVisible = value;
                Update();
            }
        }

        private static void Update()
        {
            if (!_isBusy && !_isInterruptButtonVisible)
            {
                _window?.Close();
                _window = null;
                return;
            }
            if (_window == null)
            {
                _interrupt = new Button { Content = Strings.Interrupt };
                _interrupt.Click += (sender, e) => LnMain.InterruptConnecting();
                _window = new Window
                {
                    Owner = Application.Current.MainWindow,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ShowActivated = IsActivated,
                    Content = new StackPanel { Margin = new Thickness(10), Children = { new ProgressBar { IsIndeterminate = true, Width = 200, Height = 10 }, _interrupt } }
                };
                _window.Show();
            }
            _interrupt.Visibility = _isInterruptButtonVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
