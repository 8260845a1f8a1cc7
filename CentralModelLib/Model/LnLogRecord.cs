/*
 * Wraps a LnLogMsg for display and exposes its timestamp, level, group id and body text as
 * read-only properties. Each property reads the wrapped message on every access.
 */
using System;
using pclibCS.External;

namespace CentralModelLib.Model
{
    public class LnLogRecord
    {
        LnLogMsg _rec;

        public DateTime TimeProp
        {
            get
            {
                return _rec.Timestamp;
            }
        }

        public ELnLogLevel LevelProp
        {
            get
            {
                // The raw level value is cast to ELnLogLevel.
                return (ELnLogLevel)_rec.Level;
            }
        }

        public byte GroupIdProp
        {
            get
            {
                return _rec.GroupId;
            }
        }

        public string MessageProp
        {
            get
            {
                return _rec.BodyString;
            }
        }

        public LnLogRecord(LnLogMsg logRecord)
        {
            // A null record throws ArgumentNullException at once, so the properties never read a
            // null message.
            if (logRecord == null)
            {
                throw new ArgumentNullException("logRecord");
            }

            _rec = logRecord;
        }
    }
}
