/*
 * Shows a dialog with a header title, a short text line and a read-only rich text box holding RTF
 * instructions, and lets the user print those instructions. The constructor first builds the
 * controls through InitializeComponent. It then sets the button labels, captions and icon from
 * resources, and loads the RTF that Settings.Tool.GetRTFFile returns for the instruction argument.
 * The Print button hands the rich text box to UtilityPrinter.
 */
using System;
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// DisplaySupport is a form to display an RTF instruction text that can be printed.
    /// </summary>
    public class DisplaySupport : Form
    {
        private System.ComponentModel.IContainer components;
        private WizardHeader Header;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.RichTextBox Instruction;
        private System.Windows.Forms.Button buttonPrint;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelText;

        /// <summary>
        ///     Initializes a new instance of the <see cref="DisplaySupport" /> class.
        /// </summary>
        public DisplaySupport(string caption, string title, string text, string instruction)
        {
            // Must come first: it creates every control the following lines assign to, so without
            // it they would throw NullReferenceException.
            InitializeComponent();

            buttonOK.Text = Resources.ButtonOk;
            buttonPrint.Text = Resources.ButtonPrint;

            Text = caption;
            Header.Caption = title;
            labelText.Text = text;

            Icon = Resources.FloatingLicenseManagerIcon;
            Text = Resources.ToolNameServer;

            Instruction.Rtf = Settings.Tool.GetRTFFile(instruction);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonPrint_Click(object sender, EventArgs e)
        {
            // The using block disposes the printer as soon as StartPrint returns.
            using (UtilityPrinter utilityPrinter = new UtilityPrinter(Instruction))
            {
                utilityPrinter.StartPrint();
            }
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call (disposing true), not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources
                = new System.ComponentModel.ComponentResourceManager(typeof(DisplaySupport));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.Instruction = new System.Windows.Forms.RichTextBox();
            this.buttonPrint = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelText = new System.Windows.Forms.Label();
            this.Header = new JaldeMex.LicenseManager.Utility.WizardHeader();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.Instruction, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonPrint, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.buttonOK, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelText, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.SetColumnSpan(this.Instruction, 3);
            // 
            // Instruction
            // 
            resources.ApplyResources(this.Instruction, "Instruction");
            this.Instruction.Name = "Instruction";
            this.Instruction.ReadOnly = true;
            // 
            // buttonPrint
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.UseVisualStyleBackColor = true;
            this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // labelText
            // 
            resources.ApplyResources(this.labelText, "labelText");
            this.tableLayoutPanel1.SetColumnSpan(this.labelText, 3);
            this.labelText.Name = "labelText";
            // 
            // Header
            // 
            this.Header.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.Header.Caption = "Caption will be shown here";
            resources.ApplyResources(this.Header, "Header");
            this.Header.Name = "Header";
            this.Header.Picture = ((System.Drawing.Image)(resources.GetObject("Header.Picture")));
            // 
            // DisplaySupport
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.Header);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DisplaySupport";
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
