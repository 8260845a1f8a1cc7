/*
 * Code-behind for a WPF map page, plus helper behaviors and value converters used by its markup.
 * The page creates its view model and listens for lift selection changes to show, hide or recenter
 * the map. Filter and Reset routed commands edit the view model's filter, then refresh the lift
 * list and rebuild the map layer's items. Clicking a map cluster expands it and brings one of its
 * lifts to the top. Two behaviors keep a list box's selected items and a bound collection in step
 * both ways.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Map;
using ServerViewModelLib;
using System.Linq;
using AppLib;
using System.Collections.Specialized;
using Telerik.Windows.Controls.Input;
using GalaSoft.MvvmLight.Messaging;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Interactivity;
using serverModelLib.Model;

namespace ServerViewLib
{
    /// <summary>
    /// Interaction logic for GlobalMapView.xaml
    /// </summary>
    public partial class GlobalMapView : Page, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext; the command handlers and
        /// Dispose rely on this same instance.
        /// </summary>
        private GlobalMapViewModel gmvm;
        /// <summary>
        /// Routed commands bound in markup; each is enabled by its CanExecute_ handler below.
        /// </summary>
        public static readonly RoutedUICommand Filter = new RoutedUICommand("Filter", "Filter", typeof(GlobalMapView));
        public static readonly RoutedUICommand Reset = new RoutedUICommand("Reset", "Reset", typeof(GlobalMapView));

        /// <summary>
        /// GlobalMapView cTor
        /// 	1. Initializes Component
        /// 	2. Sets DataContext
        /// 	3. Registers for lift selection changes
        /// </summary>
        public GlobalMapView()
        {
            InitializeComponent();

            //set the data context view model file
            DataContext = gmvm = new GlobalMapViewModel();
            // Unsubscribed again in Dispose, so the view model does not keep calling into a
            // disposed page.
            gmvm.LiftSelectionChanged += vm_LiftSelectionChanged;

            // The default accessor is turned off so the map layer reads item properties only
            // through LiftMapPropertyAccessor.
            mapLayer.UseDefaultPropertyAccessor = false;
            mapLayer.PropertyAccessor = new LiftMapPropertyAccessor();
        }

        /// <summary>
        /// A non-empty location string is parsed into the map center. A null or empty string hides
        /// the map instead of moving it.
        /// </summary>
        private void vm_LiftSelectionChanged(string newLocation)
        {
            if (!string.IsNullOrEmpty(newLocation))
            {
                radMap.Visibility = Visibility.Visible;                
                radMap.Center = Location.Parse(newLocation);
                        
            }
            else
            {
                // Hidden, not Collapsed, so the map keeps its layout space while no lift location
                // is given.
                radMap.Visibility = Visibility.Hidden;
            }
            
        }

        /// <summary>
        /// Opens FilterWindow as a modal dialog owned by the main window, seeded with the current
        /// filter.
        /// </summary>
        private void Executed_Filter(object sender, ExecutedRoutedEventArgs e)
        {
            GlobalMapViewModel vm = ((GlobalMapViewModel)this.DataContext);

            FilterWindow window = new FilterWindow(vm.Filter);
            window.Owner = Application.Current.MainWindow;
            bool? dialogResult = window.ShowDialog();
            if (dialogResult.Value)
            {
                // The lifts are reloaded only when the edited filter differs from the current one,
                // and a new FilterFactory replaces the old filter. The filter-set flag and the map
                // items are refreshed on every accepted dialog, even when the filter is unchanged.
                if (!vm.Filter.Equals(window.Filter))
                {
                    vm.Filter = new FilterFactory(window.Filter);
                    vm.RefereshLifts();
                }
                vm.UpdateIsFilterSet();
                mapLayer.ResetItems();
            } 
        }

       
        private void CanExecute_Filter(object sender, CanExecuteRoutedEventArgs e)
        {   
            e.CanExecute = gmvm != null;
        }


        /// <summary>
        /// Reset is enabled only while the view model reports a filter in effect. This relies on
        /// UpdateIsFilterSet being called after each filter change.
        /// </summary>
        private void CanExecute_Reset(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = gmvm != null && gmvm.IsFilterSet;
        }

        /// <summary>
        /// Order matters: the filter is cleared first, so the flag update, the lift reload and the
        /// map rebuild all see the cleared filter. The flag update also disables Reset again.
        /// </summary>
        private void Executed_Reset(object sender, ExecutedRoutedEventArgs e)
        {
            gmvm.Filter.Reset();
            gmvm.UpdateIsFilterSet();
            gmvm.RefereshLifts();
            mapLayer.ResetItems();
        }

        public void Dispose()
        {
            if (gmvm != null)
            {
                gmvm.LiftSelectionChanged -= vm_LiftSelectionChanged;
                gmvm.Dispose();
            }
        }

        /// <summary>
        /// Expands the clicked cluster. A sender that is not a FrameworkElement, or whose
        /// DataContext is not ClusterData, is ignored.
        /// </summary>
        private void ClusterMouseClick(object sender, MouseButtonEventArgs e)
        {
            var item = sender as FrameworkElement;
            if (item == null)
                return;

            var clusterData = item.DataContext as ClusterData;
            if (clusterData ==null)
                return;

            clusterData.HideExpanded = true;
            clusterData.ClusterState = ClusterState.Expanded;

            // With two or more lifts in the cluster, the first selected lift is brought to the
            // top. If none is selected, the cluster's first child is used, so the top-most lift is
            // set on every such click.
            if (clusterData.Count > 1)
            {
                GlobalMapViewModel vm = (GlobalMapViewModel)this.DataContext;
                var selection = clusterData.Children.Cast<LiftMapItem>().FirstOrDefault(x => x.Lift.IsSelected);
                if (selection == null)
                {
                   vm.SetTopMostLift(clusterData.Children.Cast<LiftMapItem>().First().Lift);
                }
                else
                {
                    vm.SetTopMostLift(selection.Lift);   
                }
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            string url = "http://www.openstreetmap.org/copyright";

            // Any exception from starting the browser process is swallowed, so the click just has
            // no effect.
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch
            {
            }
        }
    }

    #region Behaviors

    /// <summary>
    /// Two-way sync between a ListBox's SelectedItems and a bound INotifyCollectionChanged
    /// collection that also implements IList. Each side's change overwrites the other side's whole
    /// contents.
    /// </summary>
    public class ListBoxSelectedItemsBehavior : Behavior<ListBox>
    {
        public static readonly DependencyProperty SelectedItemsProperty =
               DependencyProperty.Register("SelectedItems",
                   typeof(INotifyCollectionChanged),
                   typeof(ListBoxSelectedItemsBehavior),
                   new PropertyMetadata(OnSelectedItemsPropertyChanged));
        public INotifyCollectionChanged SelectedItems
        {
            get { return (INotifyCollectionChanged)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        private static void OnSelectedItemsPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            var oldItems = args.OldValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= ((ListBoxSelectedItemsBehavior)target).ContextSelectedItemsCollectionChanged;
            }
            var newItems = args.NewValue as INotifyCollectionChanged;
            if (newItems != null)
            {
                // The replaced collection is unhooked above and the new one hooked here. The list
                // box side is hooked in OnAttached.
                newItems.CollectionChanged += ((ListBoxSelectedItemsBehavior)target).ContextSelectedItemsCollectionChanged;
            }
        }

        /// <summary>
        /// The ListBox this behavior is attached to. It is only valid after OnAttached.
        /// </summary>
        private ListBox ListBox
        {
            get { return AssociatedObject; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            ListBox.SelectionChanged += ListBoxOnSelectionChanged;
        }

        /// <summary>
        /// Both subscriptions are dropped during the copy. Otherwise the Clear and Add calls on the
        /// list box would raise SelectionChanged and copy back into the collection being read.
        /// </summary>
        private void ContextSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UnsubscribeFromEvents();
            Transfer((SelectedItems as System.Collections.IList), ListBox.SelectedItems);
            SubscribeToEvents();
        }

        /// <summary>
        /// The same guard in the other direction. The copy to the bound collection would otherwise
        /// raise CollectionChanged and push the selection back into the list box.
        /// </summary>
        private void ListBoxOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            UnsubscribeFromEvents();
            Transfer(ListBox.SelectedItems, (SelectedItems as System.Collections.IList));
            SubscribeToEvents();
        }

        /// <summary>
        /// Adds the SelectedItems handler again to whatever collection is bound at this point,
        /// matching the one removed in UnsubscribeFromEvents.
        /// </summary>
        private void SubscribeToEvents()
        {
            ListBox.SelectionChanged += ListBoxOnSelectionChanged;    
            if (SelectedItems != null)
            {
                SelectedItems.CollectionChanged += ContextSelectedItemsCollectionChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            ListBox.SelectionChanged -= ListBoxOnSelectionChanged;
            if (SelectedItems != null)
            {
                SelectedItems.CollectionChanged -= ContextSelectedItemsCollectionChanged;
            }
        }

        /// <summary>
        /// Replaces the target's contents with the source's items in source order. Nothing happens
        /// if either list is null, for example when the bound collection does not implement IList.
        /// An empty source leaves the target empty.
        /// </summary>
        public static void Transfer(System.Collections.IList source, System.Collections.IList target)
        {
            if (source == null || target == null)
                return;

            target.Clear();
            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }

    /// <summary>
    /// Same two-way selection sync as ListBoxSelectedItemsBehavior, but attached to a Telerik
    /// RadListBox.
    /// </summary>
    public class RadListBoxSelectedItemsBehavior : Behavior<Telerik.Windows.Controls.RadListBox>
    {
        public static readonly DependencyProperty SelectedItemsProperty =
               DependencyProperty.Register("SelectedItems",
                   typeof(INotifyCollectionChanged),
                   typeof(RadListBoxSelectedItemsBehavior),
                   new PropertyMetadata(OnSelectedItemsPropertyChanged));
        public INotifyCollectionChanged SelectedItems
        {
            get { return (INotifyCollectionChanged)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// Moves the collection handler from the replaced collection to the new one. The list box
        /// side is hooked in OnAttached.
        /// </summary>
        private static void OnSelectedItemsPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            var oldItems = args.OldValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= ((RadListBoxSelectedItemsBehavior)target).ContextSelectedItemsCollectionChanged;
            }
            var newItems = args.NewValue as INotifyCollectionChanged;
            if (newItems != null)
            {
                newItems.CollectionChanged += ((RadListBoxSelectedItemsBehavior)target).ContextSelectedItemsCollectionChanged;
            }
        }

        private Telerik.Windows.Controls.RadListBox ListBox
        {
            get { return AssociatedObject; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            ListBox.SelectionChanged += ListBoxOnSelectionChanged;
        }

        /// <summary>
        /// Handlers are removed during the copy for the same reason as in
        /// ListBoxSelectedItemsBehavior: this stops each side's change events from feeding back
        /// into the other.
        /// </summary>
        private void ContextSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UnsubscribeFromEvents();
            Transfer((SelectedItems  as System.Collections.IList), ListBox.SelectedItems);
            SubscribeToEvents();
        }

        private void ListBoxOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            UnsubscribeFromEvents();
            Transfer(ListBox.SelectedItems, ( SelectedItems as System.Collections.IList ) );
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            ListBox.SelectionChanged += ListBoxOnSelectionChanged;
            if (SelectedItems != null)
            {
                SelectedItems.CollectionChanged += ContextSelectedItemsCollectionChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            ListBox.SelectionChanged -= ListBoxOnSelectionChanged;
            if (SelectedItems != null)
            {
                SelectedItems.CollectionChanged -= ContextSelectedItemsCollectionChanged;
            }
        }

        /// <summary>
        /// Clears the target and copies every source item in order. It does nothing if either list
        /// is null.
        /// </summary>
        public static void Transfer(System.Collections.IList source, System.Collections.IList target)
        {
            if (source == null || target == null)
                return;

            target.Clear();
            foreach (var item in source)
            {
                target.Add(item);
            }
        }
    }
    #endregion

    

    #region Value Converters

    /// <summary>
    /// Convert a CheckingCallResult enum into a Brush color
    /// </summary>
    public class CheckingCallResultToColorConverter : IValueConverter
    {
        /// <summary>
        /// A new brush is created on every call. The three named results each get their own color.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((CheckingCallResult)value)
            {
                case CheckingCallResult.Safe://bright green
                    return new SolidColorBrush(Color.FromArgb(255, 72, 221, 0));
                case CheckingCallResult.Unsafe://bright red
                    return new SolidColorBrush(Color.FromArgb(255, 255, 19, 0));
                case CheckingCallResult.Caution://light orange
                    return new SolidColorBrush(Color.FromArgb(255, 254, 206, 83));
                // Any other value gets the same red brush as the second case.
                default://bright red
                    return new SolidColorBrush(Color.FromArgb(255, 255, 19, 0));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }


    /// <summary>
    /// Convert a list of lift groups into a comma separated list of the lift group names
    /// </summary>
    public class UserGroupsToTextConverter : IValueConverter
    {
        /// <summary>
        /// Joins the group names with ", " and cuts the text at 25 characters. For example, the
        /// names North, South, East, West and Central join into a string of 33 characters. Its
        /// first 25 characters are "North, South, East, West," and TrimEnd leaves the trailing
        /// comma, so the result is "North, South, East, West,...".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var liftGroups = value as IEnumerable<LIFT_GROUP>;
            string str = null;
            // A value that is not an enumerable of LIFT_GROUP yields null. An empty collection
            // yields an empty string.
            if (liftGroups != null)
            {
                str = String.Join(", ", liftGroups.Select(x => x.name));
                if (str.Length > 25)
                {
                    // TrimEnd removes a space left at the cut point, so the ellipsis follows text
                    // directly. The result is at most 28 characters long.
                    str = str.Substring(0, 25).TrimEnd() + "...";
                }
            }
                
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }



    #endregion
}
