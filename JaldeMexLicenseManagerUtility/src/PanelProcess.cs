/*
 * Runs the session's activate, return, update, repair or complete transaction and writes colored
 * progress lines into a read-only rich text box. Show stores the session in a static field, and it
 * must run before DialogHeader or StartProcess, which read that field. StartProcess starts a
 * thread that only posts the Transaction delegate (RunProcess) back to the UI thread through
 * BeginInvoke. The request machinery calls TransactionStatus for each step. It stores deny and
 * status texts and flags in the session, and RunProcess reads them to report errors, retry a
 * return or print results before raising ProcessFinished.
 */
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;

namespace JaldeMex.LicenseManager.Utility
{
    internal class PanelProcess : BasePanel, IPanelProcess
    {
        /// <summary>
        /// Matches AddColoredLine(string, Color), so a call made off the UI thread can be sent
        /// through Invoke.
        /// </summary>
        public delegate void SetTextCallback(string text, Color color);
        /// <summary>
        /// Static, so every PanelProcess instance shares the last session passed to Show.
        /// DialogHeader throws a null reference until Show has run once.
        /// </summary>
        private static SessionData session;
        internal delegate void TransactionDelegate();
        /// <summary>
        /// The thread ends right after posting Transaction. The transaction itself runs on the UI
        /// thread.
        /// </summary>
        private Thread panelThread;
        /// <summary>
        /// The constructor sets this to RunProcess. ProcessPanelThreadClass posts it with
        /// BeginInvoke.
        /// </summary>
        internal TransactionDelegate Transaction;
        /// <summary>
        /// StopProcess sets this and StartProcess clears it; while it is set every TransactionStatus
        /// call returns 0.
        /// </summary>
        private bool userCancel; // user wants to cancel
        /// <summary>
        /// WM_VSCROLL with SB_LINEDOWN is sent after each appended line to scroll the box one more
        /// line.
        /// </summary>
        private const int WM_VSCROLL = 0x115; // Windows message id
        private const int SB_LINEDOWN = 1; // Scrolls one line down
        /// <summary>
        /// Set once the window handle exists. BeginInvoke in ProcessPanelThreadClass needs a
        /// handle.
        /// </summary>
        bool panelCreated = false;

        public PanelProcess()
        {
            InitializeComponent();
            Rtb.LinkClicked += Rtb_LinkClicked;
            Transaction = RunProcess;
        }
        /// <summary>
        /// Caption follows session.Task. Complete, and any task not listed, gets the complete
        /// caption.
        /// </summary>
        public override string DialogHeader
        {
            get
            {
                if (session.Task == UtilityTask.Activate)
                    return Resources.DialogCaptionProcessActivate;
                else if (session.Task == UtilityTask.Return)
                    return Resources.DialogCaptionProcessReturn;
                else if (session.Task == UtilityTask.Repair)
                    return Resources.DialogCaptionProcessRepair;
                else if (session.Task == UtilityTask.Update)
                    return Resources.DialogCaptionProcessUpdate;
                else
                    return Resources.DialogCaptionComplete;
            }
        }
        /// <summary>
        /// Resets SessionStatus to Success, because RunProcess runs its work only while the status
        /// is Success.
        /// </summary>
        public override ErrorState Show(SessionData data)
        {
            session = data;
            BringToFront();
            Dock = DockStyle.Fill;
            Visible = true;
            Rtb.Rtf = String.Empty;
            session.SessionStatus = ErrorState.Success;
            return ErrorState.Success;
        }
        
