// Stand-in for the maker's script compiler: the script versions it supports, the notifications
// the scripts know, and a compile that only checks that both XML inputs parse and writes each
// input unchanged as its "compiled" output.
using System;
using System.IO;
using System.Xml.Linq;
using luaLibCS.Generated.Enums;

namespace luaLibCS
{
    public static class External
    {
        /// <summary>
        /// A notification the scripts know since version.
        /// </summary>
        public class NotifDef
        {
            public string name;
            public int code;
            public int version;
        }

        /// <summary>
        /// An action the scripts know since version.
        /// </summary>
        public class ActionDef
        {
            public string name;
            public int version;
        }

        private static readonly NotifDef[] _notifications =
        {
            new NotifDef { name = nameof(NotificationType.AlarmCall), code = (int)NotificationType.AlarmCall, version = 1 },
            new NotifDef { name = nameof(NotificationType.CheckingCallFailed), code = (int)NotificationType.CheckingCallFailed, version = 1 },
            new NotifDef { name = nameof(NotificationType.PowerFailure), code = (int)NotificationType.PowerFailure, version = 2 }
        };

        /// <summary>
        /// The newest script version this compiler writes.
        /// </summary>
        public static int GetScriptVersion()
        {
            return 2;
        }

        /// <summary>
        /// The script version every unit supports.
        /// </summary>
        public static int GetScriptBaseVersion()
        {
            return 1;
        }

        public static NotifDef[] GetNotifications()
        {
            return _notifications;
        }

        /// <summary>
        /// Compiles the IO and notification settings (XML files) into their scripts; false, with
        /// the reason in error, when an input does not parse.
        /// </summary>
        public static bool Compile(string ioXml, string ioLucOut, string notifXml, string notifLucOut, ref string error)
        {
            try
            {
                XDocument.Load(ioXml);
                XDocument.Load(notifXml);
                File.Copy(ioXml, ioLucOut, true);
                File.Copy(notifXml, notifLucOut, true);
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
    }
}

namespace luaLibCS.Generated.Enums
{
    public enum NotificationType
    {
        Invalid,
        AlarmCall,
        CheckingCallFailed,
        PowerFailure
    }

    public enum StatusCallEvent
    {
    }

    public enum SysTextType
    {
    }
}
