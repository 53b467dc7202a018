/*
 * Removes the DEBUG symbol for this file only, so DEBUG-conditional code here is compiled out even
 * in debug builds.
 */
#undef DEBUG

using System;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.XtraEditors;

internal static class AppLauncher
{
    #region static methods

	/// <summary>
	/// Each call builds a fresh wizard form rather than reusing one.
	/// </summary>
	public static Form GetForm()
	{
		return new InstHost.InstallerWizardForm();
	}

	public static void ShowMessageBox(string message)
	{
		// Shows the message as an error dialog with only an OK button.
		XtraMessageBox.Show(message, 
			@"System Requirements", 
			MessageBoxButtons.OK, 
			MessageBoxIcon.Error);
	}

	public static void InitRequirementsCheck()
	{
		var osReq = new InstInterface.Requirements.MinOSVersionRequirement();
		osReq.Version = InstInterface.Requirements.MinOSVersionRequirement.OSNamesEnum.Windows2000;
		osReq.Define();

		if (!osReq.IsAvailable)
		{
			SkinManager.EnableFormSkins();
			OfficeSkins.Register();
		}
	}

    #endregion
}
