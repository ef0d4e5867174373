using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Helper class for allowing only numbers to be enter in the textbox controls.
    /// </summary>
    public static class KeyPressHelperClass
    {
        /// <summary>
        /// Returns the final Handled flag, where true suppresses the key. Backspace (8) and other
        /// control characters are let through.
        /// </summary>
        public static bool ActionKeyPress(KeyPressEventArgs e)
        {
            if (char.IsDigit(e.KeyChar))
            {
                // For digits, Handled keeps whatever value the event already had.
                return e.Handled;
            }

            if (e.KeyChar == 8 || char.IsControl(e.KeyChar))
            {
                e.Handled = false;
                return e.Handled;
            }

            // Other characters are not allowed.
            e.Handled = true;
            return e.Handled;
        }
    }
}
