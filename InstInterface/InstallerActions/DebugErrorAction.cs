/*
 * Reports resource string 5824 as an install error through the Processor and always returns false,
 * so this step fails; Undo does nothing.
 */
using System.Text;

namespace InstInterface.InstallerActions
{
    public class DebugErrorAction : InstallerAction
    {
        public override string Name
        {
            get { return ResourceService.I.GetString(5824); }
        }

        public override bool Do()
        {
            Processor.InstallProcessError(ResourceService.I.GetString(5824));

            return false;
        }

        public override void Undo()
        {
        }
    }
}
