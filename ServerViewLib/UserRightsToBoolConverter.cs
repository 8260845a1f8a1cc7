/*
 * Converter that reports whether a User may use the feature named by the converter parameter.
 * Admins always get true. Other users get the matching Rights flag for "liftManagement",
 * "userManagement" or "license", and any other parameter gives false.
 */
using System;
using System.Windows;
using System.Windows.Data;

using ServerViewModelLib;

namespace ServerViewLib
{
	public class UserRightsToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var user = value as User;
			var param = parameter as string;
			bool retValue = false;

			// Non-User values, null included, return false before Rights is read.
			if (user == null)
			{
				return false;
			}

			if (user.IsAdmin)
			{
				retValue = true;
			}
			else
			{
				switch (param)
				{
					case "liftManagement":
						if (user.Rights.LiftManagement)
						{
							retValue = true;
						}
						break;

					case "userManagement":
						if (user.Rights.UserManagement)
						{
							retValue = true;
						}
						break;
					case "license":
						if (user.Rights.License)
						{
							retValue = true;
						}
						break;

					default:
						retValue = false;
						break;
				}
			}

			return retValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only.
			throw new NotSupportedException();
		}
	}
}
