using System;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// This panel allows the user to select their task.
    /// </summary>
    internal class PanelTask : BasePanel
    {
        /// <summary>
        /// Set by Show. UpdateSession writes the chosen task to this field and ignores its own
        /// argument, so Show must run first.
        /// </summary>
        private SessionData session;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.RadioButton radioActivate;
        private System.Windows.Forms.RadioButton radioComplete;
        private System.Windows.Forms.Label labelInstruct;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PanelTask()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Show the panel.
        /// </summary>
        /// <param name="data">Session data.</param>
        /// <returns>Error state.</returns>
        public override ErrorState Show(SessionData data)
        {
            this.session = data;
            this.Dock = DockStyle.Fill;
            this.BringToFront();
            this.Visible = true;

            // The tags are filled in here rather than by the designer. UpdateSession unboxes them
            // to UtilityTask, which would throw if Show had not run.
            this.radioActivate.Tag = UtilityTask.Activate;
            this.radioComplete.Tag = UtilityTask.Complete;

            // Every task other than Complete preselects Activate, so after UpdateSession a Return,
            // Repair or Update task becomes Activate.
            if (data.Task == UtilityTask.Complete)
            {
                this.radioComplete.Checked = true;
            }
            else
            {
                this.radioActivate.Checked = true;
            }

            // One of the two radio buttons is always checked, so moving on is always allowed.
            this.RaiseEnableEvent(true);

            return ErrorState.Success;
        }

        /// <summary>
        /// Session should be updated before setting up the next panel.  Unlike Show, UpdateSession
        /// is called prior to moving the the next panel.  This way, each panel has a chance to setup
        /// the session with any changes.
        /// </summary>
        /// <param name="data">Session data.</param>
        /// <returns>Error state.</returns>
        public override ErrorState UpdateSession(SessionData data)
        {
            // Look at which button is checked
            if (this.radioActivate.Checked)
            {
                this.session.Task = (UtilityTask)this.radioActivate.Tag;
            }
            else
            {
                this.session.Task = (UtilityTask)this.radioComplete.Tag;
            }

            return ErrorState.Success;
        }

        /// <summary>
        /// Cleanup any resources being used.
        /// </summary>
        /// <param name="disposing">If disposing, then true; otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelTask));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.radioComplete = new System.Windows.Forms.RadioButton();
            this.radioActivate = new System.Windows.Forms.RadioButton();
            this.labelInstruct = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.radioComplete, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.radioActivate, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelInstruct, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // radioComplete
            // 
            resources.ApplyResources(this.radioComplete, "radioComplete");
            this.radioComplete.Name = "radioComplete";
            this.radioComplete.UseVisualStyleBackColor = true;
            // 
            // radioActivate
            // 
            resources.ApplyResources(this.radioActivate, "radioActivate");
            this.radioActivate.Checked = true;
            this.radioActivate.Name = "radioActivate";
            this.radioActivate.TabStop = true;
            this.radioActivate.UseVisualStyleBackColor = true;
            // 
            // labelInstruct
            // 
            resources.ApplyResources(this.labelInstruct, "labelInstruct");
            this.labelInstruct.Name = "labelInstruct";
            // 
            // PanelTask
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelTask";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Property to return the header the mother form should use in the dialog caption.
        /// </summary>
        public override string DialogHeader
        {
            get
            {
                // The caption is empty until Show has stored the session. After that it is the
                // activate caption whichever radio button is checked.
                string header = String.Empty;

                if (this.session != null)
                {
                    header = Properties.Resources.DialogCaptionTaskActivate;
                }

                return header;
            }
        }
    }
}
