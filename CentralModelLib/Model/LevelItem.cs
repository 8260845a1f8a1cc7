/*
 * Holds one log level label, whether it is shown, and its background color, which defaults to
 * transparent.
 */
using System;
using System.Windows.Media;

namespace CentralModelLib.Model
{
    [Serializable]
    public class LevelItem
    {
        public string Level;
        public bool Show;
        public Color BackColor = Colors.Transparent;

        public LevelItem()
        {
            Level = "";
            Show = true;
        }
    }
}
