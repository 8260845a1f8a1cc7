/*
 * Holds one log group name, whether it is shown, and its text color, which defaults to the system
 * control text color.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace CentralModelLib.Model
{
    [Serializable]
    public class GroupIdItem
    {
        public string Group;
        public bool Show;
        public Color ForeColor = SystemColors.ControlTextColor;

        public GroupIdItem(string group)
        {
            Group = group;
            Show = true;
        }

        /// <summary>
        /// Chains to the other constructor, so Group is null and Show is true.
        /// </summary>
        public GroupIdItem()
            : this(null)
        {

        }
    }
}
