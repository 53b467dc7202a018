using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using NLog;

namespace Global.SpecialForms
{
    /// <summary>
    /// MessageBox с принуждением к закрытию
    /// </summary>
    public abstract class MessageBoxAndKill
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// All ShowError calls go through one lock, so only one fatal dialog is handled at a time.
        /// </summary>
        private static readonly object Blocker = new object();
        private static System.Threading.Timer _killTimer;
        /// <summary>
        /// Отобразить сообщение об ошибке и убить программу
        /// </summary>
        /// <param name="parent">Родительская форма</param>
        /// <param name="caption">Заголовок сообщения</param>
        /// <param name="message">Текст сообщения</param>
        /// <param name="time">Время, через которое программа принуждается к закрытию (0 - не принуждается, можно вручную закрыть)</param>
        public static void ShowError(Form parent, string caption, string message, int time = 30*1000)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(Blocker, ref lockTaken);
                try
                {
                    if (time > 0)
                    {
                        // The timer is kept in a field, so it is not collected before it fires. It
                        // is set to fire once, after time milliseconds.
                        _killTimer = new System.Threading.Timer((state) =>
                        {
                            Kill();
                        });
                        _killTimer.Change(time, Timeout.Infinite); // запускаем один раз
                    }
                    if (parent != null)
                        parent.Invoke(new MethodInvoker(() => XtraMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error)));
                    else
                        XtraMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception ex)
                {
                    Log.Debug(ex);
                }
                finally
                {
                    Kill();
                }
            }
            finally
            {
                if (lockTaken) Monitor.Exit(Blocker);
            }
        }

        private static void Kill()
        {
            Log.Debug("Kill program");
            // Logs are flushed first, because Process.Kill ends the process at once and runs no
            // finally blocks or shutdown handlers.
            LogManager.Flush();
            // Kill от которого не спасут:
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
