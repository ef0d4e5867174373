/*
 * Loads the InstructionPhone.rtf document into a read-only rich text box and replaces the XXX, YYY
 * and VVV markers with the selected product's short code, name and version. It then fills its
 * parent and enables the host's navigation. DoPrint sends that same box to the shared print
 * routine.
 */
using JaldeMex.LicenseManager.Utility.Properties;
using System;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    internal class PanelInstructPhone : BasePanel, IPrintPanel
    {

        public override string DialogHeader
        {
            get
            {
                return Resources.DialogCaptionInstructPhone;

            }
        }
        public override ErrorState Show(SessionData data)
        {
            // ReadOnly is lifted only while the RTF is loaded and is restored right after, so the
            // user still cannot edit the text.
            rtb.ReadOnly = false;
            rtb.Rtf = Settings.Tool.GetRTFFile("InstructionPhone.rtf");
            rtb.ReadOnly = true;
            // With no selected product, the XXX, YYY and VVV markers stay visible as they are.
            if (data.SelectedProduct != null)
            {
                // Replace works on the raw RTF markup, so a marker is found only if no formatting
                // codes split it.
                rtb.Rtf = rtb.Rtf.Replace("XXX", data.SelectedProduct.ShortCode);
                rtb.Rtf = rtb.Rtf.Replace("YYY", data.SelectedProduct.ProductName);
                rtb.Rtf = rtb.Rtf.Replace("VVV", data.SelectedProduct.ProductVersion);
            }


            Dock = DockStyle.Fill;

            BringToFront();
            Visible = true;
            RaiseEnableEvent(true);
            return ErrorState.Success;
        }
        public PanelInstructPhone()
        {
            InitializeComponent();
        }

        public void DoPrint()
        {
            UtilityFunctions.DoPrint(rtb);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RichTextBox rtb;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelInstructPhone));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.rtb = new System.Windows.Forms.RichTextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.rtb, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rtb
            // 
            resources.ApplyResources(this.rtb, "rtb");
            this.rtb.Name = "rtb";
            // 
            // PanelInstructPhone
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelInstructPhone";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
