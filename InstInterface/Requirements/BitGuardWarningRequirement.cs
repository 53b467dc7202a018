/*
 * Scans running processes for one named "bg", ignoring case, and if found raises a warning asking
 * the user to close it from the tray; a successful scan marks the requirement available and logs
 * it, while an exception is logged as a warning instead.
 */
using System;
using System.Runtime.CompilerServices;

namespace InstInterface.Requirements
{
    public class BitGuardWarningRequirement : ProductRequirement
    {
        public override string Name { [MethodImpl(MethodImplOptions.NoInlining)] get { return "BitGuardWarningRequirement"; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Define()
        {
            try
            {
                var processes = DotNet4Replacement.Linq.ToList<System.Diagnostics.Process>(System.Diagnostics.Process.GetProcesses());
                // Empty process names are skipped, so ToLowerInvariant only runs on real names.
                var found = processes.Find(x => !string.IsNullOrEmpty(x.ProcessName) && x.ProcessName.ToLowerInvariant() == "bg");
                if (found != null)
                {
                    isWarning = true;
                    WarningText = "Откройте трей и закройте BitGuard.";
                }
                // Availability is set even when the warning fires, so the warning informs without
                // blocking.
                isAvailable = true;
                Logger.Write("Определение " + Name + " завершилось ошибкой " + isAvailable);
            }
            catch(Exception exp)
            {
                // When this path runs, isAvailable is not assigned and keeps its prior value.
                Logger.Write("Определение " + Name + " завершилось ошибкой " + exp, Logger.MessageStatus.Warning);
            }
        }
    }
}
