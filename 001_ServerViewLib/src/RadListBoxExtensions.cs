using System;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;

namespace ServerViewLib
{
    /// <summary>
    /// Gives RadListBox an IsSynchronizedWithCurrentItem behaviour, so the selection and the
    /// current item of the source's default collection view follow each other.
    /// </summary>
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
        /// Remembers, per list box, the collection whose view is hooked, so a new ItemsSource is
        /// noticed and hooked once.
        /// </summary>
        static readonly Dictionary<RadListBox, object> ListBoxSources = new Dictionary<RadListBox, object>();

        public static void OnIsSynchronizedWithCurrentItemChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var listBox = s as RadListBox;
            if (listBox != null)
            {
                bool mode = (bool)e.NewValue;

                SelectionChangedEventHandler selectionChangedHandler = (s1, e2) =>
                {
                    OnSelectionChanged(listBox, listBox.SelectedItem);
                };

                if (mode)
                {
                    listBox.Loaded += OnLoaded;
                    listBox.SelectionChanged += selectionChangedHandler;
                }
                else
                {
                    listBox.Loaded -= OnLoaded;
                    listBox.SelectionChanged -= selectionChangedHandler;
                }
            }
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var listBox = sender as RadListBox;
            if (listBox == null) return;
            var items = listBox.ItemsSource as IEnumerable;
            ActivateCollectionIfNecessary(listBox, items);
        }

        static void OnSelectionChanged(RadListBox listBox, object selectedItem)
        {
            var items = listBox.ItemsSource as IEnumerable;
            ActivateCollectionIfNecessary(listBox, items);
            // Moving the current item raises CurrentChanged, which sets SelectedItem to the same
            // item, so the two stay equal.
            ICollectionView view = CollectionViewSource.GetDefaultView(items);
            if (view != null)
            {
                view.MoveCurrentTo(selectedItem);
            }
        }

        static void ActivateCollectionIfNecessary(RadListBox listBox, object collection)
        {
            // On first sight the collection is recorded and hooked. The same collection again
            // returns early, and a different one is rehooked.
            if (!ListBoxSources.ContainsKey(listBox))
                ListBoxSources.Add(listBox, collection);
            else if (ListBoxSources[listBox] == collection)
                return;

            var oldCollection = ListBoxSources[listBox];

            ICollectionView newView = CollectionViewSource.GetDefaultView(collection);

            EventHandler viewCurrentChangedHandler = (s1, e2) =>
            {
                listBox.SelectedItem = newView.CurrentItem;
            };

            if (oldCollection != null)
            {
                ICollectionView oldView = CollectionViewSource.GetDefaultView(oldCollection);
                if (oldView != null)
                {
                    oldView.CurrentChanged -= viewCurrentChangedHandler;
                }
            }

            ListBoxSources[listBox] = collection;

            if (newView != null)
            {
                newView.CurrentChanged += viewCurrentChangedHandler;
                // The initial selection comes from the view's current item, so when hooking the
                // view wins over any earlier selection.
                listBox.SelectedItem = newView.CurrentItem;
            }
        }
    }
}
