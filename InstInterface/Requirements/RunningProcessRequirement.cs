/*
 * Checks that no running process has the configured name, and stores the result in the inherited
 * isAvailable flag.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace InstInterface.Requirements
{
    public class RunningProcessRequirement : ProductRequirement
    {
        public string ProcessName { get; set; }

        public override string Name
        {
            get { return string.Format("璇ョ郴缁熺殑绋嬪簭\"{0}\"", ProcessName); }
        }

        public override void Define()
        {
            try
            {
                // True only when every process has an empty name or one not equal to ProcessName,
                // ignoring case; with no processes it is true.
                isAvailable = Process.GetProcesses().All(f => string.IsNullOrEmpty(f.ProcessName) || !string.Equals(f.ProcessName, ProcessName, StringComparison.InvariantCultureIgnoreCase));
                Logger.Write("鏃犳硶纭鍐呭缁忎笉瀛樺湪" + Name + "寤虹珛浜嗕緷璧栧叧绯伙細" + isAvailable);
            }
            catch (Exception exc)
            {
                // If listing processes fails, isAvailable keeps its earlier value and the
                // exception is logged as a warning.
                Logger.Write("鏃犳硶纭鍐呭缁忎笉瀛樺湪" + Name + "寤虹珛浜嗕緷璧栧叧绯伙細" + exc, Logger.MessageStatus.Warning);
            }
        }
    }
}
