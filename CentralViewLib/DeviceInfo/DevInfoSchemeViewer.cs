using System.Windows.Controls;

namespace CentralViewLib.DeviceInfo
{
    /// <summary>
    /// The place of a central unit's device scheme in the lift's detail; it draws nothing of its
    /// own (the lift detail stores its size).
    /// </summary>
    public class DevInfoSchemeViewer : Control
    {
    }
}
