/*
 * Phone or mobile wizard step built on PanelCommon. Show picks the work type and the instruction
 * text. StartProcess runs the base work and then shows the work item's short code, enabling the
 * response box according to TxtIsEnabled. ValidateInput passes the trimmed response to the shared
 * validation, and UpdateSession hands over to UpdateActivation.
 */
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Shows the short code of the work item and takes the response code of a phone or mobile
    /// transaction.
    /// </summary>
    internal class PanelShortCode : PanelCommon
    {
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelInstruct;
        private Label labelShortCode;
        private TextBox textShortCode;
        private Label labelResponse;
        private TextBox textResponse;

        public PanelShortCode()
        {
            InitializeComponent();
        }

        public override ErrorState Show(SessionData data)
        {
            base.Show(data);
            ActivationMode = data.Method;
            // Activations and the complete-update dialog use a fixed work type. Other cases get it
            // from UpdateWorkType.
            if (data.Task == UtilityTask.Activate || data.CurrentDialogId == DialogId.CompleteUpdate)
            {
                workType = ActBrickDotNetWrapper.EnumShortCodeActionType.ActivateNewAccumulatdServLicense;
            }
            else
            {
                UpdateWorkType(data);
            }
            // Update and Return have their own instructions; every other task gets the activation
            // text.
            labelInstruct.Text = data.Task == UtilityTask.Update ? Resources.CompleteUpdateByPhone
                : data.Task == UtilityTask.Return ? Resources.CompleteReturnByPhone : Resources.CompleteActivateByPhone;
            UpdateStatusBackButton(data);
            return ErrorState.Success;
        }

        public override void StartProcess()
        {
            base.StartProcess();
            // The short code is read only after base.StartProcess has run.
            textShortCode.Text = workItem.ShortCode;
            textResponse.Enabled = TxtIsEnabled;
        }

        public override ErrorState ValidateInput()
        {
            // Surrounding spaces are dropped before the shared validation sees the response.
            TxtContent = textResponse.Text.Trim();
            return ValidateActivationInput();
        }

        public override ErrorState UpdateSession(SessionData data)
        {
            return UpdateActivation(data);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelInstruct = new Label();
            this.labelShortCode = new Label();
            this.textShortCode = new TextBox();
            this.labelResponse = new Label();
            this.textResponse = new TextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Padding = new Padding(20);
            this.tableLayoutPanel1.Controls.Add(this.labelInstruct, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelShortCode, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textShortCode, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelResponse, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.textResponse, 0, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.labelInstruct.AutoSize = true;
            this.labelInstruct.Name = "labelInstruct";
            this.labelShortCode.AutoSize = true;
            this.labelShortCode.Name = "labelShortCode";
            this.labelShortCode.Text = Resources.ShortCodeRequest;
            this.textShortCode.Dock = DockStyle.Fill;
            this.textShortCode.Name = "textShortCode";
            this.textShortCode.ReadOnly = true;
            this.labelResponse.AutoSize = true;
            this.labelResponse.Name = "labelResponse";
            this.labelResponse.Text = Resources.ShortCodeSpellingHelp;
            this.textResponse.Dock = DockStyle.Fill;
            this.textResponse.Name = "textResponse";
            this.textResponse.TextChanged += (sender, e) => RaiseEnableEvent(textResponse.Text.Trim().Length > 0);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelShortCode";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
