/*
 * Static installer helpers that share no state: one creates the wizard form, one shows an error
 * box, and one checks a minimum OS requirement to decide whether to enable DevExpress form skins.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using InstInterface.Requirements;

namespace Setup
{
    static class InstallerHelpers
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        #region Methods
        public static Form CreateWizardForm()
        {
            return new InstHost.InstallerWizardForm();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public static void ShowErrorMessage(string message)
        {
            // The caption comes from HiddenStrings by index, and the box has only an OK button and
            // an error icon.
            XtraMessageBox.Show(message, HiddenStrings.Get(1214), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        public static void RunSetupSteps()
        {
         	var os = new MinOSVersionRequirement();
			 os.Version = MinOSVersionRequirement.OSNamesEnum.WindowsVista;
			 os.Define();
			 // Skins are enabled and the Office skins registered only when the Vista requirement
			 // reports unavailable; otherwise the method does nothing.
			 if(!os.IsAvailable)
			 {
			 DevExpress.Skins.SkinManager.EnableFormSkins();
			 DevExpress.UserSkins.OfficeSkins.Register();
			 }
        }
        #endregion
    }    
}
