/*
 * A wizard panel that collects one file path. In the Email dialog the path is where a request XML
 * will be saved; in every other dialog it is an existing response XML to read. Show binds the
 * session, fills in defaults from the user settings and then turns on input handling.
 * ValidateInput checks the path, and UpdateSession either creates the request or records the
 * response path, writing the folder back to the settings. The init and mustAsk flags are shared by
 * the text-change handler, Browse and validation.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

namespace JaldeMex.LicenseManager.Utility {
    internal class PanelComplete : BasePanel {
        /// <summary>
        /// Assigned only by Show. Every member except DialogHeader reads it without a null check,
        /// so Show must run first.
        /// </summary>
        private SessionData session = null;
        /// <summary>
        /// Stays true until the end of Show, so the TextChanged events raised by Show's own
        /// default-text assignments neither send enable events nor reset mustAsk.
        /// </summary>
        bool init = true;
        /// <summary>
        /// Controls whether validation asks before overwriting an existing request file. Browse
        /// clears it after a save dialog, and any later text change sets it again.
        /// </summary>
        bool mustAsk = true;

        public PanelComplete() {
            InitializeComponent();
        }

        /// <summary>
        /// In the Email dialog this offers a save dialog for the request file; otherwise it offers
        /// an open dialog for a response file.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e) {
            if (session.CurrentDialogId == DialogId.Email) {
                using (SaveFileDialog saveFileDialog1 = new SaveFileDialog()) {
                    saveFileDialog1.RestoreDirectory = true;
                    saveFileDialog1.InitialDirectory = Settings.User.RequestXmlPath;

                    saveFileDialog1.Filter = Properties.Resources.FilterAnyRequestXml;
                    // The suggested request file name depends on the task, with Request.xml for
                    // any task not listed.
                    if (session.Task == UtilityTask.Activate) {
                        saveFileDialog1.FileName = Path.Combine(Settings.User.RequestXmlPath, "ActivationRequest.xml");
                    } else if (session.Task == UtilityTask.Return) {
                        saveFileDialog1.FileName = Path.Combine(Settings.User.RequestXmlPath, "ReturnRequest.xml");
                    } else if (session.Task == UtilityTask.Repair) {
                        saveFileDialog1.FileName = Path.Combine(Settings.User.RequestXmlPath, "RepairRequest.xml");
                    } else if (session.Task == UtilityTask.Update) {
                        saveFileDialog1.FileName = Path.Combine(Settings.User.RequestXmlPath, "UpdateRequest.xml");
                    } else {
                        saveFileDialog1.FileName = Path.Combine(Settings.User.RequestXmlPath, "Request.xml");
                    }
                    if (saveFileDialog1.ShowDialog(this) == DialogResult.OK) {
                        textInput.Text = saveFileDialog1.FileName;
                        // This must come after the Text assignment above. That assignment fires
                        // TextChanged, which sets mustAsk back to true, so reversing the order
                        // would bring back the overwrite prompt.
                        mustAsk = false;
                    }
                }
            } else {
                using (OpenFileDialog openFileDialog1 = new OpenFileDialog()) {
                    openFileDialog1.Multiselect = false;
                    openFileDialog1.RestoreDirectory = true;
                    openFileDialog1.InitialDirectory = Settings.User.ResponseXmlPath;

                    // The same suggested name is used for every task; only the filter changes.
                    openFileDialog1.FileName = "responseXML.xml";


                    // A task outside these five leaves the filter unset.
                    if (session.Task == UtilityTask.Activate) {
                        openFileDialog1.Filter = Properties.Resources.FilterActivationResponseXml;
                    } else if (session.Task == UtilityTask.Return) {
                        openFileDialog1.Filter = Properties.Resources.FilterReturnResponseXml;
                    } else if (session.Task == UtilityTask.Repair) {
                        openFileDialog1.Filter = Properties.Resources.FilterAnyResponseXml;
                    } else if (session.Task == UtilityTask.Update) {
                        openFileDialog1.Filter = Properties.Resources.FilterAnyResponseXml;
                    } else if (session.Task == UtilityTask.Complete) {
                        openFileDialog1.Filter = Properties.Resources.FilterAnyResponseXml;
                    }
                    if (openFileDialog1.ShowDialog(this) == DialogResult.OK) {
                        textInput.Text = openFileDialog1.FileName;
                    }
                }
            }
        }

        /// <summary>
        /// The host's Next/enable state tracks the trimmed length. For example, "C:\a" (4
        /// characters) enables it and "C:\" (3) disables it.
        /// </summary>
        private void textInput_TextChanged(object sender, EventArgs e) {
            if (!init) {
                if (textInput.Text.Trim().Length > 3) {
                    RaiseEnableEvent(true);
                } else {
                    RaiseEnableEvent(false);
                }
                mustAsk = true;
            }
        }

        /// <summary>
        /// Before Show this returns an empty string. Return, Repair and Update show the
        /// XML-location caption in the Email dialog, while Activate shows its completion caption in
        /// either dialog.
        /// </summary>
        public override string DialogHeader {
            get {
                string header = "";
                if (session != null) {
                    if (session.Task == UtilityTask.Activate) {
                        header = Properties.Resources.DialogCaptionCompleteActivate;
                    } else if (session.Task == UtilityTask.Return) {
                        if (session.CurrentDialogId == DialogId.Email) {
                            header = Properties.Resources.DialogCaptionXmlLocation;
                        } else {
                            header = Properties.Resources.DialogCaptionCompleteReturn;
                        }
                    } else if (session.Task == UtilityTask.Repair) {
                        if (session.CurrentDialogId == DialogId.Email) {
                            header = Properties.Resources.DialogCaptionXmlLocation;
                        } else {
                            header = Properties.Resources.DialogCaptionCompleteRepair;
                        }
                    } else if (session.Task == UtilityTask.Update) {
                        if (session.CurrentDialogId == DialogId.Email) {
                            header = Properties.Resources.DialogCaptionXmlLocation;
                        } else {
                            header = Properties.Resources.DialogCaptionCompleteUpdate;
                        }
                    } else {
                        header = Properties.Resources.DialogCaptionComplete;
                    }
                }
                return header;
            }
        }

        public override ErrorState Show(SessionData data) {
            session = data;
            BringToFront();
            this.Dock = DockStyle.Fill;
            this.Visible = true;

            // Activate has no branch here, so its default is Request.xml.
            if (session.CurrentDialogId == DialogId.Email) {
                labelText.Text = UtilityLiterals.Plaintext(Properties.Resources.FileLocationAnyTask);
                if (session.Task == UtilityTask.Return) {
                    textInput.Text = Path.Combine(Settings.User.RequestXmlPath, "ReturnRequest.xml");
                } else if (session.Task == UtilityTask.Repair) {
                    textInput.Text = Path.Combine(Settings.User.RequestXmlPath, "RepairRequest.xml");
                } else if (session.Task == UtilityTask.Update) {
                    textInput.Text = Path.Combine(Settings.User.RequestXmlPath, "UpdateRequest.xml");
                } else {
                    textInput.Text = Path.Combine(Settings.User.RequestXmlPath, "Request.xml");
                }
            } else {
                labelText.Text = Properties.Resources.CompleteAnyTask;
                // The default is the remembered response folder, not a file, so ValidateInput's
                // File.Exists check fails until a file is chosen.
                textInput.Text = Settings.User.ResponseXmlPath;
            }

            // This only disables. Because init is still true, the text assignments above did not
            // run the enable logic, so a longer default leaves the host's state unchanged.
            if (textInput.Text.Trim().Length <= 3) {
                RaiseEnableEvent(false);
            }

            // Once a request has been created, Back is hidden so the user cannot step away from
            // it.
            if (session.RequestCreated) {
                RaiseShowEvent(ButtonTag.Back, false);
            }

            textInput.Focus();
            // Clearing this last keeps Show's own edits from counting as user edits.
            init = false;
            return ErrorState.Success;
        }

        /// <summary>
        /// Paths of 3 or fewer trimmed characters return InvalidInput without any message.
        /// </summary>
        public override ErrorState ValidateInput() {
            if (textInput.Text.Trim().Length > 3) {
                // Any non-ASCII character fails, in both dialogs, and no message is shown here.
                if (!UtilityFunctions.IsAscii(textInput.Text)) {
                    return ErrorState.InvalidRequestFilePath;
                }

                // A response path must name an existing file.
                if (session.CurrentDialogId != DialogId.Email) {
                    if (!File.Exists(textInput.Text)) {
                        UtilityMessage.Show(this, Properties.ErrorMessage.FileDoesNotExist, MessageBoxIcon.Stop);
                        return ErrorState.InvalidInput;
                    }
                } else {
                    string dir;
                    try {
                        // A root path can make this return null. Directory.Exists(null) is then
                        // false, and CreateDirectory(null) throws ArgumentNullException, an
                        // ArgumentException, which is caught below.
                        dir = Path.GetDirectoryName(textInput.Text);
                    } catch (ArgumentException) {
                        DialogResult answer = UtilityMessage.Show(this, Properties.ErrorMessage.Invalid, MessageBoxIcon.Stop);
                        return ErrorState.InvalidInput;
                    }

                    // A missing folder is offered for creation: No returns Invalid, and Yes tries
                    // to create it.
                    if (!Directory.Exists(dir)) {
                        DialogResult answer = UtilityMessage.Show(this, Properties.ErrorMessage.DirectoryNotExists, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (answer == DialogResult.No) {
                            return ErrorState.Invalid;
                        }
                        // Only these four exception types are turned into InsufficientAccess;
                        // anything else propagates to the caller.
                        try {
                            Directory.CreateDirectory(dir);
                        } catch (Exception e) when (e is UnauthorizedAccessException || e is ArgumentException || e is IOException || e is NotSupportedException) {
                            DialogResult answer2 = UtilityMessage.Show(this, Properties.ErrorMessage.CreateDirectoryFailed, MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                            return ErrorState.InsufficientAccess;
                        }
                    }

                    // The overwrite question is skipped only when the path came straight from the
                    // save dialog and has not been edited since.
                    if (File.Exists(textInput.Text) && mustAsk) {
                        DialogResult answer = UtilityMessage.Show(this, Properties.ErrorMessage.FileAlreadyExists, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (answer == DialogResult.No) {
                            return ErrorState.Invalid;
                        }
                    }
                }

                return ErrorState.Success;
            } else {
                return ErrorState.InvalidInput;
            }
        }

        /// <summary>
        /// The checks read the session field, but the request results are written to the data
        /// parameter.
        /// </summary>
        public override ErrorState UpdateSession(SessionData data) {
            ErrorState r = ErrorState.Success;

            if (session.CurrentDialogId == DialogId.Email) {
                if (r == ErrorState.Success) {
                    ErrorState createRequest = ErrorState.Success;
                    // The request is built only once. If RequestCreated is already set, the
                    // existing request is kept and only the paths below are updated.
                    if (!session.RequestCreated) {
                        createRequest = data.CreateRequestXml(textInput.Text, false);
                    }
                    // On failure the session's status message is shown, BrickFailed is returned
                    // and the session state is cleared.
                    if (createRequest != ErrorState.Success) {
                        DialogResult answer = UtilityMessage.Show(this, session.StatusMessage, MessageBoxIcon.Stop);
                        r = ErrorState.BrickFailed;
                        session.ClearSessionState();
                    } else {
                        // Both request paths point at the typed file, and its folder becomes the
                        // next default for Browse and Show.
                        data.RequestFile = textInput.Text;
                        data.RequestTempFile = textInput.Text;
                        Settings.User.RequestXmlPath = Path.GetDirectoryName(data.RequestFile);
                    }
                } else {
                    DialogResult answer = UtilityMessage.Show(this, SessionData.GetErrorText(r), MessageBoxIcon.Stop);
                    session.ClearSessionState();
                }
            } else {
                // The response path goes on the session field, and its folder is remembered as the
                // next default.
                session.ResponseFile = textInput.Text;
                Settings.User.ResponseXmlPath = Path.GetDirectoryName(textInput.Text);
            }

            return r;
        }

        /// <summary>
        /// Only file drops are accepted; any other dragged data shows the no-drop cursor.
        /// </summary>
        private void textInput_DragEnter(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                e.Effect = DragDropEffects.All;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Only the first dropped path is used. Assigning it fires TextChanged, which updates the
        /// enable state and resets mustAsk.
        /// </summary>
        private void textInput_DragDrop(object sender, DragEventArgs e) {
            string[] filelist = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            if ((filelist != null) && (filelist.Length > 0) && (!string.IsNullOrEmpty(filelist[0]))) {
                textInput.Text = filelist[0];
            }
        }

        /// <summary>
        /// The null check matters because components is never assigned in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The label sits at cell (1,1), the text box at (1,2) and Browse at (2,2). Texts and sizes
        /// come from resources, and the handler wiring here is the only thing that connects the
        /// events above.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PanelComplete));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelText = new System.Windows.Forms.Label();
            this.textInput = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelText, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.textInput, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonBrowse, 2, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // labelText
            // 
            resources.ApplyResources(this.labelText, "labelText");
            this.labelText.Name = "labelText";
            // 
            // textInput
            // 
            this.textInput.AllowDrop = true;
            resources.ApplyResources(this.textInput, "textInput");
            this.textInput.Name = "textInput";
            this.textInput.TextChanged += new System.EventHandler(this.textInput_TextChanged);
            this.textInput.DragDrop += new System.Windows.Forms.DragEventHandler(this.textInput_DragDrop);
            this.textInput.DragEnter += new System.Windows.Forms.DragEventHandler(this.textInput_DragEnter);
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // PanelComplete
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelComplete";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelText;
        /// <summary>
        /// Holds the single path that validation, UpdateSession and the drag handlers all read or
        /// write.
        /// </summary>
        private System.Windows.Forms.TextBox textInput;
        private System.Windows.Forms.Button buttonBrowse;
    }
}
