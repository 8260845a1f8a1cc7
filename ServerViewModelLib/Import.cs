using System;
using serverModelLib.Model;

namespace ServerViewModelLib
{
    public enum ImportedType
    {
        Lifts,
        Users
    }

    /// <summary>
    /// A group offered for the imported rows.
    /// </summary>
    public class ImportGroupItem
    {
        public bool IsChecked { get; set; }
        public LIFT_GROUP Group { get; set; }
        public ImportedType ImportedType { get; set; }
    }

    /// <summary>
    /// One imported record and how it went; Result is a SharedStrings key.
    /// </summary>
    public class ImportItem
    {
        public int Line { get; set; }
        public string Record { get; set; }
        public string Result { get; set; }
    }

    public enum NotificationType
    {
        Confirm,
        Information,
        Error
    }

    /// <summary>
    /// How view models ask the user: the program hands in the dialog that shows the message.
    /// </summary>
    public static class UserNotifier
    {
        public static Func<string, string, NotificationType, bool?> Notify { get; set; }
    }
}
