/*
 * Event arguments carrying a single log entry as AssociatedRecord.
 */
using System;
using System.Reflection;

namespace CyneRex.LogLibrary
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class LogRecordEventArgs : EventArgs
    {
        public InternalErrorStruct AssociatedRecord { get; set; }
    }
}
