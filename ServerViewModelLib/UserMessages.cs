using System.Collections.Generic;
using System.IO;

namespace ServerViewModelLib
{
    /// <summary>
    /// Asks the users page for the groups of a new user, or of User when it is set.
    /// </summary>
    public class CreateUserRequest
    {
        public User User { get; set; }
    }

    /// <summary>
    /// The groups of the request's User were changed.
    /// </summary>
    public class CreateUserResponse
    {
    }

    /// <summary>
    /// Asks the users page for the groups of the users in Stream, a CSV of NumberOfLines records.
    /// </summary>
    public class ImportUserRequest
    {
        public int NumberOfLines { get; set; }
        public Stream Stream { get; set; }
    }

    public class ShowUsersImportReportRequest
    {
        public IEnumerable<ImportItem> Data { get; set; }
        public int NumberOfAllRecords { get; set; }
    }
}
