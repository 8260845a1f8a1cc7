/*
 * Formats a byte count for display, choosing the unit by how many characters the value's text has
 * rather than by its numeric size. Up to 3 characters gives bytes, 4–6 kB, 7–9 MB, 10–12 GB and
 * 13–15 TB, each divided by the matching power of 1024 and rounded to one decimal.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ServerViewLib
{
    public class FileSizeUpToTBConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var s = value.ToString();
            double d;

            if (Double.TryParse(s, out d))
            {
                // For example, 1500 has four characters, so 1500 / 1024 = 1.46 is rounded to 1.5
                // kB. Text that does not parse, or that has 16 or more characters, is returned
                // unchanged.
                if (s.Length < 4)
                {
                    s += " B";
                }
                else if (s.Length > 3 && s.Length < 7)
                {
                    d = Math.Round(d / 1024.0, 1);
                    s = d.ToString() + " kB";
                }
                else if (s.Length > 6 && s.Length < 10)
                {
                    d = Math.Round(d / (1024.0 * 1024.0), 1);
                    s = d.ToString() + " MB";
                }
                else if (s.Length > 9 && s.Length < 13)
                {
                    d = Math.Round(d / (1024.0 * 1024.0 * 1024.0), 1);
                    s = d.ToString() + " GB";
                }
                else if (s.Length > 12 && s.Length < 16)
                {
                    d = Math.Round(d / (1024.0 * 1024.0 * 1024.0 * 1024.0), 1);
                    s = d.ToString() + " TB";
                }
            }
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
