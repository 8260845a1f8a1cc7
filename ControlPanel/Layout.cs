using System.Collections.Generic;
using System.Windows;

namespace ControlPanel
{
    /// <summary>
    /// The pinned windows to restore at the next login.
    /// </summary>
    public class Layout
    {
        public List<LayoutItem> Windows { get; set; } = new List<LayoutItem>();
    }

    public class LayoutItem
    {
        public string HeaderKey { get; set; }
        public string WindowType { get; set; }
        public Size Size { get; set; }
        public double PositionTop { get; set; }
        public double PositionLeft { get; set; }
    }
}
