/*
 * Maps a ROLE to the icon style for its role name, looked up in the fifth merged dictionary of the
 * application resources. The four database role names listed each have their own style, and any
 * other name falls back to the user style. A null value yields null.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Data;

namespace ServerViewLib
{
    public class UserTypeToStyleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            var val = value as serverModelLib.Model.ROLE;
            switch (val.name)
            {
                case "DB_ADMIN": return Application.Current.Resources.MergedDictionaries[4]["adminPath"] as Style;

                case "DB_TECHNICIAN": return Application.Current.Resources.MergedDictionaries[4]["technikPath"] as Style;

                case "DB_DISPATCHER": return Application.Current.Resources.MergedDictionaries[4]["dispecerPath"] as Style;

                case "DB_SUPERUSER": return Application.Current.Resources.MergedDictionaries[4]["superUserPath"] as Style;

                default: return Application.Current.Resources.MergedDictionaries[4]["userPath"] as Style;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IValueConverter Members
    }
}
