/*
 * Holds the state of a text search: the text, its direction, case sensitivity and a list of
 * earlier search texts. It starts with an empty text, a downward search, case-insensitive matching
 * and an empty history.
 */
using System;
using System.Collections.ObjectModel;

namespace CentralModelLib.Model
{
    [Serializable]
    public class FindWindow
    {
        public string Text { get; set; }
        public bool Down { get; set; }
        public bool IsCaseSensitive { get; set; }
        public ObservableCollection<string> TextHistory;

        public FindWindow()
        {
            Text = "";
            Down = true;
            IsCaseSensitive = false;
            TextHistory = new ObservableCollection<string>();
        }
    }
}
