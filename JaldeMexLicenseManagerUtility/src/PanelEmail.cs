/*
 * Wizard step that asks for the user's mail address. Show loads the stored address into the text
 * box, ValidateInput lets the session judge the typed text, and UpdateSession writes the text back
 * trimmed. Next is enabled only while the box holds non-blank text.
 */
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Asks the user's mail address for a phone activation.
    /// </summary>
    internal class PanelEmail : BasePanel
    {
        private SessionData session;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelAsk;
        private TextBox textMail;
        private Label labelHint;

        public PanelEmail()
        {
            InitializeComponent();
        }

        public override string DialogHeader
        {
            get { return Resources.DialogCaptionMail; }
        }

        public override ErrorState Show(SessionData data)
        {
            session = data;
            Dock = DockStyle.Fill;
            BringToFront();
            Visible = true;
            textMail.Text = data.MailAddressUser;
            return ErrorState.Success;
        }

        public override ErrorState ValidateInput()
        {
            // Needs Show to have run first, since the session is stored only there. The text is
            // passed untrimmed.
            return session.CheckValidityOfEmailAddress(textMail.Text);
        }

        public override ErrorState UpdateSession(SessionData data)
        {
            // Leading and trailing spaces are removed only when the address is stored.
            data.MailAddressUser = textMail.Text.Trim();
            return ErrorState.Success;
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelAsk = new Label();
            this.textMail = new TextBox();
            this.labelHint = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Padding = new Padding(20);
            this.tableLayoutPanel1.Controls.Add(this.labelAsk, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textMail, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelHint, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.labelAsk.AutoSize = true;
            this.labelAsk.Name = "labelAsk";
            this.labelAsk.Text = Resources.LabelAskMail;
            this.textMail.Dock = DockStyle.Fill;
            this.textMail.Name = "textMail";
            this.textMail.TextChanged += (sender, e) => RaiseEnableEvent(textMail.Text.Trim().Length > 0);
            this.labelHint.AutoSize = true;
            this.labelHint.Name = "labelHint";
            this.labelHint.Text = Resources.MailAddressHint;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelEmail";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
