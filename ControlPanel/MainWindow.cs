/*
 * Holds a culture name string, set to en-US on construction.
 */
using System.Windows;

namespace ControlPanel;

public class MainWindow
{
    public string CultureInfo { get; set; }

    public MainWindow()
    {
        CultureInfo = "en-US";
    }
}
