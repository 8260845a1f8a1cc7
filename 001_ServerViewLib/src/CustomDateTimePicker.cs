namespace ServerViewLib
{
    using System.Globalization;
    using System.Threading;
    using Telerik.Windows.Controls;

    using SharedStrings;

    /// <summary>
    /// A date-time picker that uses the UI culture with time formats taken from the shared
    /// resources.
    /// </summary>
    class CustomDateTimePicker : RadDateTimePicker
    {
        public CustomDateTimePicker()
        {
            // A copy of the UI culture, which is read-only, so the patterns change only here.
            Culture = (CultureInfo)Thread.CurrentThread.CurrentUICulture.Clone();
            Culture.DateTimeFormat.LongTimePattern = SharedStrings.Resources.LongTimeFormat;
            Culture.DateTimeFormat.ShortTimePattern = SharedStrings.Resources.ReportingTimeFormat;
        }
    }
}
