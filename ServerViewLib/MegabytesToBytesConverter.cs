/*
 * Binding converter that shows a byte count as megabytes by dividing by 1,000,000 (decimal, not
 * 1,048,576) and writes edits back as whole bytes.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace ServerViewLib
{
	/// <summary>
	/// Converts value from bytes to megabytes and vice versa
	/// </summary>
	public class MegabytesToBytesConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value != null ? (double?)System.Convert.ToDouble(value) / 1000000 : null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The incoming value must be a boxed double; for example, 2.5 becomes 2500000 bytes.
			return value != null ? (long?)System.Convert.ToInt64((double)value * 1000000) : null;
		}
	}
}
