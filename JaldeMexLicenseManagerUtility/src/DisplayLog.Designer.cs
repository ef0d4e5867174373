namespace JaldeMex.LicenseManager.Utility
{
    partial class DisplayLog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnClose = new System.Windows.Forms.Button();
            this.cbxDisplay = new System.Windows.Forms.ComboBox();
            this.tbxLog = new System.Windows.Forms.TextBox();
            this.lblDisplay = new System.Windows.Forms.Label();
            this.lblLogLevel = new System.Windows.Forms.Label();
            this.cbxLogLevel = new System.Windows.Forms.ComboBox();
            this.btnSelectInExplorer = new System.Windows.Forms.Button();
            this.lblPleaseWait = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.AutoSize = true;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(803, 460);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(43, 23);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // cbxDisplay
            // 
            this.cbxDisplay.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbxDisplay.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxDisplay.FormattingEnabled = true;
            this.cbxDisplay.Location = new System.Drawing.Point(70, 460);
            this.cbxDisplay.Name = "cbxDisplay";
            this.cbxDisplay.Size = new System.Drawing.Size(143, 21);
            this.cbxDisplay.TabIndex = 0;
            this.cbxDisplay.SelectedIndexChanged += new System.EventHandler(this.cbxDisplay_SelectedIndexChanged);
            // 
            // tbxLog
            // 
            this.tbxLog.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tbxLog.BackColor = System.Drawing.SystemColors.Window;
            this.tbxLog.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbxLog.Location = new System.Drawing.Point(5, 4);
            this.tbxLog.Multiline = true;
            this.tbxLog.Name = "tbxLog";
            this.tbxLog.ReadOnly = true;
            this.tbxLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbxLog.Size = new System.Drawing.Size(860, 449);
            this.tbxLog.TabIndex = 4;
            this.tbxLog.WordWrap = false;
            // 
            // lblDisplay
            // 
            this.lblDisplay.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblDisplay.AutoSize = true;
            this.lblDisplay.Location = new System.Drawing.Point(2, 465);
            this.lblDisplay.Name = "lblDisplay";
            this.lblDisplay.Size = new System.Drawing.Size(44, 13);
            this.lblDisplay.TabIndex = 6;
            this.lblDisplay.Text = "Displa:";
            this.lblDisplay.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblDisplay.SizeChanged += new System.EventHandler(this.lblDisplay_SizeChanged);
            // 
            // lblLogLevel
            // 
            this.lblLogLevel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.lblLogLevel.AutoSize = true;
            this.lblLogLevel.Location = new System.Drawing.Point(215, 465);
            this.lblLogLevel.Name = "lblLogLevel";
            this.lblLogLevel.Size = new System.Drawing.Size(94, 13);
            this.lblLogLevel.TabIndex = 7;
            this.lblLogLevel.Text = "Current Log Levl:";
            this.lblLogLevel.MouseEnter += new System.EventHandler(this.lblLogLevel_MouseEnter);
            this.lblLogLevel.MouseLeave += new System.EventHandler(this.lblLogLevel_MouseLeave);
            this.lblLogLevel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblLogLevel.Resize += new System.EventHandler(this.lblLogLevel_Resize);
            // 
            // cbxLogLevel
            // 
            this.cbxLogLevel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cbxLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxLogLevel.FormattingEnabled = true;
            this.cbxLogLevel.Location = new System.Drawing.Point(404, 460);
            this.cbxLogLevel.Name = "cbxLogLevel";
            this.cbxLogLevel.Size = new System.Drawing.Size(143, 21);
            this.cbxLogLevel.TabIndex = 1;
            this.cbxLogLevel.SelectedIndexChanged += new System.EventHandler(this.cbxLogLevel_SelectedIndexChanged);
            // 
            // btnSelectInExplorer
            // 
            this.btnSelectInExplorer.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnSelectInExplorer.AutoSize = true;
            this.btnSelectInExplorer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSelectInExplorer.Location = new System.Drawing.Point(668, 460);
            this.btnSelectInExplorer.Name = "btnSelectInExplorer";
            this.btnSelectInExplorer.Size = new System.Drawing.Size(99, 23);
            this.btnSelectInExplorer.TabIndex = 2;
            this.btnSelectInExplorer.Text = "&Select in Explorer";
            this.btnSelectInExplorer.UseVisualStyleBackColor = true;
            this.btnSelectInExplorer.Click += new System.EventHandler(this.btnSelectInExplorer_Click);
            // 
            // lblPleaseWait
            // 
            this.lblPleaseWait.AutoSize = true;
            this.lblPleaseWait.Location = new System.Drawing.Point(10, 13);
            this.lblPleaseWait.Name = "lblPleaseWait";
            this.lblPleaseWait.Size = new System.Drawing.Size(73, 13);
            this.lblPleaseWait.TabIndex = 10;
            this.lblPleaseWait.Text = "Please wait ...";
            // 
            // DisplayLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(869, 486);
            this.Controls.Add(this.cbxLogLevel);
            this.Controls.Add(this.cbxDisplay);
            this.Controls.Add(this.tbxLog);
            this.Controls.Add(this.lblPleaseWait);
            this.Controls.Add(this.btnSelectInExplorer);
            this.Controls.Add(this.lblLogLevel);
            this.Controls.Add(this.lblDisplay);
            this.Controls.Add(this.btnClose);
            this.Name = "DisplayLog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DisplayLog";
            this.Load += new System.EventHandler(this.DisplayLog_Load);
            this.Shown += new System.EventHandler(this.DisplayLog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ComboBox cbxDisplay;
        private System.Windows.Forms.TextBox tbxLog;
        private System.Windows.Forms.Label lblDisplay;
        private System.Windows.Forms.Label lblLogLevel;
        private System.Windows.Forms.ComboBox cbxLogLevel;
        private System.Windows.Forms.Button btnSelectInExplorer;
        private System.Windows.Forms.Label lblPleaseWait;
    }
}
