/*
 * Reuses CalleFen's wizard control in this namespace, adding no members.
 */
namespace InstHost
{
    public class MyWizardControl : CalleFen.MyWizardControl
    {
    }
}