        /// <summary>
        /// The cancel flag is cleared before the thread starts, so an earlier StopProcess does not
        /// abort this run.
        /// </summary>
        public void StartProcess()
        {
            userCancel = false;
            panelThread = new Thread(ThreadFunction);
            panelThread.Start();
        }
        public event EventHandler<PanelEventArgs> ProcessFinished;
        public bool PanelCreated
        {
            get
            {
                return panelCreated;
            }
        }
        /// <summary>
        /// The three status strings are cleared first. TransactionStatus appends to
        /// LastSuccessTransactionStatus with +=, and the checks below must not see texts from a
        /// previous run.
        /// </summary>
        private void RunProcess()
        {
            session.LastDenyReason = String.Empty;
            session.LastTransactionStatus = String.Empty;
            session.LastSuccessTransactionStatus = String.Empty;
            
            // The web branch talks to the server through callbacks. The other branch processes a
            // response file through CompleteAction.
            if (session.Method == ActivationMethod.ByWeb && session.SessionStatus == ErrorState.Success)
            {
                // Cancel and Help stay disabled during the web transaction. They are enabled again
                // only on the failure path or, for Help, after the loaders.
                RaiseEnableCancelEvent(false);
                RaiseEnableHelpEvent(false);

                if (session.Task == UtilityTask.Activate)
                {
                    // Select is deferred. ToArray inside the worker thread enumerates Products.
                    IEnumerable<string> actids = session.Products.Select(v => v.ActivationId);

                    // Join blocks the calling UI thread until GetUnregisteredLicenses returns. The
                    // session it receives may change SessionStatus, which the check below reads.
                    var bg = new Thread(() => {
                        UtilityLineItemInformation.GetUnregisteredLicenses(actids.ToArray(), session);
                    });
                    bg.Start();
                    bg.Join();
                    AddColoredLine(Resources.ProcessingActivate);                    
                    if (session.SessionStatus == ErrorState.Success)
                    {
                        session.RequestCreated = true;                        
                        // TransactionStatus is handed to the loader as the progress callback, so
                        // cancel and status texts flow back through it.
                        using (LoadingEntertainer load = new LoadingEntertainer(session, TransactionStatus, ProgressType.Processing))
                        {
                            load.ShowLoad(this);
                        }                        
                    }
                }
                else if (session.Task == UtilityTask.Return)
                {
                    // Return, Update and Repair share ProcessOperation. Activate is handled inline
                    // because it needs the unregistered-license lookup first.
                    ProcessOperation(Resources.ProcessingReturn);
                }
                else if (session.Task == UtilityTask.Update)
                {
                    ProcessOperation(Resources.ProcessingUpdate);
                }
                else if (session.Task == UtilityTask.Repair)
                {
                    ProcessOperation(Resources.ProcessingRepair);
                }
            }
            // process with files
            else if (session.SessionStatus == ErrorState.Success)
            {
                // Complete tasks and portal activations print the complete text. Other file-based
                // cases print the send-mail text.
                if (session.Task == UtilityTask.Complete || session.Method == ActivationMethod.ByPortal)
                    AddColoredLine(Resources.ProcessingComplete);
                else
                    AddColoredLine(Resources.ProcessingSendMail);
                // CompleteAction's result replaces SessionStatus, which chooses between the
                // failure and success blocks below.
                session.SessionStatus = session.CompleteAction(session.ResponseFile, TransactionStatus);                
            }

         

            if (session.SessionStatus != ErrorState.Success)
            {
                // tell WinForms we're done here
                RaiseFinishedEvent(ButtonTag.Finish, true);
                // Cancel and Help are enabled again so the user can leave the failed panel.
                RaiseEnableCancelEvent(true);
                RaiseEnableHelpEvent(true);
                // BrickError is shown as eight hex digits, for example 31 gives " (0x0000001F)  ".
                // The trailing spaces are trimmed later for the dialog.
                string lastError = session.StatusMessage + string.Format(CultureInfo.CurrentCulture, " (0x{0:X8})  ", session.BrickError);

                // remove CR-NL to avoid printed empty lines
                string formattedError = lastError.Replace(Environment.NewLine, " ");
                #region ACNNC17EP04957 vendor daemon issue code change
                // IsReturnDeny is set when TransactionStatus saw E_ACTION_RETURN_OK. The Delaying
                // loader is shown only when the last trusted storage change is later than the last
                // vendor daemon reread. The first reread time is read before that wait and the
                // last one after it, so the event log records both.
                if (session.IsReturnDeny)
                {
                    var lastVDChangeTime = UtilityFunctions.ReadVendorDaemonLogForLastReread().ToLongTimeString();
                    session.TotalWaitTime = 0;

                    if (session.LastTSChangeTime > UtilityFunctions.ReadVendorDaemonLogForLastReread())
                    {
                        using (LoadingEntertainer load = new LoadingEntertainer(session, ProgressType.Delaying))
                        {
                            load.ShowLoad(this);
                        }

                    }

                    CommonBrickWrapperInternal.writeWindowsEventLogEntry("Trusted Storage change: " + session.LastTSChangeTime.ToLongTimeString()+ Environment.NewLine 
                        + "Last before Vendor daemon Reread Time: " + lastVDChangeTime +  Environment.NewLine 
                        + "Last Vendor daemon Reread Time: " + UtilityFunctions.ReadVendorDaemonLogForLastReread().ToLongTimeString() +  Environment.NewLine  
                        + "Total wait time elapsed in Sec " + (session.TotalWaitTime/1000).ToString());

                    session.TotalWaitTime = 0;
                    
                }
                    #endregion

                if (session.IsReturnDeny)
                {
                    // A deny reason containing "7284" blanks the red summary line. AddColoredLine
                    // still appends an empty line for it.
                    if (session.LastDenyReason.Contains("7284"))
                        formattedError = string.Empty;
                    else
                    {
                        AddColoredLine(session.LastDenyReason, Color.Red);
                        AddColoredLine(session.LastTransactionStatus, Color.Red);
                    }
                }

                AddColoredLine(formattedError, Color.Red);
                formattedError = string.Empty;
                // The dialog text is rebuilt from the last transaction status plus lastError.
                // Unlike the red line, lastError keeps its line breaks.
                if (!String.IsNullOrEmpty(session.LastTransactionStatus))
                {
                    formattedError = formattedError + session.LastTransactionStatus + "\n\n";
                }
                formattedError = formattedError + lastError;
                // ShowCustomMessage is set by TransactionStatus for the three "already exist"
                // resource ids.
                if (session.ShowCustomMessage)
                {
                    // remove empty lines and spaces--leave CR-NL
                    formattedError = formattedError.TrimEnd(new char[] { ' ', '\r', '\n' });
                    // find the adress where the own web portal is. normally its bighost
                    Uri link;
                    Uri linkWithLanguage;
                    try
                    {
                        // The lang query adds the two-letter language code of the session language
                        // to the portal address.
                        link = new Uri(session.GetWebPortalWithEnumeration(EnumSwLicUriType.SWLIC_URI_BIGHOST));
                        linkWithLanguage = new Uri(link.OriginalString + "?lang=" + UtilityFunctions.GetTwoLetterEquivalentLanguageString(session.Language));
                    }
                    catch (System.UriFormatException)
                    {

                        var message = String.Format(System.Globalization.CultureInfo.InvariantCulture, ErrorMessage.InvalidUri, session.GetWebPortalWithEnumeration(EnumSwLicUriType.SWLIC_URI_BIGHOST), (EnumSwLicUriType.SWLIC_URI_BIGHOST).ToString());
                        UtilityMessage.Show(null, message, System.Windows.Forms.MessageBoxIcon.Hand);
                        // This return also skips ClearSessionState at the end of RunProcess.
                        return;

                    }

                    // Modal with this panel as owner. The link and language link come from the
                    // portal address above.
                    using (AssignLicenseDialog reminder = new AssignLicenseDialog(FormType.ReturnReminder))
                    {
                        reminder.ReturnReminder(Resources.PLRequestDenied, formattedError, Resources.ButtonOk, link, linkWithLanguage);
                        reminder.Text = Resources.ToolNameServer;
                        reminder.Icon = Resources.FloatingLicenseManagerIcon;
                        reminder.StartPosition = FormStartPosition.CenterParent;
                        reminder.ShowDialog(this);
                    }

                }
                else
                {
                    if(!String.IsNullOrEmpty(session.LastDenyReason))
                        formattedError = formattedError + "\n\n" + session.LastDenyReason;

                    // Runs only for exactly one product, so the loop body runs once. Clearing
                    // Products inside it also drops Count to 0, which ends the loop.
                    if (session.LastDenyReason.Contains("7284") && session.Products.Count == 1)
                    {
                        for (int i = 0; i < session.Products.Count; i++)
                        {
                            session.SessionStatus = ErrorState.Success;
                            session.LicenseDataProduct = session.Products[i];
                            session.GetStoredRequest();
                            this.Cursor = Cursors.WaitCursor;
                            // The stored request is loaded first so the fulfillment can be
                            // deleted, and the deletion result is merged into SessionStatus.
                            session.SessionStatus -= session.DeleteFulfillment(session.Products[i]);
                            this.Cursor = Cursors.Default;
                            // If the deletion did not leave Success, a return request is prepared
                            // for that product and sent, with TransactionStatus as the callback.
                            if (session.SessionStatus != ErrorState.Success)
                            {
                                session.SessionStatus = ErrorState.Success;
                                session.SessionStatus = session.PrepareReturnRequest(new LicenseCollection{session.Products[i]});
                                session.SessionStatus = session.SendAndProcessRequest(TransactionStatus);
                            }
                            session.Products.Clear();
                            session.ReloadLicenses();
                            // When the retry ends in Success, the success blocks below also run
                            // for this failed run.
                            if (session.SessionStatus == ErrorState.Success)
                            {
                                formattedError = "\n" + Resources.SuccessfullyDeletedAlreadyReturnedLicense + "(" + session.SelectedProduct.FulfillmentId + ")";
                                AddColoredLine(formattedError);
                            }
                        }

                    }
                    else
                    {
                        // Any other failure ends in a message box with the combined error and deny
                        // text.
                        UtilityMessage.Show(this, formattedError, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }

            if (session.SessionStatus == ErrorState.Success)
            {
                // Only Activate and Complete show the Loading loader. Return, Update and Repair go
                // straight on.
                if (session.Task == UtilityTask.Activate || session.Task == UtilityTask.Complete )
                {
                    using (LoadingEntertainer load = new LoadingEntertainer(session, ProgressType.Loading))
                    {
                        load.ShowLoad(this);
                    }

                    RaiseEnableHelpEvent(true);
                }

            }


            // Same reread wait and event log entry as on the return-deny path, here for successful
            // runs.
            if (session.SessionStatus == ErrorState.Success)
            {
                #region ACNNC17EP04957 vendor daemon issue code change
                var lastVDChangeTime = UtilityFunctions.ReadVendorDaemonLogForLastReread().ToLongTimeString();
                session.TotalWaitTime = 0;

                if (session.LastTSChangeTime > UtilityFunctions.ReadVendorDaemonLogForLastReread())
                {
                    using (LoadingEntertainer load = new LoadingEntertainer(session, ProgressType.Delaying))
                    {
                        load.ShowLoad(this);
                    }
                    RaiseEnableHelpEvent(true);
                    
                }
                CommonBrickWrapperInternal.writeWindowsEventLogEntry("Trusted Storage change: " + session.LastTSChangeTime.ToLongTimeString()+ Environment.NewLine 
                        + "Last before Vendor daemon Reread Time: " + lastVDChangeTime +  Environment.NewLine 
                    + "Last Vendor daemon Reread Time: " + UtilityFunctions.ReadVendorDaemonLogForLastReread().ToLongTimeString() +  Environment.NewLine    
                    + "Total wait time elapsed in Sec " + (session.TotalWaitTime/1000).ToString());
                session.TotalWaitTime = 0;
                #endregion
            }

            // Adding "\n" and then removing "\n\n\n" strips the separator after the last text. For
            // example, "A\n\nB\n\n" becomes "A\n\nB\n\n\n" and then "A\n\nB". AddColoredLine then
            // turns each "\n\n" into one line break.
            if (session.SessionStatus == ErrorState.Success)
            {
                if (!String.IsNullOrEmpty(session.LastSuccessTransactionStatus))
                {
                    session.LastSuccessTransactionStatus += "\n";
                    session.LastSuccessTransactionStatus = session.LastSuccessTransactionStatus.Replace("\n\n\n", string.Empty);

                    AddColoredLine(session.LastSuccessTransactionStatus);
                }

                // Restart and portal lines are printed for every successful task except Return and
                // Repair.
                if (session.SessionStatus == ErrorState.Success &&
                    session.Task != UtilityTask.Return &&
                    session.Task != UtilityTask.Repair)
                {
                    AddColoredLine(Resources.RestartToolRequired);
                    AddColoredLine("\n" + Resources.AdvertiseLicPortalText + " " + session.GetWebPortalWithEnumeration(EnumSwLicUriType.SWLIC_URI_BIGHOST));
                }

                // in the end, tello WinForms we're done here
                RaiseFinishedEvent(ButtonTag.Finish, true);
            }

            // On success ProcessFinished is raised here as well as inside the block above, so
            // handlers receive it twice.
            if (session.SessionStatus == ErrorState.Success)
            {
                // tell WinForms we're done here
                RaiseFinishedEvent(ButtonTag.Finish, true);
            }
            // Runs at the end of every path except the invalid-URI return.
            session.ClearSessionState();
        }

        /// <summary>
        /// Prints the operation's heading and, if the status is still Success, marks the request
        /// created and shows the processing loader with TransactionStatus as its callback.
        /// </summary>
        private void ProcessOperation(string processing)
        {
            AddColoredLine(processing);

            if (session.SessionStatus == ErrorState.Success)
            {
                session.RequestCreated = true;
               
                using (LoadingEntertainer load = new LoadingEntertainer(session, TransactionStatus, ProgressType.Processing))
                {
                    load.ShowLoad(this);
                }

            }
        }

        /// <summary>
        /// The base call comes first so the handle exists before PanelCreated reports true.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            panelCreated = true;
        }
        private void ThreadFunction()
        {
            ProcessPanelThreadClass pptc = new ProcessPanelThreadClass(this);
            pptc.Run();
        }
        /// <summary>
        /// The event is raised only when the first subscriber has a target object. A first handler
        /// that is a static method suppresses the event for every subscriber.
        /// </summary>
        internal void RaiseFinishedEvent(ButtonTag tag, bool value)
        {
            if (ProcessFinished != null)
            {
                Delegate[] del = ProcessFinished.GetInvocationList();
                if (del != null && del[0].Target != null)
                {
                    ProcessFinished(this, new PanelEventArgs(tag, value));
                }
            }
        }
        public void StopProcess()
        {
            userCancel = true;
        }

        /// <summary>
        /// Called off the UI thread, this re-enters itself through Invoke, which waits for the UI
        /// thread. SelectionColor is set before AppendText so the new text takes that color. The
        /// caret then moves to the end, and the extra line-down message scrolls the last line into
        /// view.
        /// </summary>
        private void AddColoredLine(string text, Color color)
        {
            if (Rtb.InvokeRequired)
            {
                var d = new SetTextCallback(AddColoredLine);
                Invoke(d, new object[] { text, color });
            }
            else
            {
                Rtb.SelectionColor = color;
                text = text.Replace("\n\n", Environment.NewLine);
                Rtb.AppendText(text + Environment.NewLine);
                Rtb.Refresh();
                Rtb.SelectionStart = Rtb.TextLength;
                Rtb.SelectionLength = 0;
                Rtb.ScrollToCaret();
                NativeMethods.SendMessage(Rtb.Handle, WM_VSCROLL, (IntPtr)SB_LINEDOWN, (IntPtr)0);
            }
        }

        internal static class NativeMethods
        {
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);
        }

        /// <summary>
        /// Process.Start hands the link text to the shell, which opens it with the associated
        /// program.
        /// </summary>
        private void Rtb_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Process.Start(e.LinkText);
        }

