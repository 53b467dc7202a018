/*
 * Shows a shared splash window with a message while an instance lives and hides it on Dispose; on
 * a test system neither step runs. The window is created lazily and reused by every instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NLog;

namespace Global.SpecialForms
{
    public class Splash : IDisposable
    {
        private readonly static Lazy<SplashForm> _splashForm = new Lazy<SplashForm>(() => new SplashForm());
        public static SplashForm SplashForm => _splashForm.Value;

        private readonly static Lazy<SplashForm> _loadingForm = new Lazy<SplashForm>(() => new SplashForm());
        public static SplashForm LoadingForm => _loadingForm.Value;

        public Splash(string text, bool centerScreen = true, Point position = new Point())
        {
            if (Variables.IsTestSystem) return;

            LoadingForm.Hide();

            SplashForm.Message = text;
            SplashForm.Location = position;
            SplashForm.StartPosition = centerScreen ? FormStartPosition.CenterScreen : FormStartPosition.Manual;

            if (centerScreen)
            {
                try
                {
                    // Centers by hand in the working area of the form's screen, and Math.Max keeps
                    // the top-left corner inside it. An area width of 1920 and a form width of 400
                    // give X = 760. On failure the error is logged and the passed position stays.
                    var screen = Screen.FromControl(SplashForm);
                    var area = screen.WorkingArea;

                    SplashForm.Location = new Point
                    {
                        X = Math.Max(area.X, area.X + (area.Width - SplashForm.Width)/2),
                        Y = Math.Max(area.Y, area.Y + (area.Height - SplashForm.Height)/2)
                    };
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().DebugException("Unable to calculate location", ex);
                }
            }

            SplashForm.Show();
            // Lets the form paint before the caller continues its work on the same thread.
            Application.DoEvents();
        }

        public void Dispose()
        {
            if (Variables.IsTestSystem) return;
            SplashForm.Hide();
        }
    }
}
