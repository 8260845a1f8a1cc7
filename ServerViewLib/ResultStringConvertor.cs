/*
 * Turns a bound value into localized text for display, using the value's ToString() as a resource
 * key. If no resource text is found, the original value is returned. Null and
 * DependencyProperty.UnsetValue become an empty string. Only one-way binding is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SharedStrings;

namespace ServerViewLib
{
    public class ResultStringConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && DependencyProperty.UnsetValue != value)
            {
                // For example, a value whose text matches a key in Resources shows that key's
                // localized string.
                string text = Resources.ResourceManager.GetString(value.ToString());

                if (string.IsNullOrEmpty(text))
                {
                    return value;
                }
                return text;
            }
            // Null or unset values show as empty text rather than as the word null.
            return "";
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so the converter works only in one-way binding.
            throw new NotSupportedException();
        }
    }
}
