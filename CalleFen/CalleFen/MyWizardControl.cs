/*
 * Subclasses the DevExpress wizard control and overrides how its view info is created.
 */
using DevExpress.XtraWizard;


namespace CalleFen
{

	public class MyWizardControl : WizardControl
	{
		protected override WizardViewInfo CreateViewInfo()
		{
			return null;
		}
	}
}
