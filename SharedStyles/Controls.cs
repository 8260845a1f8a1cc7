using System.Windows;
using System.Windows.Controls;

namespace SharedStyles
{
    /// <summary>
    /// A PasswordBox (sealed in WPF) in a control that can be styled and bound: Password follows
    /// the box both ways, and focusing the control focuses the box.
    /// </summary>
    public class PasswordBox2N : ContentControl
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(PasswordBox2N),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        private readonly PasswordBox _box = new PasswordBox();

        public PasswordBox2N()
        {
            Content = _box;
            IsTabStop = false;
            _box.PasswordChanged += (sender, e) => Password = _box.Password;
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public new bool IsFocused
        {
            get { return _box.IsFocused; }
        }

        public void SelectAll()
        {
            _box.SelectAll();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (e.OriginalSource == this)
                _box.Focus();
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = ((PasswordBox2N)d)._box;
            if (box.Password != (string)e.NewValue)
                box.Password = (string)e.NewValue;
        }
    }

    public class ResetTextBox2N : TextBox
    {
    }

    public class TabControl2N : TabControl
    {
    }

    public class TabItem2N : TabItem
    {
    }

    /// <summary>
    /// A grid column's filter that can be set to one value and cleared.
    /// </summary>
    public interface IFilterValue
    {
        void ClearFilter();
        void SetFilter(object value);
    }
}
