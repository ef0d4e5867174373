/*
 * Shows a borderless modal window with an animated Entertainer control while a session operation
 * runs, and closes the window when the operation finishes. Once the window handle is created, it
 * picks the label for its progress type, starts the animation and, if it has a session, hands
 * itself to a new GimickWorker. The worker thread later calls SetGimmickText and Finished, and
 * both marshal onto the UI thread with Invoke. ShowSimple and ShowLoad differ only in placement
 * and taskbar visibility, and both block until Finished closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    public class LoadingEntertainer : Form
    {
        private SessionData session;
        /// <summary>
        /// Passed on to ProcessLicense for the transaction; it is null unless the three-argument
        /// constructor was used.
        /// </summary>
        private ActTransactionStatusHandler callbackHandler;

        private System.ComponentModel.IContainer components;
        private Entertainer gimick1;
        private ProgressType ProgressType { get; set; }

        private delegate void CloseForm();
        private delegate void SetTextCallback(ProgressType pType);

        public LoadingEntertainer(SessionData data, ActTransactionStatusHandler callback, ProgressType progressType)
        {
            InitializeComponent();
            this.session = data;
            this.ProgressType = progressType;
            this.callbackHandler = callback;
            this.Icon = Properties.Resources.FloatingLicenseManagerIcon;
        }

        /// <summary>
        /// Leaves callbackHandler null, so a Processing run started through this constructor passes
        /// null on to the send step.
        /// </summary>
        public LoadingEntertainer(SessionData data, ProgressType progressType)
        {
            InitializeComponent();
            this.session = data;
            this.ProgressType = progressType;
            this.Icon = Properties.Resources.FloatingLicenseManagerIcon;
        }

        /// <summary>
        /// With no session the window only shows the initializing text and animates. No worker
        /// starts, so the window stays open until Finished or Close is called.
        /// </summary>
        public LoadingEntertainer()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.FloatingLicenseManagerIcon;
        }

        /// <summary>
        /// Called from the worker's thread. Invoke re-enters this method on the UI thread, where
        /// Close ends the pending ShowDialog call.
        /// </summary>
        public void Finished()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new CloseForm(Finished));
                return;
            }
            this.Close();
        }

        public DialogResult ShowSimple()
        {
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = true;
            return this.ShowDialog();
        }

        public DialogResult ShowLoad(IWin32Window parent)
        {
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            return this.ShowDialog(parent);
        }

        /// <summary>
        /// Work starts here rather than in the constructor because the Invoke calls in Finished and
        /// SetGimmickText need a window handle, and the handle exists by this point.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // For example, a set session with ProgressType.ConnectingOnLoad shows the connecting
            // text, and the worker then checks the connection with isAppLoading true.
            if (session == null)
            {
                this.gimick1.Text = Properties.Resources.GimickInitializing;
            }
            else if (this.ProgressType == ProgressType.Connecting)
            {
                this.gimick1.Text = Properties.Resources.GimickConnecting;
            }
            else if (this.ProgressType == ProgressType.ConnectingOnLoad)
            {
                this.gimick1.Text = Properties.Resources.GimickConnecting;
            }
            else if (this.ProgressType == ProgressType.Delaying)
            {
                this.gimick1.Text = Properties.Resources.GimickInitializing;
            }
            else if (this.ProgressType == ProgressType.Processing)
            {
                this.gimick1.Text = Properties.Resources.GimickProcessing;
            }
            else if (this.ProgressType == ProgressType.ServerLicenses)
            {
                this.gimick1.Text = Properties.Resources.GimickLoading;
            }
            else if (this.ProgressType == ProgressType.ReadingOptionFile)
            {
                this.gimick1.Text = Properties.Resources.GimickLoading;
            }
            else if (this.ProgressType == ProgressType.RestartingService)
            {
                this.gimick1.Text = Properties.Resources.GimikRestarting;
            }
            else
            {
                this.gimick1.Text = Properties.Resources.GimickLoading;
            }
            this.gimick1.UpdateTitle();
            // Repaints once so the label is visible before the animation and the worker start.
            Refresh();
            this.gimick1.Start();
            if (this.session != null)
            {
                GimickWorker g = new GimickWorker();
                g.StartWork(this, this.session, this.callbackHandler, this.ProgressType);
            }
        }

        /// <summary>
        /// Only Connecting, Delaying and Processing get their own text here; every other type gets
        /// the loading text.
        /// </summary>
        public static string GetGimmickTextByType(ProgressType progressType)
        {
            if (progressType == ProgressType.Connecting)
            {
                return Properties.Resources.GimickConnecting;
            }
            else if (progressType == ProgressType.Delaying)
            {
                return Properties.Resources.GimickInitializing;
            }
            else if (progressType == ProgressType.Processing)
            {
                return Properties.Resources.GimickProcessing;
            }
            else if (progressType == ProgressType.ServerLicenses)
            {
                return Properties.Resources.GimickLoading;
            }
            else
            {
                return Properties.Resources.GimickLoading;
            }
        }

        /// <summary>
        /// Invoke waits until the UI thread has set the text, so the worker carries on only after
        /// the label has changed.
        /// </summary>
        public void SetGimmickText(ProgressType progressType)
        {
            if (this.gimick1.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SetGimmickText);
                this.Invoke(d, new object[] { progressType });
            }
            else
            {
                this.gimick1.Text = GetGimmickTextByType(progressType);
            }
        }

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

        /// <summary>
        /// Sizes the window to the 164 by 173 Entertainer control, which fills the whole client
        /// area of a window with no border.
        /// </summary>
        private void InitializeComponent()
        {
            this.gimick1 = new JaldeMex.LicenseManager.Utility.Entertainer();
            this.SuspendLayout();
            // 
            // gimick1
            // 
            this.gimick1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gimick1.Location = new System.Drawing.Point(0, 0);
            this.gimick1.Margin = new System.Windows.Forms.Padding(0);
            this.gimick1.MinimumSize = new System.Drawing.Size(120, 160);
            this.gimick1.Name = "gimick1";
            this.gimick1.Size = new System.Drawing.Size(164, 173);
            this.gimick1.TabIndex = 0;
            // 
            // LoadingEntertainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(164, 173);
            this.Controls.Add(this.gimick1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LoadingEntertainer";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "JaldeMex License Manager";
            this.ResumeLayout(false);
        }
    }
}
