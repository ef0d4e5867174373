/*
 * Wizard step that offers one radio button per allowed activation method and writes the checked
 * one into the session. Show builds the buttons from the session's allowed methods and decides
 * whether Next starts enabled. UpdateSession later reads the method back from the checked button's
 * Tag. The header follows the session's task and stays empty until Show has stored the session.
 */
using System.ComponentModel;
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Lets the user choose how to reach the licence server.
    /// </summary>
    internal class PanelMethod : BasePanel
    {
        private SessionData session;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelInstruct;

        public PanelMethod()
        {
            InitializeComponent();
        }

        public override string DialogHeader
        {
            get
            {
                // Before Show runs, no session exists, so the header is empty.
                if (session == null)
                {
                    return string.Empty;
                }
                switch (session.Task)
                {
                    case UtilityTask.Return:
                        return Resources.DialogCaptionMethodReturn;
                    case UtilityTask.Repair:
                        return Resources.DialogCaptionMethodRepair;
                    case UtilityTask.Update:
                        return Resources.DialogCaptionMethodUpdate;
                    // Activate and every other task share the activation caption.
                    default:
                        return Resources.DialogCaptionMethodActivate;
                }
            }
        }

        public override ErrorState Show(SessionData data)
        {
            session = data;
            Dock = DockStyle.Fill;
            BringToFront();
            Visible = true;
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(ActivationMethod));
            // Buttons follow the order of MethodsAllowed.
            foreach (ActivationMethod method in data.MethodsAllowed)
            {
                // The web needs a connection to the licence server, unless it is the only method allowed.
                if (method == ActivationMethod.ByWeb && data.MethodsAllowed.Count > 1 && (!data.IsConnected || Settings.User.ForceOfflineMethods))
                {
                    continue;
                }
                // Starts checked when it matches the session's method or is the only method
                // allowed. For example, ByWeb alone while offline is still shown and checked,
                // because the skip needs more than one method.
                RadioButton radio = new RadioButton
                {
                    Text = converter.ConvertToString(method),
                    Tag = method,
                    AutoSize = true,
                    Checked = method == data.Method || data.MethodsAllowed.Count == 1
                };
                // Any change of a button enables Next.
                radio.CheckedChanged += (sender, e) => RaiseEnableEvent(true);
                tableLayoutPanel1.Controls.Add(radio);
            }
            // Next starts enabled when only one method exists or the session's current method is
            // among those allowed.
            RaiseEnableEvent(data.MethodsAllowed.Count == 1 || data.MethodsAllowed.Contains(data.Method));
            return ErrorState.Success;
        }

        public override ErrorState UpdateSession(SessionData data)
        {
            // The first checked radio wins; the label is passed over by the type test. With
            // nothing checked, InvalidInput is returned and Method is left unchanged.
            foreach (Control control in tableLayoutPanel1.Controls)
            {
                if (control is RadioButton radio && radio.Checked)
                {
                    data.Method = (ActivationMethod)radio.Tag;
                    return ErrorState.Success;
                }
            }
            return ErrorState.InvalidInput;
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelInstruct = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Padding = new Padding(20);
            this.tableLayoutPanel1.Controls.Add(this.labelInstruct);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.labelInstruct.AutoSize = true;
            this.labelInstruct.Name = "labelInstruct";
            this.labelInstruct.Text = Resources.LabelSelectMethod;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelMethod";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
