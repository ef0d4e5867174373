/*
 * Runs the licence wizard in one form: a header at the top, a button bar at the bottom and the
 * panel of the current step between them. Each move throws the old panel away and builds a new
 * one. ShowStep creates the panel for a DialogId, resets the buttons and wires the panel's button
 * events. Next validates the panel, saves it into the session, pushes the step onto a history
 * stack and picks the following step from session.Sequence. Back pops that stack. Panels that run
 * a process are started only once their handle exists, and their finish event is moved back onto
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// The wizard: a header, the panel of the current step and the buttons. The steps follow
    /// session.Sequence.
    /// </summary>
    public class WizardDialog : Form
    {
        /// <summary>
        /// States whose panels show a message of their own.
        /// </summary>
        private static readonly ErrorState[] PanelReportedStates = { ErrorState.InvalidId, ErrorState.InvalidInput, ErrorState.Invalid, ErrorState.InsufficientAccess, ErrorState.BrickFailed };

        /// <summary>
        /// The session is shared with every panel: a panel reads it in Show and writes it in
        /// UpdateSession.
        /// </summary>
        private readonly SessionData session;
        private readonly WizardHeader header = new WizardHeader();
        private readonly FlowLayoutPanel buttonBar = new FlowLayoutPanel();
        private readonly Dictionary<ButtonTag, Button> buttons = new Dictionary<ButtonTag, Button>();
        /// <summary>
        /// Holds the steps left through Next, most recent on top. Back pops it, Continue clears it,
        /// and its count decides whether Back is shown.
        /// </summary>
        private readonly Stack<DialogId> history = new Stack<DialogId>();
        private BasePanel currentPanel;
        private DialogId currentId;

        public WizardDialog(SessionData data)
        {
            session = data;
            Text = Resources.ToolNameServer;
            Icon = Resources.FloatingLicenseManagerIcon;
            ClientSize = new Size(640, 480);
            StartPosition = FormStartPosition.CenterScreen;
            header.Dock = DockStyle.Top;
            buttonBar.Dock = DockStyle.Bottom;
            buttonBar.FlowDirection = FlowDirection.RightToLeft;
            buttonBar.AutoSize = true;
            buttonBar.Padding = new Padding(6);
            // Cancel and Finish both just close the form, and OnFormClosing then stops any running
            // process.
            AddButton(ButtonTag.Cancel, Resources.ButtonCancel, (s, e) => Close());
            AddButton(ButtonTag.Finish, Resources.ButtonFinish, (s, e) => Close());
            AddButton(ButtonTag.Next, Resources.ButtonNext, (s, e) => Next());
            AddButton(ButtonTag.Continue, Resources.ButtonContinue, (s, e) => Continue());
            // ContinueMaintenance does the same as Continue. ShowStep hides both, so only a
            // panel's ShowButton or ProcessFinished event makes them visible.
            AddButton(ButtonTag.ContinueMaintenance, Resources.ButtonContinue, (s, e) => Continue());
            AddButton(ButtonTag.Back, Resources.ButtonBack, (s, e) => Back());
            // The ?. makes Print do nothing when the panel is not an IPrintPanel; ShowStep hides
            // the button in that case anyway.
            AddButton(ButtonTag.Print, Resources.ButtonPrint, (s, e) => (currentPanel as IPrintPanel)?.DoPrint());
            AddButton(ButtonTag.Support, Resources.ButtonSupport, (s, e) => ShowSupport());
            AddButton(ButtonTag.Help, Resources.ButtonHelp, (s, e) => ShowHelp());
            // With RightToLeft flow the first button added, Cancel, sits at the right edge and
            // Help at the left.
            Controls.Add(buttonBar);
            Controls.Add(header);
        }

        /// <summary>
        /// The button of a tag, for callers that drive the wizard.
        /// </summary>
        public Button GetButton(ButtonTag tag)
        {
            // Throws KeyNotFoundException for a tag that the constructor did not add.
            return buttons[tag];
        }

        /// <summary>
        /// Shows or hides a button.
        /// </summary>
        public void ShowButton(ButtonTag tag, bool show)
        {
            buttons[tag].Visible = show;
        }

        private void AddButton(ButtonTag tag, string text, EventHandler click)
        {
            Button button = new Button { Text = text, Tag = tag, AutoSize = true };
            button.Click += click;
            buttons[tag] = button;
            buttonBar.Controls.Add(button);
        }

        /// <summary>
        /// If the command line was used but the sequence is empty, the wizard still starts at the
        /// Task step.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // With a command-line task the sequence starts at once; otherwise the task is asked.
            ShowStep(session.CommandLine.Used && session.Sequence.Count > 0 ? session.Sequence[0] : DialogId.Task);
        }

        /// <summary>
        /// The running process of a panel is stopped however the form closes, whether through
        /// Cancel, Finish or the title bar.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            (currentPanel as IPanelProcess)?.StopProcess();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Chooses the panel from the step and the method chosen so far. ByPhone counts as phone,
        /// and both ByPhone and ByMobile count as short code. For example, Complete with ByMobile
        /// and a task other than UtilityTask.Complete gives PanelShortCode. Email gives PanelEmail
        /// only with ByPhone and PanelComplete otherwise. Any id not listed gets PanelFinish.
        /// </summary>
        private BasePanel CreatePanel(DialogId id)
        {
            bool phone = session.Method == ActivationMethod.ByPhone;
            bool shortCode = phone || session.Method == ActivationMethod.ByMobile;
            switch (id)
            {
                case DialogId.Task:
                    return new PanelTask();
                case DialogId.Method:
                    return new PanelMethod();
                case DialogId.ActivationId:
                    return new PanelActivationId();
                case DialogId.ProductList:
                    return new PanelProductList();
                case DialogId.Email:
                    return phone ? new PanelEmail() : new PanelComplete();
                case DialogId.Instruction:
                    return phone ? new PanelInstructPhone() : new PanelInstructPortal();
                case DialogId.Complete:
                    return shortCode && session.Task != UtilityTask.Complete ? new PanelShortCode() : new PanelComplete();
                case DialogId.CompleteUpdate:
                    return new PanelShortCode();
                case DialogId.Process:
                    return new PanelProcess();
                default:
                    return new PanelFinish();
            }
        }

        /// <summary>
        /// The old panel is removed and disposed first. currentId and session.CurrentDialogId are
        /// then set before the new panel is created, so the session already names the new step when
        /// the panel's Show runs.
        /// </summary>
        private void ShowStep(DialogId id)
        {
            if (currentPanel != null)
            {
                Controls.Remove(currentPanel);
                currentPanel.Dispose();
            }
            currentId = id;
            session.CurrentDialogId = id;
            BasePanel panel = CreatePanel(id);
            currentPanel = panel;
            // These handlers index the dictionary, so a panel must raise its events only with tags
            // that were added in the constructor.
            panel.EnableButton += (s, e) => buttons[e.Tag].Enabled = e.Enable;
            panel.ShowButton += (s, e) => buttons[e.Tag].Visible = e.Enable;
            bool last = id == DialogId.Process || id == DialogId.Finish;
            // Every button is enabled again so that nothing a previous panel disabled carries
            // over. panel.Show runs afterwards, so a panel that disables a button there keeps it
            // disabled.
            foreach (Button button in buttons.Values)
            {
                button.Enabled = true;
            }
            ShowButton(ButtonTag.Next, !last);
            ShowButton(ButtonTag.Finish, id == DialogId.Finish);
            // Back shows only after at least one Next and never on the Process or Finish step.
            ShowButton(ButtonTag.Back, history.Count > 0 && !last);
            ShowButton(ButtonTag.Continue, false);
            ShowButton(ButtonTag.ContinueMaintenance, false);
            ShowButton(ButtonTag.Print, panel is IPrintPanel);
            Controls.Add(panel);
            panel.Show(session);
            // The header texts are read after Show, so a panel can set them from the session while
            // it fills itself.
            header.Caption = panel.DialogHeader;
            header.SubCaption = panel.DialogSubCaption;
            if (panel is IPanelProcess process)
            {
                // ProcessFinished is handled through BeginInvoke, so the button change runs on the
                // UI thread whichever thread raises the event.
                process.ProcessFinished += (s, e) => BeginInvoke((Action)(() => ShowButton(e.Tag, e.Enable)));
                // StartProcess is queued instead of called, so it runs after ShowStep returns. If
                // the panel has no handle yet, the start waits for HandleCreated, because
                // BeginInvoke cannot run before that.
                if (panel.IsHandleCreated)
                {
                    BeginInvoke((Action)process.StartProcess);
                }
                else
                {
                    panel.HandleCreated += (s, e) => BeginInvoke((Action)process.StartProcess);
                }
            }
        }

        private void Next()
        {
            // UpdateSession runs only on valid input. The step moves on only when both calls give
            // Success.
            ErrorState state = currentPanel.ValidateInput();
            if (state == ErrorState.Success)
            {
                state = currentPanel.UpdateSession(session);
            }
            if (state != ErrorState.Success)
            {
                // Panels show their own message for the states listed in PanelReportedStates, so
                // only other failures get a message box. In every failure the step stays where it
                // is.
                if (!PanelReportedStates.Contains(state))
                {
                    UtilityMessage.Show(this, SessionData.GetErrorText(state), MessageBoxIcon.Hand);
                }
                return;
            }
            // The step is pushed before the next one is chosen, so the fallback below already
            // treats it as visited.
            history.Push(currentId);
            // While no method is chosen the method comes first. The sequence may have been rebuilt
            // by the step; a step that left it goes on with the first step not yet shown.
            IList<DialogId> sequence = session.Sequence;
            int index = sequence.IndexOf(currentId);
            // For example, with Method Undefined and the sequence Method, ActivationId, Next from
            // Task goes to Method, and Next from Method then takes index 0 + 1, which is
            // ActivationId. With the sequence ActivationId, ProductList and a current step not in
            // it, the first step not in history is shown.
            DialogId[] next = session.Method == ActivationMethod.Undefined && sequence.Contains(DialogId.Method) && currentId != DialogId.Method ? new[] { DialogId.Method }
                : index >= 0 ? sequence.Skip(index + 1).Take(1).ToArray() : sequence.Where(step => !history.Contains(step)).Take(1).ToArray();
            // Nothing follows, for example after the last step of the sequence, so the wizard
            // closes.
            if (next.Length == 0)
            {
                Close();
                return;
            }
            ShowStep(next[0]);
        }

        private void Back()
        {
            // The popped step gets a fresh panel, and the session still holds what UpdateSession
            // wrote when that step was left.
            if (history.Count > 0)
            {
                ShowStep(history.Pop());
            }
        }

        /// <summary>
        /// Starts the sequence again for the next product.
        /// </summary>
        private void Continue()
        {
            // The panel's input is saved and its result ignored, then the session state is
            // cleared. session.Method is then assigned its current value, so its setter runs after
            // the clear. Clearing the history hides Back on the restarted sequence.
            currentPanel.UpdateSession(session);
            session.ClearSessionState();
            session.Method = session.Method;
            history.Clear();
            ShowStep(session.Sequence[0]);
        }

        private void ShowSupport()
        {
            // ShowDialog does not dispose the form when it closes, so the using block does.
            using (DisplaySupport support = new DisplaySupport(Resources.ToolNameServer, Resources.SupportTitle, Resources.SupportText, "SupportText.rtf"))
            {
                support.ShowDialog(this);
            }
        }

        private void ShowHelp()
        {
            try
            {
                // Opens the help file with the program Windows associates with it. A
                // Win32Exception, such as the one for a missing file, shows its message and the
                // path instead; other exceptions are not caught.
                Process.Start(Settings.Tool.HelpFile);
            }
            catch (Win32Exception exception)
            {
                UtilityMessage.Show(this, exception.Message + "\n" + Settings.Tool.HelpFile, MessageBoxIcon.Information);
            }
        }
    }
}
