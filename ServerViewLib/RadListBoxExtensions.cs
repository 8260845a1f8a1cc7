/*
 * Attached property for Telerik's RadListBox that keeps its SelectedItem in step with the
 * CurrentItem of the default collection view of its ItemsSource, in both directions. When the
 * selection changes, the view's current item moves to match. When the view's current item changes,
 * a stored handler sets SelectedItem. Loaded hooks the view of the present source and Unloaded
 * unhooks it. ActivateCollectionIfNecessary is the one place where views are switched and handlers
 * are stored.
 */
using System;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ServerViewLib
{
    public class RadListBoxExtensions : DependencyObject
    {
        public static bool GetIsSynchronizedWithCurrentItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSynchronizedWithCurrentItemProperty);
        }

        public static void SetIsSynchronizedWithCurrentItem(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSynchronizedWithCurrentItemProperty, value);
        }

        public static readonly DependencyProperty IsSynchronizedWithCurrentItemProperty =
            DependencyProperty.RegisterAttached("IsSynchronizedWithCurrentItem", typeof(bool), typeof(RadListBoxExtensions),
            new UIPropertyMetadata(false, OnIsSynchronizedWithCurrentItemChanged));

        /// <summary>
        /// Remembers, per list box, the collection whose view is hooked and the handler hooked to
        /// it, so a new ItemsSource is noticed and hooked once. The tables hold the list boxes
        /// weakly, and an unloaded list box is unhooked, so closed windows can be collected.
        /// </summary>
        static readonly ConditionalWeakTable<RadListBox, object> ListBoxSources = new ConditionalWeakTable<RadListBox, object>();
        /// <summary>
        /// The handler has to be stored because a new lambda is made on each switch, and only the
        /// stored one can be removed from the old view.
        /// </summary>
        static readonly ConditionalWeakTable<RadListBox, EventHandler> ViewHandlers = new ConditionalWeakTable<RadListBox, EventHandler>();

        /// <summary>
        /// True hooks the list box's Loaded, Unloaded and SelectionChanged events, and false
        /// removes them. Objects that are not a RadListBox are ignored.
        /// </summary>
        public static void OnIsSynchronizedWithCurrentItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var listBox = s as RadListBox;
            if (listBox != null)
            {
                bool mode = (bool)e.NewValue;

                if (mode)
                {
                    listBox.Loaded += OnLoaded;
                    listBox.Unloaded += OnUnloaded;
                    listBox.SelectionChanged += OnListBoxSelectionChanged;
                }
                else
                {
                    listBox.Loaded -= OnLoaded;
                    listBox.Unloaded -= OnUnloaded;
                    listBox.SelectionChanged -= OnListBoxSelectionChanged;
                }
            }
        }

        private static void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (RadListBox)sender;
            OnSelectionChanged(listBox, listBox.SelectedItem);
        }

        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // No source: the view is unhooked, and Loaded hooks it again.
            var listBox = sender as RadListBox;
            if (listBox != null)
            {
                ActivateCollectionIfNecessary(listBox, null);
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var listBox = sender as RadListBox;
            if (listBox == null) return;
            var items = listBox.ItemsSource as IEnumerable;
            ActivateCollectionIfNecessary(listBox, items);
        }

        /// <summary>
        /// The view is hooked first, so selections made before Loaded also reach the view. A null
        /// ItemsSource gives no default view, and then nothing moves.
        /// </summary>
        static void OnSelectionChanged(RadListBox listBox, object selectedItem)
        {
            var items = listBox.ItemsSource as IEnumerable;
            ActivateCollectionIfNecessary(listBox, items);
            ICollectionView view = CollectionViewSource.GetDefaultView(items);
            if (view != null)
            {
                // Moving current raises CurrentChanged, whose handler sets SelectedItem to this
                // same item.
                view.MoveCurrentTo(selectedItem);
            }
        }

        /// <summary>
        /// For example, on the first call with collection A, an entry is added and A's view is
        /// hooked. A later call with A returns at once. A call with B unhooks A's view and hooks
        /// B's view. A call with null, from Unloaded, unhooks the view and stores null, so the next
        /// Loaded with A hooks A again.
        /// </summary>
        static void ActivateCollectionIfNecessary(RadListBox listBox, object collection)
        {
            object oldCollection;
            if (!ListBoxSources.TryGetValue(listBox, out oldCollection))
                ListBoxSources.Add(listBox, oldCollection = collection);
            else if (oldCollection == collection)
                return;

            ICollectionView newView = CollectionViewSource.GetDefaultView(collection);

            EventHandler viewCurrentChangedHandler = (s1, e2) =>
            {
                listBox.SelectedItem = newView.CurrentItem;
            };

            EventHandler oldHandler;
            // On the first call there is no stored handler yet, so nothing is unhooked.
            if (oldCollection != null && ViewHandlers.TryGetValue(listBox, out oldHandler))
            {
                ICollectionView oldView = CollectionViewSource.GetDefaultView(oldCollection);
                if (oldView != null)
                {
                    oldView.CurrentChanged -= oldHandler;
                }
            }

            ListBoxSources.AddOrUpdate(listBox, collection);
            ViewHandlers.AddOrUpdate(listBox, viewCurrentChangedHandler);

            if (newView != null)
            {
                newView.CurrentChanged += viewCurrentChangedHandler;
                // The selection takes the view's current item as soon as the view is hooked, so
                // the two start out equal.
                listBox.SelectedItem = newView.CurrentItem;
            }
        }
    }
}
