/*
 * Attached properties that make a PasswordBox's text bindable through a Password property. Attach
 * hooks PasswordChanged, so that typing in a focused box is copied into Password. Changes made to
 * Password from outside are written into the box. IsUpdating marks the copy made while typing, so
 * that value is not written back into the box. NavHelper hooks the page's NavigationService and,
 * after each navigation, restores the last remembered value into the box. All boxes share the
 * static remembered value and the single navigation box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace ServerViewLib
{
    public static class PasswordHelper
    {
        #region properties

        /// <summary>
        /// Last value of the bound property, whether set from outside or typed. One field serves
        /// every box, so with several boxes it holds whichever was set last.
        /// </summary>
        private static string _backUpPassword = null;
        /// <summary>
        /// The last box whose NavHelper found a NavigationService. It is the only box
        /// navSer_Navigated restores.
        /// </summary>
        private static PasswordBox _pwBox;


        /// <summary>
        /// Defaults to an empty string. Every change, from a binding or from typing, goes through
        /// OnPasswordPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
            new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        /// <summary>
        /// Must be true before typing is copied into Password.
        /// </summary>
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, Attach));


        public static void SetNavHelper(DependencyObject dp, bool value)
        {
            dp.SetValue(NavHelperProperty, value);
        }

        public static readonly DependencyProperty NavHelperProperty =
            DependencyProperty.RegisterAttached("NavHelper", typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, NavHelper));


        /// <summary>
        /// Private flag that is set only for the duration of the SetPassword call inside
        /// PasswordChanged.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordHelper));

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static bool GetNavHelper(DependencyObject dp)
        {
            return (bool)dp.GetValue(NavHelperProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // The handler is removed while Password is written, so that this write does not
            // re-enter PasswordChanged. It is added back at the end.
            passwordBox.PasswordChanged -= PasswordChanged;

            // Skipped when the change came from the box itself; only outside changes are pushed
            // into the box, and every change is remembered.
            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            _backUpPassword = (string)e.NewValue;
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            if (passwordBox == null)
                return;

            // Unhooking is keyed to the old value and hooking to the new one. Switching from true
            // to false therefore unhooks once, and repeating false does nothing.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        /// <summary>
        /// Hooks Navigated on the NavigationService found from the box. Set in markup, the box is
        /// not hosted yet, so the hook waits until it is loaded.
        /// </summary>
        private static void NavHelper(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

            var passwordBox = sender as PasswordBox;

            NavigationService nav = null;
            if (passwordBox == null) return;
            nav = NavigationService.GetNavigationService(passwordBox);
            if (nav == null)
            {
                // The handler removes itself, so each wait runs once. It then retries with the
                // same change arguments, and if there is still no NavigationService it waits for
                // the next Loaded.
                RoutedEventHandler loaded = null;
                loaded = (s, a) =>
                {
                    passwordBox.Loaded -= loaded;
                    NavHelper(passwordBox, e);
                };
                passwordBox.Loaded += loaded;
                return;
            }
            _pwBox = passwordBox;

            if ((bool)e.OldValue)
            {
                nav.Navigated -= navSer_Navigated;
            }

            if ((bool)e.NewValue)
            {
                nav.Navigated += navSer_Navigated;
            }
        }

        /// <summary>
        /// If the box no longer matches the remembered value, the value is written back with the
        /// handler removed, so the restore is not copied into Password again.
        /// </summary>
        private static void navSer_Navigated(object sender, NavigationEventArgs e)
        {
            if (_pwBox != null)
            {
                if (_pwBox.Password != _backUpPassword)
                {
                    _pwBox.PasswordChanged -= PasswordChanged;
                    _pwBox.Password = _backUpPassword;
                    _pwBox.PasswordChanged += PasswordChanged;
                }
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;
            // A focused box is being typed in, so its text is copied to Password, with IsUpdating
            // marking the copy.
            if (passwordBox.IsFocused)
            {
                SetIsUpdating(passwordBox, true);
                SetPassword(passwordBox, passwordBox.Password);
                SetIsUpdating(passwordBox, false);
            }
            else
            {
                // A change while the box is unfocused is undone. For example, if the remembered
                // value is "abc" and the box becomes "", it is set back to "abc".
                if (passwordBox.Password != _backUpPassword)
                {
                    passwordBox.PasswordChanged -= PasswordChanged;
                    passwordBox.Password = _backUpPassword;
                    passwordBox.PasswordChanged += PasswordChanged;
                }
            }
        }
        #endregion
    }
}
