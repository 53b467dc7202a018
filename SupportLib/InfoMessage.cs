/*
 * Shows a modal DevExpress message box with one OK button. The text is given directly or comes
 * from an ErrCode through Utils.ToMessage.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace SupportLib
{
    public static class InfoMessage
    {
        public static void Show(ErrCode errCode, string caption, MessageBoxIcon icon)
        {
            Show(Utils.ToMessage(errCode), caption, icon);
        }

        public static void Show(string text, string caption, MessageBoxIcon icon)
        {
            XtraMessageBox.Show(text, caption, MessageBoxButtons.OK, icon);
        }
    }
}
