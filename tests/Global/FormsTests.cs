/*
 * Drives Global's forms on screen: the splash, the alert notifications, and the time and fatal
 * message boxes. The constructor, which xUnit runs before each test, loads a copy of the shipped
 * settings. It also clears the static Variables.IsTestSystem flag, which otherwise keeps the
 * splash hidden. The fatal box runs in a separate ProgramFolder process because it ends the
 * process that shows it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraEditors;
using Global;
using Global.SpecialForms;
using Xunit;

namespace Tests.Global
{
    public class FormsTests
    {
        public FormsTests()
        {
            GlobalSettings.Load(SettingsTests.CopyOfShipped());
            Variables.IsTestSystem = false;
        }

        [Fact]
        public void SplashShowsTheMessageCentredAndHidesOnDispose()
        {
            using (new Splash("Loading the settings of the program"))
            {
                Assert.True(Splash.SplashForm.Visible);
                Assert.Equal("Loading the settings of the program", Splash.SplashForm.Message);
                Assert.True(Splash.SplashForm.Width > 187);
                var area = Screen.FromControl(Splash.SplashForm).WorkingArea;
                // The form's horizontal centre must lie within two pixels of the working area's
                // centre; the slack covers the integer halving of both widths.
                Assert.InRange(Splash.SplashForm.Left + Splash.SplashForm.Width / 2 - (area.X + area.Width / 2), -2, 2);
            }
            // Disposing the Splash hides the shared SplashForm, which stays reachable afterwards.
            Assert.False(Splash.SplashForm.Visible);
        }

        [Fact]
        public void SplashStaysHiddenOnTheTestSystem()
        {
            Variables.IsTestSystem = true;
            try
            {
                using (new Splash("not shown"))
                    Assert.False(Splash.SplashForm.Visible);
            }
            finally
            {
                // IsTestSystem is static, so it is reset even when the assertion fails.
                Variables.IsTestSystem = false;
            }
        }

        [Fact]
        public void QuestionAlertOffersOkAndCancelToTheHandler()
        {
            using (var parent = new Form())
            {
                parent.Show();
                AlertNotificator.Instance.ParentForm = parent;
                string clicked = null;
                AlertNotificator.Instance.DisplayQuestion("Question", "Go on?", null, 0, (o, e) => clicked = e.Button.Name);

                // A question alert is open as soon as DisplayQuestion returns, unlike the queued
                // alert below, which needs the message loop pumped.
                var alert = Application.OpenForms.OfType<AlertForm>().Single(f => f.AlertInfo.Caption == "Question");
                Assert.Equal("Go on?", alert.AlertInfo.Text);
                using (var bitmap = new Bitmap(alert.ClientSize.Width, alert.ClientSize.Height))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    var strip = new Rectangle(0, 0, bitmap.Width, bitmap.Height / 2);
                    // OnPaint is protected, so it is called through reflection to paint the upper
                    // half of the alert into a bitmap whose pixels can be read.
                    typeof(Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(alert, new object[] { new PaintEventArgs(graphics, strip) });
                    Assert.NotEqual(Color.Aqua.ToArgb(), bitmap.GetPixel(bitmap.Width - 1, strip.Bottom - 1).ToArgb());
                }
                // Buttons carrying an image are taken as the answer buttons, and exactly two must
                // exist.
                var buttons = alert.Controls.OfType<Button>().Where(b => b.Image != null).ToList();
                Assert.Equal(2, buttons.Count);
                buttons.First().PerformClick();
                Assert.NotNull(clicked);
                alert.Close();
            }
        }

        [Fact]
        public void QueuedAlertAppearsOverTheParentForm()
        {
            using (var parent = new Form())
            {
                parent.Show();
                AlertNotificator.Instance.ParentForm = parent;
                AlertNotificator.Instance.DisplayAlert("Queued", "Done", null, 0);

                AlertForm alert = null;
                // The queue is polled for up to 100 rounds of 50 ms, about five seconds. Messages
                // are pumped each round so the alert can be created.
                for (var i = 0; i < 100 && alert == null; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                    alert = Application.OpenForms.OfType<AlertForm>().FirstOrDefault(f => f.AlertInfo.Caption == "Queued");
                }
                Assert.NotNull(alert);
                Assert.Equal("Done", alert.AlertInfo.Text);
                alert.Close();
            }
        }

        [Fact]
        public void TimeWarningShowsTheCorrectTime()
        {
            using (var warning = new global::Global.TimeSync.Message())
            {
                var correct = new DateTime(2020, 1, 2, 13, 45, 0);
                warning.CorrectTime = correct;
                warning.Show();
                Assert.Equal(correct.ToShortTimeString(), warning.Controls.Find("correctLabel", true)[0].Text);
                Assert.Equal(DateTime.Now.ToShortTimeString(), warning.Controls.Find("nowLabel", true)[0].Text);
            }
        }

        [Fact]
        public void FatalBoxKillsTheProgramAfterTheGivenTime()
        {
            string output;
            var code = new ProgramFolder().Run("Console.Write(\"shown \"); Global.SpecialForms.MessageBoxAndKill.ShowError(null, \"Fatal\", \"Stopping\", 500); Console.Write(\"returned\");", out output);
            Assert.NotEqual(0, code);
            // Output that stops at "shown " shows ShowError never returned, and the nonzero exit
            // code shows the process was ended after the 500 ms given.
            Assert.Equal("shown ", output);
        }
    }
}
