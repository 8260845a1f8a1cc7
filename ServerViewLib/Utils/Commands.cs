using System.Windows.Input;

namespace ServerViewLib.Utils
{
    /// <summary>
    /// The commands of the call grids: filter a column by a cell's value, reset the filters, export,
    /// show a row's lift or user.
    /// </summary>
    public static class Commands
    {
        public static readonly RoutedUICommand ResetFilter = new RoutedUICommand("Reset filters", "ResetFilter", typeof(Commands));
        public static readonly RoutedUICommand SetFilter = new RoutedUICommand("Filter by this value", "SetFilter", typeof(Commands));
        public static readonly RoutedUICommand Export = new RoutedUICommand("Export", "Export", typeof(Commands));
        public static readonly RoutedUICommand ShowLift = new RoutedUICommand("Show lift", "ShowLift", typeof(Commands));
        public static readonly RoutedUICommand ShowUser = new RoutedUICommand("Show user", "ShowUser", typeof(Commands));
    }
}
