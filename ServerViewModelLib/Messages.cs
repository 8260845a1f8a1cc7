using System.Collections.Generic;
using System.IO;

namespace ServerViewModelLib
{
    /// <summary>
    /// An item of a list or tree that a view can bring into view; Path locates it in a tree.
    /// </summary>
    public interface IHierarchicalItem
    {
        string Path { get; }
    }

    /// <summary>
    /// Asks the views to scroll to the item and select it (or only focus it).
    /// </summary>
    public class BringItemIntoViewRequest
    {
        public IHierarchicalItem Message { get; set; }
        public bool SelectItem { get; set; }
    }

    public enum ClipMessageType
    {
        EDIT,
        CREATE
    }

    /// <summary>
    /// Asks the view to open the telephone number (CLIP) editor for the lift.
    /// </summary>
    public class ClipRequest
    {
        public ClipMessageType Message { get; set; }
        public Lift Data { get; set; }
    }

    /// <summary>
    /// The telephone number was stored: the editor closes.
    /// </summary>
    public class ClipResponse
    {
    }

    /// <summary>
    /// Asks the view for the note that solves the error call.
    /// </summary>
    public class SolveErrorRequest
    {
        public ErrorCall Data { get; set; }
    }

    public class SolverErrorResponse
    {
        public ErrorCall Data { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// Asks the view to choose the groups for the lifts of the stream, then to import them.
    /// </summary>
    public class ImportLiftRequest
    {
        public int NumberOfLines { get; set; }
        public Stream Stream { get; set; }
    }

    public class ShowLiftsImportReportRequest
    {
        public IEnumerable<ImportItem> Data { get; set; }
        public int NumberOfAllRecords { get; set; }
    }
}
