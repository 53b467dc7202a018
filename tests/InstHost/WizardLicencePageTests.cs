/*
 * Puts a live wizard straight onto its support page, signs in with test values and checks that
 * after the refusal box the page stays, Next stays off and no licence is held.
 */
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraWizard;
using InstInterface;
using SupportLib;
using Xunit;

namespace Tests.InstHostWizard
{
    public class WizardLicencePageTests
    {
        /// <summary>
        /// Depth-first search that returns the first control of type T in child order, or null.
        /// </summary>
        private static T Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void LicencePageKeepsNextOffWhenTheServerRefusesTheSignIn()
        {
            using (var w = new WizardDriver())
            {
                var product = w.Get<IProductInstallInstruction>("loadedProduct");
                // Sets currentProduct to the loaded product, then builds the support page; the
                // call must return the form's supportPage.
                typeof(global::InstHost.InstallerWizardForm).GetField("currentProduct", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w.Form, product);
                var page = (BaseWizardPage)typeof(global::InstHost.InstallerWizardForm)
                    .GetMethod("configureSupportPage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w.Form, null);
                Assert.Same(w.Get<BaseWizardPage>("supportPage"), page);
                w.Wizard.SelectedPage = page;
                var support = w.Get<MainSupportControl>("supportControl");

                AuthorizationControl signIn = null;
                // The sign-in control appears inside the support control later, so the test waits
                // up to two minutes for it.
                Assert.True(w.WaitFor(() => (signIn = Find<AuthorizationControl>(support)) != null, 120));
                signIn.Login = "someone@example.org";
                signIn.Password = "secret";
                // Clicks the first button found inside the sign-in control.
                Find<SimpleButton>(signIn).PerformClick();
                // Waits up to three minutes for any box, then pumps so the page can react to the
                // refusal.
                Assert.True(w.WaitFor(() => w.Boxes.Count > 0, 180), "the refusal was not shown");
                w.Pump(500);

                Assert.True(w.At("supportPage"));
                Assert.False(page.AllowNext);
                Assert.Null(support.ProductLicense);
            }
        }
    }
}
