/*
 * Supplies map placement for LiftMapItem objects to a Telerik map. Only the location is read from
 * the item, parsed from its Location string. Hotspot, z-index, zoom range and double values are
 * the same for every item.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Map;

using ServerViewModelLib;

namespace ServerViewLib
{
    public class LiftMapPropertyAccessor : IMapPropertyAccessor
    {
        public double GetDouble(object item, DataMember dataMember)
        {
            return double.NaN;
        }

        public HotSpot GetHotspot(object item)
        {
            return new HotSpot() { X = 0.5, Y = 1 };
        }

        public Location GetLocation(object item)
        {
            // Items that are not a LiftMapItem, or whose Location is null or empty, keep
            // Location.Empty instead of being parsed.
            Location location = Location.Empty;
            LiftMapItem mapItem = item as LiftMapItem;
            if (mapItem != null)
            {
                if (!string.IsNullOrEmpty(mapItem.Location))
                    location = Location.Parse(mapItem.Location);
            }

            return location;
        }

        public int GetZIndex(object item)
        {
            return int.MinValue;
        }

        public ZoomRange GetZoomRange(object item)
        {
            return ZoomRange.Empty;
        }
    }
}
