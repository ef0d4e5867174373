/*
 * Builds a dialog in code from a label and an OK/Cancel pair. The label joins four resource
 * strings with blank lines between them. Each button's DialogResult closes the dialog with that
 * result. Enter and Escape map to OK and Cancel through AcceptButton and CancelButton.
 */
using System.Drawing;
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Warns that the clock of this machine is not in sync; OK opens the date and time settings.
    /// </summary>
    public class TimeNonSyncDialog : Form
    {
        public TimeNonSyncDialog()
        {
            Label text = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
                Text = string.Join("\n\n", Resources.IncorrectTimeHeader, Resources.IncorrectTimeBody, Resources.IncorrectTimeBody2, Resources.IncorrectTimeFooter)
            };
            Button ok = new Button { Text = Resources.ButtonOk, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = Resources.ButtonCancel, DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };
            // With right-to-left flow, Cancel, added first, sits at the right edge with OK to its
            // left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            // The fill label is added before the bottom panel, so the panel claims its strip first
            // and the text does not run under the buttons.
            Controls.Add(text);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(420, 260);
            MaximizeBox = false;
            MinimizeBox = false;
        }
    }
}
