// Stand-in for the maker's native calls behind pclibCS.External.Externals. ComputeHash is MD5 in
// lower-case hex. IsValidSignedFile always answers false: there is no key, so no licence file
// passes. The logs are in this stand-in's own plain text format, not the native one: a log file
// holds one message a line, "yyyy-MM-dd HH:mm:ss.fff<TAB>level<TAB>group id<TAB>text" (level 0 is
// Major ... 4 Detail), and the messages file (ln_log_messages.ini, shipped) names the log groups, one a line from group 0 on.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace pclibCS.External
{
    public static class Externals
    {
        public static string ComputeHash(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        public static bool IsValidSignedFile(string fileName)
        {
            return false;
        }

        /// <summary>
        /// The messages of a log file; null when it can't be read.
        /// </summary>
        public static LnLogMsg[] DecodeLogFromFile(string logFile, string fmtIniFile)
        {
            try
            {
                return File.ReadAllLines(logFile).Select(line => line.Split('\t', 4)).Select(f => new LnLogMsg
                {
                    Timestamp = DateTime.ParseExact(f[0], "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                    Level = byte.Parse(f[1]),
                    GroupId = byte.Parse(f[2]),
                    BodyString = f[3]
                }).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The names of the log groups; null when the messages file can't be read.
        /// </summary>
        public static string[] GetLogGroupIdNames(string fmtIniFile)
        {
            try
            {
                return File.ReadAllLines(fmtIniFile);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