        private void AddColoredLine(string text)
        {
            AddColoredLine(text, Color.Black);
        }

        /// <summary>
        /// Called by the request machinery for each action. ShowCustomMessage and IsReturnDeny are
        /// reset on every call, so they reflect only the latest one. The return value tells the
        /// caller whether to continue: 1 to go on, 0 to stop.
        /// </summary>
        public int TransactionStatus(EnumActionType action, string names, int resourceId)
        {
            session.ShowCustomMessage = false;
            session.IsReturnDeny = false;
            string licenseNames;
            // Null or empty names become "" before the status text is built.
            if (!String.IsNullOrEmpty(names))
                licenseNames = names;
            else
                licenseNames = "";
            string text = "";
            // deny infos
            if (action >= EnumActionType.E_ACTION_AUTHORIZE_ERROR && action <= EnumActionType.E_ACTION_LICENSE_VERIFY_ERROR)
            {
                text = session.GetDenyReason(resourceId);
                if(action != EnumActionType.E_ACTION_RETURN_OK)
                    AddColoredLine(text, Color.Red);
                session.LastDenyReason = text;
            }
            text = session.GetTransactionStatusText(action, resourceId, licenseNames);
            #region ACNNC17EP04957 vendor daemon issue code change
            // A successful return sets the flag RunProcess reads as IsReturnDeny, and each listed
            // success action records the trusted storage change time.
            if (action == EnumActionType.E_ACTION_RETURN_OK)
            {
                session.LastTSChangeTime = DateTime.Now;
                session.IsReturnDeny = true;
            }
             if (action == EnumActionType.E_ACTION_BORROW_OK ||
                action == EnumActionType.E_ACTION_ACTIVATE_OK ||
                action == EnumActionType.E_ACTION_DEACTIVATE_OK ||
                action == EnumActionType.E_ACTION_DENIAL_REMOVED)
            {
                session.LastTSChangeTime = DateTime.Now;                
            }
            #endregion
            // Error-range status texts are printed in red and kept in LastTransactionStatus. The
            // listed success texts are collected with a "\n\n" separator for RunProcess to print.
            if (action >= EnumActionType.E_ACTION_AUTHORIZE_ERROR && action <= EnumActionType.E_ACTION_REPAIR_OK)
            {                
                if (action != EnumActionType.E_ACTION_RETURN_OK)
                    AddColoredLine(text, Color.Red);           
               session.LastTransactionStatus = text;
            }
            else if (action == EnumActionType.E_ACTION_BORROW_OK || action == EnumActionType.E_ACTION_ACTIVATE_OK || action == EnumActionType.E_ACTION_DEACTIVATE_OK || action == EnumActionType.E_ACTION_DENIAL_REMOVED)
            {                
                session.LastSuccessTransactionStatus += text + "\n\n";
            }
            if (resourceId == (int)StatusCode.WebRegistrationAlreadyExist ||
                resourceId == (int)StatusCode.PdfRegistrationAlreadyExist ||
                resourceId == (int)StatusCode.WebUpdateInfoAlreadyExist)
            {
                session.ShowCustomMessage = true;
            }

            // DoEvents pumps pending UI messages during the transaction, which lets a Cancel click
            // reach StopProcess before the flag is checked.
            Application.DoEvents();
            if (userCancel)
            {
                return 0; // stop the action
            }
            // all is fine, continue
            return 1;
        }


        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.RichTextBox Rtb;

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

        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelProcess));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.Rtb = new System.Windows.Forms.RichTextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.Rtb, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // Rtb
            // 
            resources.ApplyResources(this.Rtb, "Rtb");
            this.Rtb.Name = "Rtb";
            this.Rtb.ReadOnly = true;
            // 
            // PanelProcess
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PanelProcess";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

       
    }

    /// <summary>
    /// Holds the panel for the worker thread. Run only posts Transaction to the panel's UI thread
    /// with BeginInvoke and returns at once.
    /// </summary>
    internal class ProcessPanelThreadClass
    {
        private PanelProcess myPanel;

        public ProcessPanelThreadClass(PanelProcess panel)
        {
            myPanel = panel;
        }

        public void Run()
        {
            myPanel.BeginInvoke(myPanel.Transaction);
        }
    }
}
