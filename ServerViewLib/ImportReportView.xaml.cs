/*
 * User control that shows an import report. SetData replaces its DataContext with a new
 * ImportReportViewModel built from the imported items and the total record count, so each call
 * discards the previous report.
 */
namespace ServerViewLib
{
    using System.Collections.Generic;
    using System.Windows.Controls;

    using ServerViewModelLib;
    using SharedStrings;

    /// <summary>
    /// Interactaion logic for ImportReportView.xaml
    /// </summary>
    public partial class ImportReportView : UserControl
    {
        public ImportReportView()
        {
            this.InitializeComponent();
        }

        public void SetData(IEnumerable<ImportItem> source, int numberOfAllRecords)
        {
            this.DataContext = new ImportReportViewModel(source, numberOfAllRecords);
        }
    }
}
