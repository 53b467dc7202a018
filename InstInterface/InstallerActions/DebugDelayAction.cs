using System.Threading;
using InstResources;
using Resources;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Creates the Debugging delay action
    /// </summary>
    public class DebugDelayAction : InstallerAction
    {
        // Define the action name
        public override string Name
        {
            get { return Strings.DebugDelayAction; }
        }

        /// <summary>
        /// Blocks the installer thread for 30000 ms (30 seconds), leaving time to attach a
        /// debugger.
        /// </summary>
        public override bool Do()
        {
            // Delay 30s
            Thread.Sleep(30000);
            return true;
        }

        /// <summary>
        /// There is nothing to reverse, since Do changes no state.
        /// </summary>
        public override void Undo()
        {
            return;
        }
    }
}
