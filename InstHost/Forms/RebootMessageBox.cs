using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace InstHost.Forms
{
    internal static class RebootMessageBox
    {
        /// <summary>
        /// Asks whether to restart the computer now; Yes means restart.
        /// </summary>
        public static DialogResult Show()
        {
            return XtraMessageBox.Show("The computer must be restarted to finish installing the required software. Restart now?",
                "Restart", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
