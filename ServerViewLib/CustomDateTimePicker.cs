/*
 * Date-time picker that uses the current UI culture, with its long and short time patterns
 * replaced by the shared resource formats.
 */
namespace ServerViewLib
{
    using System.Threading;
    using Telerik.Windows.Controls;

    using SharedStrings;

    class CustomDateTimePicker : RadDateTimePicker
    {
        public CustomDateTimePicker()
        {
            Culture = Thread.CurrentThread.CurrentUICulture;
            Culture.DateTimeFormat.LongTimePattern = SharedStrings.Resources.LongTimeFormat;
            Culture.DateTimeFormat.ShortTimePattern = SharedStrings.Resources.ReportingTimeFormat;
        }
    }
}
