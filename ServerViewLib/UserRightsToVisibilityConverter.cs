/*
 * Maps a User and a parameter of "lifts" or "users" to Visible when the user is an admin or holds
 * the matching management right; otherwise the result is Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

using ServerViewModelLib;

namespace ServerViewLib
{
	public class UserRightsToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// These are hard casts, so a non-User value or a non-string parameter throws
			// InvalidCastException, and a null user returns null instead of a Visibility.
			User user = (User)value;
			string param = (string)parameter;
			Visibility visibility = Visibility.Collapsed;

			if (user == null)
			{
				return null;
			}

			if (user.IsAdmin)
			{
				visibility = Visibility.Visible;
			}
			else if (param == "lifts" && user.Rights.LiftManagement)
			{
				visibility = Visibility.Visible;
			}
			else if (param == "users" && user.Rights.UserManagement)
			{
				visibility = Visibility.Visible;
			}
			return visibility;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
