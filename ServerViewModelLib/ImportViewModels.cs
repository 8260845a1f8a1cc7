using System.Collections.Generic;
using System.Linq;
using AppLib;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    /// <summary>
    /// The groups offered for the records of an import.
    /// </summary>
    public class ImportGroupsSelectionViewModel : ViewModelBase
    {
        public ImportGroupsSelectionViewModel(ImportedType type, int numberOfLines)
        {
            NumberOfLines = numberOfLines;
            Groups = EntityManagerProxy.Manager.GetRepository<LIFT_GROUP>().Items.Select(g => new ImportGroupItem { Group = g, ImportedType = type }).ToList();
        }

        public int NumberOfLines { get; }
        public IEnumerable<ImportGroupItem> Groups { get; }
    }

    /// <summary>
    /// How each record of an import went, and how many of all records were imported.
    /// </summary>
    public class ImportReportViewModel : ViewModelBase
    {
        /// <summary>
        /// The results an ImportItem holds: SharedStrings keys.
        /// </summary>
        public const string Imported = "ImportResult_Imported";
        public const string WrongFormat = "ImportResult_WrongFormat";

        public ImportReportViewModel(IEnumerable<ImportItem> items, int numberOfAllRecords)
        {
            Items = items.ToList();
            NumberOfAllRecords = numberOfAllRecords;
        }

        public List<ImportItem> Items { get; }
        public int NumberOfAllRecords { get; }
        public int NumberOfImportedRecords { get { return Items.Count(i => i.Result == Imported); } }

        /// <summary>
        /// "n of N records imported".
        /// </summary>
        public string Summary { get { return string.Format(SharedStrings.Resources.ImportReport_Summary, NumberOfImportedRecords, NumberOfAllRecords); } }
    }
}
