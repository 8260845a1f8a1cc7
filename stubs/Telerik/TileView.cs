// Stand-in for Telerik UI for WPF: RadTileView with its tiles, and RadFluidContentControl.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Telerik.Windows.Controls
{
    public enum TileViewItemState
    {
        Maximized,
        Minimized,
        Restored
    }

    public enum FluidContentControlState
    {
        Small,
        Normal,
        Large
    }

    /// <summary>
    /// Tiles in a uniform grid. When one is maximized the others are minimized, which hides them, until it is
    /// restored. TileStateChanged is raised with the tile as OriginalSource.
    /// </summary>
    public class RadTileView : ItemsControl
    {
        public static readonly RoutedEvent TileStateChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(TileStateChanged), RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTileView));

        static RadTileView()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(RadTileView),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(UniformGrid)))));
        }

        public event RadRoutedEventHandler TileStateChanged
        {
            add { AddHandler(TileStateChangedEvent, value); }
            remove { RemoveHandler(TileStateChangedEvent, value); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTileViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTileViewItem();
        }
    }

    /// <summary>A tile: its header over its content. A double click maximizes it, or restores it.</summary>
    public class RadTileViewItem : HeaderedContentControl
    {
        public static readonly DependencyProperty TileStateProperty = DependencyProperty.Register(
            nameof(TileState), typeof(TileViewItemState), typeof(RadTileViewItem),
            new PropertyMetadata(TileViewItemState.Restored, OnTileStateChanged));

        public TileViewItemState TileState
        {
            get { return (TileViewItemState)GetValue(TileStateProperty); }
            set { SetValue(TileStateProperty, value); }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TileState = TileState == TileViewItemState.Maximized ? TileViewItemState.Restored : TileViewItemState.Maximized;
        }

        private static void OnTileStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tile = (RadTileViewItem)d;
            var state = (TileViewItemState)e.NewValue;
            // A minimized tile is collapsed in this stub, unlike Telerik's RadTileView, which
            // keeps minimized tiles visible in a strip beside the maximized one.
            tile.Visibility = state == TileViewItemState.Minimized ? Visibility.Collapsed : Visibility.Visible;
            ItemsControl view = ItemsControl.ItemsControlFromItemContainer(tile);
            if (state != TileViewItemState.Minimized && view != null)
            {
                foreach (object item in view.Items)
                {
                    if (view.ItemContainerGenerator.ContainerFromItem(item) is RadTileViewItem other && other != tile)
                    {
                        other.TileState = state == TileViewItemState.Maximized ? TileViewItemState.Minimized : TileViewItemState.Restored;
                    }
                }
            }
            tile.RaiseEvent(new RadRoutedEventArgs(RadTileView.TileStateChangedEvent, tile));
        }
    }

    /// <summary>Shows LargeContent when State is Large and it is set, else Content.</summary>
    [ContentProperty(nameof(Content))]
    public class RadFluidContentControl : Decorator
    {
        public static readonly DependencyProperty StateProperty = Register(nameof(State), typeof(FluidContentControlState), FluidContentControlState.Normal);
        public static readonly DependencyProperty ContentProperty = Register(nameof(Content), typeof(object), null);
        public static readonly DependencyProperty LargeContentProperty = Register(nameof(LargeContent), typeof(object), null);

        private readonly ContentPresenter _presenter = new ContentPresenter();

        public RadFluidContentControl()
        {
            Child = _presenter;
        }

        public FluidContentControlState State
        {
            get { return (FluidContentControlState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public object LargeContent
        {
            get { return GetValue(LargeContentProperty); }
            set { SetValue(LargeContentProperty, value); }
        }

        private static DependencyProperty Register(string name, Type type, object defaultValue)
        {
            return DependencyProperty.Register(name, type, typeof(RadFluidContentControl),
                new PropertyMetadata(defaultValue, (d, e) => ((RadFluidContentControl)d).Show()));
        }

        private void Show()
        {
            // The Small state shows Content here; Telerik's RadFluidContentControl also has
            // SmallContent for that state, which this stub lacks.
            _presenter.Content = (State == FluidContentControlState.Large ? LargeContent : null) ?? Content;
        }
    }
}
