/*
 * Shows message boxes through MessageBox.Show, with Resources.ToolNameServer as the caption of
 * every box. The shorter overloads fill in a single OK button and the first default button.
 * ShowMessageBox also passes no owner window.
 */
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Message boxes captioned with the tool's name.
    /// </summary>
    public static class UtilityMessage
    {
        public static DialogResult Show(IWin32Window owner, string text, MessageBoxIcon icon)
        {
            return Show(owner, text, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(IWin32Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(owner, text, Resources.ToolNameServer, buttons, icon, defaultButton);
        }

        public static DialogResult ShowMessageBox(string text, MessageBoxIcon icon)
        {
            return Show(null, text, icon);
        }
    }
}
