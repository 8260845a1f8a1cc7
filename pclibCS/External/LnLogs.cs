using System;
using System.Collections.Generic;

namespace pclibCS.External
{
    /// <summary>
    /// The level of a unit's log message, Major the highest. The log viewer's settings also name
    /// the LL_ levels, in a table of labels that nothing reads.
    /// </summary>
    public enum ELnLogLevel
    {
        Major,
        Minor,
        Info,
        Debug,
        Detail,
        LL_FATAL,
        LL_ERROR,
        LL_WARN,
        LL_INFO,
        LL_DEBUG
    }

    /// <summary>
    /// One message of a unit's log.
    /// </summary>
    public class LnLogMsg
    {
        public DateTime Timestamp;
        public byte Level;
        public byte GroupId;
        public string BodyString;
    }

    public static class LnLogs
    {
        public static class Defs
        {
            public static readonly Dictionary<ELnLogLevel, string> LevelStrings = new Dictionary<ELnLogLevel, string>
            {
                { ELnLogLevel.Major, "MAJOR" },
                { ELnLogLevel.Minor, "MINOR" },
                { ELnLogLevel.Info, "INFO" },
                { ELnLogLevel.Debug, "DEBUG" },
                { ELnLogLevel.Detail, "DETAIL" }
            };
        }
    }
}
