// Stand-in for Telerik UI for WPF: the xaml namespace, the plain controls, themes, localization and routed events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Map")]

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Controls
{
    public class RadListBox : ListBox { }

    public class RadComboBox : ComboBox { }

    public class RadRadioButton : RadioButton { }

    public class RadColorPicker : ComboBox { }

    public class RadSlider : Slider { }

    public class RadProgressBar : ProgressBar { }

    /// <summary>
    /// Shows its content; the program shows its busy state in AppLib's IsBusyWindow.
    /// </summary>
    public class RadBusyIndicator : ContentControl { }

    /// <summary>
    /// A text box for a number. It shows Value with NumberFormatInfo ("N0" if IsInteger, else "N") and reads
    /// the text back on Enter or when focus leaves, clamped to Minimum..Maximum (empty text is null). The Up and
    /// Down keys step by one.
    /// </summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((RadNumericUpDown)d).ShowValue()));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; } = double.MinValue;

        public double Maximum { get; set; } = double.MaxValue;

        public bool IsInteger { get; set; }

        public NumberFormatInfo NumberFormatInfo { get; set; } = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Up || e.Key == Key.Down)
            {
                Commit();
                if (e.Key != Key.Enter)
                {
                    Value = Math.Clamp((Value ?? 0) + (e.Key == Key.Up ? 1 : -1), Minimum, Maximum);
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            Commit();
            base.OnLostKeyboardFocus(e);
        }

        private void Commit()
        {
            if (double.TryParse(Text, NumberStyles.Number, NumberFormatInfo, out double value))
            {
                Value = Math.Clamp(IsInteger ? Math.Round(value) : value, Minimum, Maximum);
            }
            else if (Text.Length == 0)
            {
                Value = null;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            Text = Value?.ToString(IsInteger ? "N0" : "N", NumberFormatInfo) ?? "";
        }
    }

    /// <summary>
    /// WPF's DatePicker with the value as SelectedValue: the picker chooses the day, and the time of day of
    /// SelectedValue is kept. Culture sets the language the date is shown in.
    /// </summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadDateTimePicker)d).SelectedDate = ((DateTime?)e.NewValue)?.Date));

        private CultureInfo _culture;

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public CultureInfo Culture
        {
            get { return _culture; }
            set
            {
                _culture = value;
                Language = XmlLanguage.GetLanguage(value.IetfLanguageTag);
            }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (SelectedDate?.Date != SelectedValue?.Date)
            {
                SelectedValue = SelectedDate?.Date + (SelectedValue?.TimeOfDay ?? TimeSpan.Zero);
            }
        }
    }

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>All visual descendants of the element that are a T, depth first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }
                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }

    /// <summary>Holds the application theme; the stand-in controls have no themes to apply.</summary>
    public static class StyleManager
    {
        public static Windows8Theme ApplicationTheme { get; set; }
    }

    public class Windows8Theme { }

    /// <summary>Holds the resources for the controls' own texts; the stand-in controls show none.</summary>
    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; }

        public ResourceManager ResourceManager { get; set; }
    }
}

namespace Telerik.Windows.Controls.Input
{
    /// <summary>Gives the imported namespace a type; it holds nothing.</summary>
    public static class NamespaceDoc { }
}
