/*
 * Window that hosts an ImportReportView, passes SetData straight through to it, and closes on OK
 * without setting a dialog result.
 */
namespace ServerViewLib
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using ServerViewModelLib;

    /// <summary>
    /// Interaboji logic for ImportReportView.xaml
    /// </summary>
    public partial class ImportReportWindow : Window
    {
        public ImportReportWindow()
        {
            this.InitializeComponent();
        }

        public void SetData(IEnumerable<ImportItem> source, int numberOfAllRecords)
        {
            // Each call replaces the report shown in the inner view.
            this.importReportView.SetData(source, numberOfAllRecords);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
