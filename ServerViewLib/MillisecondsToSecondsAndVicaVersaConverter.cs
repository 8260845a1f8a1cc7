/*
 * Binding converter between a millisecond count stored as int and whole seconds shown in the view.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace ServerViewLib
{
	/// <summary>
	/// Converts value from milliseconds to seconds and vice versa
	/// </summary>
	public class MillisecondsToSecondsAndVicaVersaConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Integer division truncates, so 2500 ms shows as 2 s; the value must be a boxed int.
			return value != null ? (int?)System.Convert.ToInt32((int)value / 1000) : (int?)null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value != null ? (int?)System.Convert.ToInt32((double)value * 1000) : (int?)null;
		}
	}
}
