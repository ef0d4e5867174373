/*
 * Shows the closing page of the license wizard: it reports whether the session's task succeeded
 * and chooses a success picture or an error icon to match. It builds the message text from
 * resource strings, the session's product summary and its status message. For phone or mobile
 * activation it also decides whether the parent wizard dialog should offer a continue button for
 * another product. Show must run before DialogHeader, because the header reads the session that
 * Show stores. UpdateSession then moves the selected product forward before the wizard leaves the
 * page.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Final wizard page. Show sets up the message and the buttons, and UpdateSession prepares the
    /// session for another pass when the user continues.
    /// </summary>
    internal class PanelFinish : BasePanel
    {
        /// <summary>
        /// Assigned only in Show and read by DialogHeader. It stays null until Show has been called
        /// once.
        /// </summary>
        private SessionData session;
        /// <summary>
        /// Released in Dispose only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Visible only when the session succeeded. It holds the wizard side image assigned in
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Forms.PictureBox sideImage;
        /// <summary>
        /// Receives the whole outcome message. Each branch of Show replaces its text, and some
        /// branches then append a restart note to it.
        /// </summary>
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Visible only when the session failed, and holds the error icon from resources. Show
        /// keeps it and sideImage in opposite states, so exactly one picture shows.
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Only builds the controls. The session is not known until Show is called.
        /// </summary>
        public PanelFinish()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Show the panel.
        /// </summary>
        /// <param name="data">Session data.</param>
        /// <returns>Error status.</returns>
        public override ErrorState Show(SessionData data)
        {
            // Stored so that DialogHeader can later pick a caption matching this session's task.
            this.session = data;

            // Raises this panel above its siblings in the parent's z-order and makes it fill the
            // parent, so it covers the page shown before it.
            this.BringToFront();
            this.Dock = DockStyle.Fill;
            this.Visible = true;

            // Exactly one of the two pictures is made visible. A success shows the side image, and
            // any other status shows the error icon.
            if (data.SessionStatus == ErrorState.Success)
            {
                this.pictureBox1.Visible = false;
                this.sideImage.Visible = true;
            }
            else
            {
                this.pictureBox1.Visible = true;
                this.sideImage.Visible = false;
            }

            // Only phone and mobile methods take part in the multi-product loop and change the
            // dialog's continue buttons. Every other method falls to the final else branch, which
            // sets the label text and leaves the buttons as they were.
            if (data.Method == ActivationMethod.ByPhone || data.Method == ActivationMethod.ByMobile)
            {
                // There is more than one product so offer to continue
                bool moreProds = false;

                /* Allow continue to next product only when:
                 *   1. No product was specified in command-line
                 *   2. More than one product was read from database
                 *   3. For Activate task, there is at least one product still need activate in the list.
                 *      Otherwise, for Repair/Return/Update, just go to the next product in the list.
                  */
                if (!data.CommandLine.Used && data.Products.Count > 1)
                {
                    // Activate decides by product status, while the other tasks decide by the
                    // selected product's position in the list.
                    if (data.Task == UtilityTask.Activate)
                    {
                        // Stops at the first product whose status is still Undefined. For example,
                        // with three products where only the second is Undefined, the loop sets
                        // moreProds on the second item and never looks at the third.
                        foreach (LicenseData product in data.Products)
                        {
                            if (product.Status == LicenseState.Undefined)
                            {
                                moreProds = true;
                                break;
                            }
                        }
                    }
                    else if (data.SelectedProduct != null)
                    {
                        // Position-based check. With four products and the selected one at index
                        // 2, 3 < 4 gives true. At index 3, 4 < 4 is false, so this is the last
                        // product and no continue is offered.
                        int index = data.Products.IndexOf(data.SelectedProduct);
                        if ((index + 1) < data.Products.Count)
                        {
                            moreProds = true;
                        }
                    }
                }

                // Stays null when the parent is not a WizardDialog. Every ShowButton call below
                // checks for that, so the message still appears without any button changes.
                WizardDialog dialog = this.Parent as WizardDialog;

                // Activate toggles ButtonTag.Continue, while Return, Repair and Update toggle
                // ButtonTag.ContinueMaintenance. In each task the button is shown only on success
                // with more products left, and it is hidden in every other case.
                if (data.Task == UtilityTask.Activate)
                {
                    if (data.SessionStatus == ErrorState.Success)
                    {
                        // Continue layout: the first continue text, a blank line, the finished
                        // products summary, then the second continue text and the finish hint,
                        // each on its own line.
                        if (moreProds)
                        {
                            // Information giving possibility to continue with another key
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n\r\n{1}\r\n{2}\r\n{3}",
                                                       Properties.Resources.SuccessContinueActivate1,
                                                       data.FinishedProducts,
                                                       Properties.Resources.SuccessContinueActivate2,
                                                       Properties.Resources.SuccessContinueFinish);
                            // The restart note is not appended on this path, because the user is
                            // still going to process another product.
                            this.label1.Text = txt;

                            if (dialog != null)
                            {
                                // Lets the user start another activation. UpdateSession then
                                // clears SelectedProduct so that the next product is read again
                                // from the list.
                                dialog.ShowButton(ButtonTag.Continue, true);
                            }
                        }
                        else
                        {
                            // Information telling that final key was successfully activated
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n{1}\r\n\r\n{2}",
                                                       Properties.Resources.SuccessFinishedActivate,
                                                       Properties.Resources.SuccessContinueActivate1,
                                                       data.FinishedProducts);
                            // Final layout: the finished heading, the first continue text on the
                            // next line, a blank line, then the finished products summary.
                            this.label1.Text = txt;
                            if (dialog != null)
                            {
                                // Hides Continue because no product with Undefined status remains,
                                // or because this run is not looping.
                                dialog.ShowButton(ButtonTag.Continue, false);
                            }

                            // The restart note follows a blank line. Activate and Update are the
                            // phone/mobile tasks that add it when the last product succeeds.
                            this.label1.Text += Environment.NewLine + Environment.NewLine + Properties.Resources.RestartToolRequired;
                        }
                    }
                    else
                    {
                        // Failure text is the task's error heading, then the session's status
                        // message on the next line. Continue is hidden so the loop ends here.
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedActivate, data.StatusMessage);
                        if (dialog != null)
                        {
                            dialog.ShowButton(ButtonTag.Continue, false);
                        }
                    }
                }
                else if (data.Task == UtilityTask.Return)
                {
                    // Return follows the same three-way split as Activate: continue, final
                    // success, or failure. The difference is the maintenance button and the return
                    // strings.
                    if (data.SessionStatus == ErrorState.Success)
                    {
                        if (moreProds)
                        {
                            // Information giving possibility to repeat with another key
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n\r\n{1}\r\n{2}\r\n{3}",
                                                       Properties.Resources.SuccessContinueReturn1,
                                                       data.FinishedProducts,
                                                       Properties.Resources.SuccessContinueReturn2,
                                                       Properties.Resources.SuccessContinueFinish);

                            // Unlike the final success case, this text carries no restart note.
                            this.label1.Text = txt;

                            if (dialog != null)
                            {
                                // Continuing here moves the session to the next product in list
                                // order when UpdateSession runs.
                                dialog.ShowButton(ButtonTag.ContinueMaintenance, true);
                            }
                        }
                        else
                        {
                            // Information telling that return was successful
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n{1}\r\n\r\n{2}",
                                                       Properties.Resources.SuccessFinishedReturn,
                                                       Properties.Resources.SuccessContinueReturn1,
                                                       data.FinishedProducts);

                            // A final return success adds no restart note, unlike Activate and
                            // Update.
                            this.label1.Text = txt;

                            if (dialog != null)
                            {
                                dialog.ShowButton(ButtonTag.ContinueMaintenance, false);
                            }
                        }
                    }
                    else
                    {
                        // Error heading, then the status message on the next line. The maintenance
                        // button is hidden.
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedReturn, data.StatusMessage);
                        if (dialog != null)
                        {
                            dialog.ShowButton(ButtonTag.ContinueMaintenance, false);
                        }
                    }
                }
                else if (data.Task == UtilityTask.Repair)
                {
                    // Repair mirrors Return, using the repair strings with the same button and
                    // layout rules.
                    if (data.SessionStatus == ErrorState.Success)
                    {
                        if (moreProds)
                        {
                            // Information giving possibility to repeat with another key
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n\r\n{1}\r\n{2}\r\n{3}",
                                                       Properties.Resources.SuccessContinueRepair1,
                                                       data.FinishedProducts,
                                                       Properties.Resources.SuccessContinueRepair2,
                                                       Properties.Resources.SuccessContinueFinish);

                            // Continue variant for repair, with no restart note.
                            this.label1.Text = txt;

                            if (dialog != null)
                            {
                                dialog.ShowButton(ButtonTag.ContinueMaintenance, true);
                            }
                        }
                        else
                        {
                            // Information telling that repair was successful
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n{1}\r\n\r\n{2}",
                                                       Properties.Resources.SuccessFinishedRepair,
                                                       Properties.Resources.SuccessContinueRepair1,
                                                       data.FinishedProducts);

                            // A final repair success adds no restart note.
                            this.label1.Text = txt;

                            if (dialog != null)
                            {
                                dialog.ShowButton(ButtonTag.ContinueMaintenance, false);
                            }
                        }
                    }
                    else
                    {
                        // Error heading for repair, followed by the status message.
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedRepair, data.StatusMessage);
                        if (dialog != null)
                        {
                            dialog.ShowButton(ButtonTag.ContinueMaintenance, false);
                        }
                    }
                }
                else if (data.Task == UtilityTask.Update)
                {
                    // Update mirrors Return for the continue case, but its final success also
                    // appends the restart note.
                    if (data.SessionStatus == ErrorState.Success)
                    {
                        if (moreProds)
                        {
                            // Information giving possibility to repeat with another key
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n\r\n{1}\r\n{2}\r\n{3}",
                                                       Properties.Resources.SuccessContinueUpdate1,
                                                       data.FinishedProducts,
                                                       Properties.Resources.SuccessContinueUpdate2,
                                                       Properties.Resources.SuccessContinueFinish);

                            // Continue variant for update. The restart note is left out while more
                            // products remain.
                            this.label1.Text = txt;

                            if (dialog != null)
                            {
                                dialog.ShowButton(ButtonTag.ContinueMaintenance, true);
                            }
                        }
                        else
                        {
                            // Information telling that update was successful
                            string txt = String.Format(CultureInfo.InvariantCulture,
                                                       "{0}\r\n{1}\r\n\r\n{2}",
                                                       Properties.Resources.SuccessFinishedUpdate,
                                                       Properties.Resources.SuccessContinueUpdate1,
                                                       data.FinishedProducts);

                            // Final update text, using the same layout as the other final success
                            // messages.
                            this.label1.Text = txt;

                            if (dialog != null)
                            {
                                dialog.ShowButton(ButtonTag.ContinueMaintenance, false);
                            }
                            // Appended after the button is hidden, following a blank line.
                            this.label1.Text += Environment.NewLine + Environment.NewLine + Properties.Resources.RestartToolRequired;
                        }
                    }
                    else
                    {
                        // Error heading for update, followed by the status message.
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedUpdate, data.StatusMessage);
                        if (dialog != null)
                        {
                            dialog.ShowButton(ButtonTag.ContinueMaintenance, false);
                        }
                    }
                }
                else
                {
                    // Any other task, such as Complete, has no product loop. The success text
                    // always gets the restart note, and Continue is hidden whatever the outcome.
                    if (data.SessionStatus == ErrorState.Success)
                    {
                        this.label1.Text = Properties.Resources.SuccessFinishedComplete;
                        this.label1.Text += Environment.NewLine + Environment.NewLine + Properties.Resources.RestartToolRequired;
                    }
                    else
                    {
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedComplete, data.StatusMessage);
                    }

                    if (dialog != null)
                    {
                        // Hidden on both success and failure, because there is no next product to
                        // move to for these tasks.
                        dialog.ShowButton(ButtonTag.Continue, false);
                    }
                }
            }
            else
            {
                // Other methods: the text depends only on task and status, and no dialog buttons
                // are changed here.
                if (data.SessionStatus == ErrorState.Success)
                {
                    if (data.Task == UtilityTask.Complete)
                    {
                        // Complete, Activate, Update and the fallback task add the restart note on
                        // success. Return and Repair do not.
                        this.label1.Text = Properties.Resources.SuccessFinishedComplete;
                        this.label1.Text += Environment.NewLine + Environment.NewLine + Properties.Resources.RestartToolRequired;
                    }
                    else if (data.Task == UtilityTask.Activate)
                    {
                        this.label1.Text = Properties.Resources.SuccessFinishedActivate;
                        this.label1.Text += Environment.NewLine + Environment.NewLine + Properties.Resources.RestartToolRequired;
                    }
                    else if (data.Task == UtilityTask.Return)
                    {
                        this.label1.Text = Properties.Resources.SuccessFinishedReturn;
                    }
                    else if (data.Task == UtilityTask.Repair)
                    {
                        this.label1.Text = Properties.Resources.SuccessFinishedRepair;
                    }
                    else if (data.Task == UtilityTask.Update)
                    {
                        this.label1.Text = Properties.Resources.SuccessFinishedUpdate;
                        this.label1.Text += Environment.NewLine + Environment.NewLine + Properties.Resources.RestartToolRequired;
                    }
                    else
                    {
                        // Fallback for any task not matched above, using the generic transaction
                        // strings.
                        this.label1.Text = Properties.Resources.SuccessFinishedTransaction;
                        this.label1.Text += Environment.NewLine + Environment.NewLine + Properties.Resources.RestartToolRequired;
                    }
                }
                else
                {
                    if (data.Task == UtilityTask.Complete)
                    {
                        // Every failure message follows the same pattern: the task's error
                        // heading, a newline, then the session's status message.
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedComplete, data.StatusMessage);
                    }
                    else if (data.Task == UtilityTask.Activate)
                    {
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedActivate, data.StatusMessage);
                    }
                    else if (data.Task == UtilityTask.Return)
                    {
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedReturn, data.StatusMessage);
                    }
                    else if (data.Task == UtilityTask.Repair)
                    {
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedRepair, data.StatusMessage);
                    }
                    else if (data.Task == UtilityTask.Update)
                    {
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedUpdate, data.StatusMessage);
                    }
                    else
                    {
                        // Generic transaction error for any task not matched above.
                        this.label1.Text = String.Format(CultureInfo.InvariantCulture, "{0}\n{1}", Properties.Resources.ErrorFinishedTransaction, data.StatusMessage);
                    }
                }
            }

            // Called with true only after the label, pictures and buttons are all set, on both
            // success and failure paths.
            this.RaiseEnableEvent(true);

            // Returns Success even when the session failed. The failure is reported to the user
            // only through the label and the error icon.
            return ErrorState.Success;
        }

        /// <summary>
        /// Session should be updated before setting up the next panel.
        /// Unlike Show(), UpdateSession() is called prior to moving the the
        /// next panel.  This way, each panel has a chance to setup the
        /// session with any changes.
        /// </summary>
        /// <param name="data">Session data.</param>
        /// <returns>Error state.</returns>
        public override ErrorState UpdateSession(SessionData data)
        {
            // Uses the same conditions as Show's moreProds check, so the session is changed only
            // in cases where a continue could have been offered.
            if (data.Method == ActivationMethod.ByPhone || data.Method == ActivationMethod.ByMobile)
            {
                /* Forward the index to next product when:
                 *   1. No product was specified in command-line
                 *   2. More than one product was read from database
                  */
                if (!data.CommandLine.Used && data.Products.Count > 1)
                {
                    // Activate relies on clearing SelectedProduct. Any other task steps to the
                    // next product by its position in the list.
                    if (data.Task == UtilityTask.Activate)
                    {
                        // This will cause it to reread the product from the list
                        data.SelectedProduct = null;
                    }
                    else
                    {
                        if (data.SelectedProduct != null)
                        {
                            // Locates the current product so that its successor can be chosen.
                            int index = data.Products.IndexOf(data.SelectedProduct);

                            // Advances only when the product was found and a successor exists. For
                            // example, with three products and index 1 the selection becomes index
                            // 2. At index 2, 3 < 3 is false and the selection stays as it is.
                            if (index >= 0 && (index + 1) < data.Products.Count)
                            {
                                data.SelectedProduct = data.Products[index + 1];
                            }
                        }
                    }
                }
            }

            // Always reports Success, because nothing in this method can fail.
            return ErrorState.Success;
        }

        /// <summary>
        /// Cleanup any resources being used.
        /// </summary>
        /// <param name="disposing">If disposing, then true; otherwise false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is released only on an explicit dispose, and only if it is set. The
            // base class still runs in every case.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelFinish));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.sideImage = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sideImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.sideImage, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 2, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // sideImage
            // 
            resources.ApplyResources(this.sideImage, "sideImage");
            this.sideImage.Image = global::JaldeMex.LicenseManager.Utility.Properties.Resources.WizardSideImage;
            this.sideImage.Name = "sideImage";
            this.sideImage.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = global::JaldeMex.LicenseManager.Utility.Properties.Resources.ErrorIcon;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // PanelFinish
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelFinish";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sideImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Property to return the header the mother form should use in the dialog caption.
        /// </summary>
        public override string DialogHeader
        {
            // Reads the session stored by Show. Before Show has run, the field is null and reading
            // Task throws.
            get
            {
                string header;

                // Selects a finished caption for each known task. Complete and any unmatched task
                // share DialogCaptionFinished.
                if (this.session.Task == UtilityTask.Activate)
                {
                    header = Properties.Resources.DialogCaptionFinishedActivation;
                }
                else if (this.session.Task == UtilityTask.Return)
                {
                    header = Properties.Resources.DialogCaptionFinishedReturn;
                }
                else if (this.session.Task == UtilityTask.Repair)
                {
                    header = Properties.Resources.DialogCaptionFinishedRepair;
                }
                else if (this.session.Task == UtilityTask.Update)
                {
                    header = Properties.Resources.DialogCaptionFinishedUpdate;
                }
                else if (this.session.Task == UtilityTask.Complete)
                {
                    header = Properties.Resources.DialogCaptionFinished;
                }
                else
                {
                    header = Properties.Resources.DialogCaptionFinished;
                }

                // The result always comes from resources and is never built from session text.
                return header;
            }
        }
    }
}
