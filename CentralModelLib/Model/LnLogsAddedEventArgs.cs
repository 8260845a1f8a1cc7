/*
 * Carries a list of newly added log records to event handlers; the list is stored as given.
 */
using System;
using System.Collections.Generic;

namespace CentralModelLib.Model
{
    public class LnLogsAddedEventArgs : EventArgs
    {
        public LnLogsAddedEventArgs(List<LnLogRecord> newLnLogs)
        {
            NewLnLogs = newLnLogs;
        }

        public List<LnLogRecord> NewLnLogs { get; private set; }      
    }
}
