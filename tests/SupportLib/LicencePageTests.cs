/*
 * Drives the licence page end to end against the licence server the tests start. Each sign-in test
 * runs the page on its own STA thread, answers message boxes as they appear, and then checks the
 * recorded messages, the licence the page ends with, and whether credentials reached the registry.
 * A manufacturer name unique to each test instance keeps registry lookups apart. The last test
 * calls the user-area helpers directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Global;
using InstInterface;
using SupportLib;
using SupportLib.Services;
using Utils = SupportLib.Utils;
using Xunit;

namespace Tests.SupportLib
{
    public class LicencePageTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test reads its own registry path.
        /// </summary>
        private readonly string _manufacturer = "SupportLibTests" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// What one page run saw: caption and text of each message box, whether the logged-in
        /// control ever appeared, and the page's licence when the form closed.
        /// </summary>
        private class PageRun
        {
            public readonly List<string> Messages = new List<string>();
            public bool LoggedInShown;
            public ILicense License;
        }

        /// <summary>
        /// Depth-first search of the control tree. Returns the first control of type T, or null
        /// when there is none.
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

        /// <summary>
        /// Opens the licence page in a small form, answers each message box it shows (noting caption
        /// and text), fills the sign-in control once it appears and presses its button, and closes the
        /// form when the page is back on that control after a message.
        /// </summary>
        private static PageRun SignInOnThePage(IProductInstallInstruction product, bool demo, Action<Control> enter)
        {
            var run = new PageRun();
            Exception failure = null;
            // WinForms needs an STA thread running its own message loop. An exception is kept and
            // asserted after Join, so it fails the test rather than ending the thread silently.
            var ui = new Thread(() =>
            {
                try
                {
                    using (var form = new Form { ClientSize = new Size(405, 268) })
                    using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
                    {
                        var page = new MainSupportControl { Dock = DockStyle.Fill };
                        form.Controls.Add(page);
                        // Closing through BeginInvoke is asynchronous, so a box can still be open
                        // on the next tick; this set stops it being recorded twice.
                        var answered = new HashSet<Form>();
                        int step = 0, messagesAtClick = 0;
                        // A page that never reaches the expected state still ends the run after 90
                        // seconds.
                        DateTime deadline = DateTime.Now.AddSeconds(90);
                        timer.Tick += (s, e) =>
                        {
                            foreach (Form open in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                            {
                                // Only forms with a private msgbox_text field count as message
                                // boxes; all others, the test form included, are skipped.
                                FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                if (text == null || !answered.Add(open))
                                    continue;
                                run.Messages.Add(open.Text + ": " + text.GetValue(open));
                                open.BeginInvoke(new MethodInvoker(open.Close));
                            }

                            run.LoggedInShown |= Find<LoggedInControl>(page) != null;
                            Control signIn = demo ? (Control)Find<DemoAuthorizationControl>(page) : Find<AuthorizationControl>(page);
                            if (step == 0 && signIn != null)
                            {
                                enter(signIn);
                                // Counting messages at the click makes step 1 wait for a message
                                // raised after this sign-in.
                                messagesAtClick = run.Messages.Count;
                                step = 1;
                                Find<SimpleButton>(signIn).PerformClick();
                            }
                            else if ((step == 1 && signIn != null && run.Messages.Count > messagesAtClick) || DateTime.Now > deadline)
                            {
                                // The licence is read while the page still exists. Closing the
                                // form ends Application.Run.
                                run.License = page.ProductLicense;
                                form.Close();
                            }
                        };
                        // Init runs once the form is shown, when its handle exists, and the
                        // polling timer starts with it.
                        form.Shown += (s, e) =>
                        {
                            page.Init(product, demo);
                            timer.Start();
                        };
                        Application.Run(form);
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            Assert.Null(failure);
            return run;
        }

        /// <summary>
        /// True if a login and hash were saved in the registry for this manufacturer, locale RU and
        /// product name.
        /// </summary>
        private bool CredentialsStored(TestProduct product)
        {
            string login = null, hash = null;
            return UserAuthInfo.GetAuthInfoFromRegistry(_manufacturer, "RU", product.ProductDescription.Name, ref login, ref hash);
        }

        [Fact]
        public void SignInIsRefused()
        {
            var product = new TestProduct(_manufacturer, "GallaNo Demo", "2.6.2.0", Path.GetTempPath());

            PageRun run = SignInOnThePage(product, false, control =>
            {
                var signIn = (AuthorizationControl)control;
                signIn.Login = "someone@example.org";
                signIn.Password = "secret";
            });

            // The caption, then the text Utils.ToMessage gives for ErrCode.NoSuchUser.
            Assert.Contains("Proxifier: Неверное имя пользователя или пароль", run.Messages);
            Assert.False(run.LoggedInShown);
            Assert.Null(run.License);
            Assert.False(CredentialsStored(product));

            // Disposing a SelectSaleControl must take its handler off the static
            // InstallerService.OnCommand event. The check reads the private event field and fails
            // on any handler whose target is a disposed control.
            new SelectSaleControl().Dispose();
            var handlers = (Delegate)typeof(InstallerService).GetField("OnCommand", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(handlers == null ? new Delegate[0] : handlers.GetInvocationList(), d => d.Target is Control && ((Control)d.Target).IsDisposed);
        }

        [Fact]
        public void DemoRegistrationIsRefused()
        {
            var product = new TestProduct(_manufacturer, "GallaNo Demo", "2.6.2.0", Path.GetTempPath());

            PageRun run = SignInOnThePage(product, true, control =>
            {
                var demo = (DemoAuthorizationControl)control;
                // The demo control opens in registration mode, so only a login is entered.
                Assert.False(demo.IsLoginMode);
                demo.Login = "someone@example.org";
            });

            Assert.Contains("Proxifier: Неизвестная ошибка", run.Messages);
            Assert.False(run.LoggedInShown);
            Assert.Null(run.License);
            Assert.False(CredentialsStored(product));
        }

        [Fact]
        public void ActivationHelperCallsAreRefused()
        {
            var product = new TestProduct(_manufacturer, "GallaNo Demo", "2.6.2.0", Path.GetTempPath());
            string hash = Utils.HashString("secret");
            ErrCode errCode;

            // For an unknown user, IsUserExists reports NoSuchUser, and GetSalesForUser returns
            // null with ErrorRequest.
            Assert.False(UserAreaFunctions.Instance.IsUserExists("someone@example.org", hash, out errCode));
            Assert.Equal(ErrCode.NoSuchUser, errCode);

            Assert.Null(UserAreaFunctions.Instance.GetSalesForUser("someone@example.org", hash, product.ProductDescription, out errCode));
            Assert.Equal(ErrCode.ErrorRequest, errCode);
        }
    }
}
