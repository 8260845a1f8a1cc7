using System.Windows;

namespace ServerViewModelLib.ConfigAppData
{
    /// <summary>
    /// The main window's geometry as last closed.
    /// </summary>
    public class ConfigData
    {
        public double WindowHeight { get; set; } = 768;
        public double WindowWidth { get; set; } = 1024;
        public double WindowLeft { get; set; } = 100;
        public double WindowTop { get; set; } = 100;
        public WindowState WindowState { get; set; } = WindowState.Normal;
    }
}
