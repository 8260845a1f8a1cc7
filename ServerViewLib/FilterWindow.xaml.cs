/*
 * Dialog that edits a filter through a FilterViewModel and hands the result back in Filter when
 * the user confirms.
 */
using AppLib;
using ServerViewModelLib;
using System.Windows;
using System.Windows.Controls;

namespace ServerViewLib
{
    /// <summary>
    /// Lógica de interacción para FilterWindow.xaml
    /// </summary>
    public partial class FilterWindow : Window
    {
        public FilterWindow(FilterFactory filterFactory)
        {
            InitializeComponent();
            // The view model works on a new FilterFactory built from the given one, not on the
            // caller's instance.
            filter.DataContext = new FilterViewModel(
                new FilterFactory(filterFactory)
            );
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            FilterViewModel vm = (FilterViewModel)filter.DataContext;

            vm.Reset();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            FilterViewModel vm = (FilterViewModel)filter.DataContext;

            // Filter is set before DialogResult, so when ShowDialog returns true it holds the
            // edited filter; after Cancel it keeps its earlier value, null by default.
            Filter = vm.Filter;

            DialogResult = true;
            Close();
        }

        public FilterFactory Filter
        {
            get;
            set;
        }
    }
}
