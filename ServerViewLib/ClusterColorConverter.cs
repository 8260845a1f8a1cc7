/*
 * Picks a background brush for a cluster of lift map items from the worst checking-call result
 * among them. Any aborted lift gives red, otherwise any unchecked lift gives yellow, otherwise
 * green, which includes an empty list. The brushes come from the application's first merged
 * resource dictionary, and converting back is not supported.
 */
using ServerViewModelLib;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ServerViewLib
{
    public class ClusterColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = (value as IEnumerable).Cast<LiftMapItem>();
            if (list.Any(x => x.Lift.IsCheckingCallOk == CheckingCallResult.aborted))
            {
                return Application.Current.Resources.MergedDictionaries[0]["MetroRed06"];
            }
            if (list.Any(x => x.Lift.IsCheckingCallOk == CheckingCallResult.notChecked))
            {
                return Application.Current.Resources.MergedDictionaries[0]["MetroYellow06"];
            }
            return Application.Current.Resources.MergedDictionaries[0]["MetroGreen01"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
