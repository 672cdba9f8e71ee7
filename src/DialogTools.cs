using System.Windows.Forms;

namespace Sysworx.Forms
{
    public static class DialogTools
    {
        /// <summary>
        /// Shows the message in a modal box, with a Cancel button beside OK when showCancel is set.
        /// </summary>
        public static DialogResult ShowAlertBox(string message, string caption, bool showCancel)
        {
            return MessageBox.Show(message, caption, showCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
