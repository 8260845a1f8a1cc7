/*
 * Code-behind for a page with a Telerik tile view and a LiftsViewModel DataContext. When a tile's
 * state changes, the first fluid content control inside that tile becomes Large if the tile is
 * maximized. It becomes Normal if the tile is minimized or restored. When the page loads, it runs
 * the view model's ConnectAllLiftsCmd.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace ServerViewLib.Surveillance.Intercoms
{
    /// <summary>
    /// Interaction logic for IntercomsSurveillance.xaml
    /// </summary>
    public partial class IntercomsSurveillance : Page
    {
        public IntercomsSurveillance()
        {
            InitializeComponent();
        }

        private void tileView1_TileStateChanged(object sender, RadRoutedEventArgs e)
        {
            RadTileViewItem tileViewItem = e.OriginalSource as RadTileViewItem;

            if (tileViewItem != null)
            {
                // The content control is searched for inside the tile, and only the first match is
                // changed. If none is found, the state change is ignored.
                var contentControl = tileViewItem.ChildrenOfType<RadFluidContentControl>().FirstOrDefault();

                if (contentControl != null)
                {
                    switch (tileViewItem.TileState)
                    {
                        case TileViewItemState.Maximized:
                            contentControl.State = FluidContentControlState.Large;
                            break;
                        case TileViewItemState.Minimized:
                            contentControl.State = FluidContentControlState.Normal;
                            break;
                        case TileViewItemState.Restored:
                            contentControl.State = FluidContentControlState.Normal;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// DataContext must be a LiftsViewModel, or this cast throws. The command runs with a null
        /// parameter.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ((ServerViewModelLib.LiftsViewModel)DataContext).ConnectAllLiftsCmd.Execute(null);
        }
    }
}
