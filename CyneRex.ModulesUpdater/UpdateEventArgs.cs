/*
 * Event argument types for module updates: the list of changed files after a successful update, a
 * timestamped and typed log message, and a single module's info.
 */
using System;
using System.Collections.Generic;

namespace CyneRex.ModulesUpdater
{
    public class SuccessUpdateEventArgs : EventArgs
    {
        public List<string> AffectedFiles { get; set; }
    }

    public class UpdateLogEntryEventArgs : EventArgs
    {
        public DateTime TimeStamp { get; set; }
        public LogMessageType MessageType { get; set; }

        public string Message { get; set; }
    }

    public class ModuleInfoEventArgs : EventArgs

    {
        public ModulesInfo.ModuleInfo Module { get; set; }

    }
}
