// Stand-in for Telerik UI for WPF: RadMap and its layers, which place items by location and draw no map.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A map without tiles: its layers lie on top of each other and place their items around Center at
    /// ZoomLevel (Web Mercator, 256 pixels for the world at zoom 0).
    /// </summary>
    public class RadMap : ItemsControl
    {
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            nameof(Center), typeof(Location), typeof(RadMap), new PropertyMetadata(new Location(), OnViewChanged));
        internal const double ZoomLevel = 1.0;

        static RadMap()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(RadMap),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)))));
        }

        public Location Center
        {
            get { return (Location)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public OpenStreetMapProvider Provider { get; set; }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            foreach (object layer in ((RadMap)d).Items)
            {
                (layer as UIElement)?.InvalidateArrange();
            }
        }
    }

    /// <summary>Names the map's tile source; the stand-in loads no tiles.</summary>
    public class OpenStreetMapProvider { }
}

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// A layer of a RadMap: puts each item's container at the item's location, so that the HotSpot point of
    /// the container lies on it. The location comes from PropertyAccessor, or by default from an item that is
    /// a Location; an item without one is collapsed. No clusters are formed.
    /// </summary>
    public class VisualizationLayer : ItemsControl
    {
        static VisualizationLayer()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(VisualizationLayer),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)))));
        }

        public bool UseDefaultPropertyAccessor { get; set; } = true;

        public IMapPropertyAccessor PropertyAccessor { get; set; }

        public DataTemplate ClusterItemTemplate { get; set; }

        /// <summary>Reads the items again and places them anew.</summary>
        public void ResetItems()
        {
            Items.Refresh();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            InvalidateArrange();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (ItemsControlFromItemContainer(this) is RadMap map)
            {
                IMapPropertyAccessor accessor = UseDefaultPropertyAccessor ? null : PropertyAccessor;
                Point center = Project(map.Center, RadMap.ZoomLevel);
                foreach (object item in Items)
                {
                    if (ItemContainerGenerator.ContainerFromItem(item) is not UIElement container)
                    {
                        continue;
                    }
                    Point point = Project(accessor?.GetLocation(item) ?? (item is Location location ? location : Location.Empty), RadMap.ZoomLevel);
                    HotSpot hotSpot = accessor?.GetHotspot(item) ?? new HotSpot();
                    container.Visibility = double.IsNaN(point.X + point.Y) ? Visibility.Collapsed : Visibility.Visible;
                    Canvas.SetLeft(container, point.X - center.X + arrangeBounds.Width / 2 - hotSpot.X * container.DesiredSize.Width);
                    Canvas.SetTop(container, point.Y - center.Y + arrangeBounds.Height / 2 - hotSpot.Y * container.DesiredSize.Height);
                    Panel.SetZIndex(container, accessor?.GetZIndex(item) ?? 0);
                }
            }
            return base.ArrangeOverride(arrangeBounds);
        }

        private static Point Project(Location location, double zoomLevel)
        {
            double size = 256 * Math.Pow(2, zoomLevel);
            double latitude = location.Latitude * Math.PI / 180;
            return new Point((location.Longitude + 180) / 360 * size,
                (1 - Math.Log(Math.Tan(latitude) + 1 / Math.Cos(latitude)) / Math.PI) / 2 * size);
        }
    }

    public struct Location
    {
        /// <summary>No location: both coordinates are NaN.</summary>
        public static readonly Location Empty = new Location(double.NaN, double.NaN);

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>Reads "latitude,longitude" written in the invariant culture, e.g. "48.1486,17.1077".</summary>
        public static Location Parse(string source)
        {
            string[] parts = source.Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>The point of an item's container that lies on its location, as fractions of its size.</summary>
    public class HotSpot
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct ZoomRange
    {
        /// <summary>No limit: the item shows at every zoom level.</summary>
        public static readonly ZoomRange Empty;
    }

    /// <summary>Names a value GetDouble is asked for; the stand-in layer asks for none.</summary>
    public enum DataMember { }

    /// <summary>Reads an item's placement for a VisualizationLayer.</summary>
    public interface IMapPropertyAccessor
    {
        double GetDouble(object item, DataMember dataMember);

        HotSpot GetHotspot(object item);

        Location GetLocation(object item);

        int GetZIndex(object item);

        ZoomRange GetZoomRange(object item);
    }

    public enum ClusterState
    {
        Collapsed,
        Expanded
    }

    /// <summary>Items of a layer that lie close together and show as one.</summary>
    public class ClusterData
    {
        public bool HideExpanded { get; set; }

        public ClusterState ClusterState { get; set; }

        public IList Children { get; } = new ArrayList();

        public int Count
        {
            get { return Children.Count; }
        }
    }
}
