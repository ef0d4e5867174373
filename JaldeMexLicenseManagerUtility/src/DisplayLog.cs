/*
 * Shows the server's log file in a read-only text box and lets the user filter it and change the
 * logging level, both of which live under one HKLM registry key. Load fills the two combo boxes,
 * builds the text box's context menu, checks whether the user is an administrator and then calls
 * FillEntries. FillEntries copies the log to a temporary file, filters its comma-separated lines
 * by the chosen display mode, and shows the result scrolled to the end. Setting a combo's index in
 * code raises its change event, so two flags mute those events while Load or the level handler
 * sets an index itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Display the log window.
    /// </summary>
    public partial class DisplayLog : Form
    {
        /// <summary>
        /// Registry path below HKEY_LOCAL_MACHINE that both LogLevel and LogPath read, and that
        /// LogLevel's setter writes.
        /// </summary>
        private static readonly string _licenseRegKeyName = string.Format(CultureInfo.InvariantCulture,
            "Software\\JaldeMex\\{0}\\{1}\\License", "Floating License Manager",
            "02.09");

        /// <summary>
        /// Menu items are kept in fields so ContextMenuOpen can enable or disable them and Dispose
        /// can release them.
        /// </summary>
        private ToolStripMenuItem _copyItem;
        private ToolStripMenuItem _selectAllItem;
        private ToolStripMenuItem _selectTodayItem;

        /// <summary>
        /// While true, cbxDisplay_SelectedIndexChanged skips FillEntries; Load sets it around the
        /// first SelectedIndex assignment.
        /// </summary>
        private bool _discardDisplayIndexChanged;
        /// <summary>
        /// While true, cbxLogLevel_SelectedIndexChanged returns at once, so a selection set in code
        /// asks no confirmation and writes nothing.
        /// </summary>
        private bool _discardLogLevelChanged;

        /// <summary>
        /// Set once in Load; non-administrators get a disabled level combo and a hover tooltip on
        /// its label instead.
        /// </summary>
        private bool _isAdmin;

        private readonly ToolTip _toolTip = new ToolTip();

        #region Constructor

        /// <summary>
        /// Initializes a new <see cref="T:DisplayLog"/> class.
        /// </summary>
        public DisplayLog()
        {
            InitializeComponent();
        }

        #endregion

        #region Windows event handlings

        /// <summary>
        /// Event when the main window is loaded.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void DisplayLog_Load(object sender, EventArgs e)
        {
            // initialize controls with resource string
            btnClose.Text = Properties.Resources.ButtonClose;

            lblDisplay.Text = Properties.Resources.ShowLogLblDisplayText;
            cbxDisplay.Items.Add(Properties.Resources.ShowLogCbxDisplayOnlyErrors);
            cbxDisplay.Items.Add(Properties.Resources.ShowLogCbxDisplayErrorAndWarnings);
            cbxDisplay.Items.Add(Properties.Resources.ShowLogCbxDisplayAllEntries);

            // Muted so the log is read once, by the FillEntries call at the end of Load, not here
            // as well.
            _discardDisplayIndexChanged = true;
            cbxDisplay.SelectedIndex = 0;
            _discardDisplayIndexChanged = false;

            lblLogLevel.Text = Properties.Resources.ShowLogLblLogLevelText;

            cbxLogLevel.Items.Add(Properties.Resources.ShowLogCbxLogLevelEntry1);
            cbxLogLevel.Items.Add(Properties.Resources.ShowLogCbxLogLevelEntry2);
            cbxLogLevel.Items.Add(Properties.Resources.ShowLogCbxLogLevelEntry3);
            cbxLogLevel.Items.Add(Properties.Resources.ShowLogCbxLogLevelEntry4);
            cbxLogLevel.Items.Add(Properties.Resources.ShowLogCbxLogLevelEntry5);

            // Level 1 to 5 maps to combo index 0 to 4; a stored value outside 1..Items.Count
            // leaves the combo with no selection.
            int currentLogLevel = LogLevel;
            if (currentLogLevel > 0 && currentLogLevel <= cbxLogLevel.Items.Count)
            {
                _discardLogLevelChanged = true;
                cbxLogLevel.SelectedIndex = currentLogLevel - 1;
                _discardLogLevelChanged = false;
            }

            // install context menu
            var contextMenu = new ContextMenuStrip();

            string copyText = Properties.Resources.ShowLogContextMenuCopy;
            string selectAllText = Properties.Resources.ShowLogContextMenuSelectAll;
            string selectTodayText = Properties.Resources.ShowLogContextMenuSelectToday;

            // Shortcuts are Ctrl+C for copy, Ctrl+A for select all and Ctrl+Shift+A for select
            // today.
            _copyItem = new ToolStripMenuItem(copyText, null, ContextMenuCopyAction, Keys.C | Keys.Control);
            _selectAllItem = new ToolStripMenuItem(selectAllText, null, ContextMenuSelectAllAction,
                Keys.A | Keys.Control);
            _selectTodayItem = new ToolStripMenuItem(selectTodayText, null, ContextMenuSelectTodayAction,
                Keys.A | Keys.Shift | Keys.Control);

            contextMenu.Items.Add(_copyItem);
            contextMenu.Items.Add(_selectAllItem);
            contextMenu.Items.Add(_selectTodayItem);
            contextMenu.Opening += ContextMenuOpen;
            tbxLog.ContextMenuStrip = contextMenu;

            btnSelectInExplorer.Text = Properties.Resources.ShowLogSelectInExplorer;

            // initialize title
            Text = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ShowLogTitle,
                Properties.Resources.ToolNameServer);
            Icon = Properties.Resources.FloatingLicenseManagerIcon;

            WindowsIdentity identity = WindowsIdentity.GetCurrent();

            // If no identity is returned, _isAdmin stays false and the level combo is disabled.
            if (identity != null)
            {
                var principal = new WindowsPrincipal(identity);
                _isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

            if (!_isAdmin)
            {
                cbxLogLevel.Enabled = false;
            }

            // Runs last, after the display combo has its index, because FillEntries filters by
            // cbxDisplay.SelectedIndex.
            FillEntries();
        }

        /// <summary>
        /// After main window is created.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void DisplayLog_Shown(object sender, EventArgs e)
        {
            // Scrolls again once the form is visible.
            ScrollDownTextBox();
        }

        /// <summary>
        /// Click on Close or X button.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // free memory
            tbxLog.Lines = new[] {""};

            Close();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the logging level.
        /// </summary>
        /// <value>The logging level.</value>
        public int LogLevel
        {
            get
            {
                // Returns 1 when the key, the value or a parsable integer is missing. The value is
                // parsed from its ToString text, so both a number and a numeric string are read.
                int level = 1;
                RegistryKey key = Registry.LocalMachine.OpenSubKey(_licenseRegKeyName, false);

                if (key != null)
                {
                    object levelAsObject = key.GetValue("LogLevel");

                    if (levelAsObject != null)
                    {
                        if (int.TryParse(levelAsObject.ToString(), out int parsedLevel))
                        {
                            level = parsedLevel;
                        }
                    }
                    key.Dispose();
                }

                return level;
            }

            set
            {
                try
                {
                    // Opened writable; if the key does not exist nothing is written and no error
                    // is raised, so callers read LogLevel back to learn whether the write took
                    // effect.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(_licenseRegKeyName, true);

                    key?.SetValue("LogLevel", value);
                    key?.Dispose();
                }
                catch (System.Security.SecurityException)
                {
                    // silently ignore security exception
                }
                catch (ObjectDisposedException)
                {
                    // silently ignore ObjectDisposed exception (maybe deleted in meantime)
                }
                catch (UnauthorizedAccessException)
                {
                    // silently ignore UnauthorizedAccess exception
                }
            }
        }

        /// <summary>
        /// Gets the log file path.
        /// </summary>
        /// <value>The log file path.</value>
        public static string LogPath
        {
            get
            {
                // default path
                string path = Path.Combine(Path.GetTempPath(), "License Manager_reg.log");

                RegistryKey key = Registry.LocalMachine.OpenSubKey(_licenseRegKeyName, false);

                if (key != null)
                {
                    if (key.GetValue("LogPath") is string valueFromRegistry)
                    {
                        // Environment variables in the stored path, written as %NAME%, are
                        // replaced by their values.
                        path = Environment.ExpandEnvironmentVariables(valueFromRegistry);
                    }
                    key.Dispose();
                }

                return path;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the textbox with the log file entries.
        /// </summary>
        /// <exception cref="System.FileNotFoundException">Log file does not exists</exception>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        private void FillEntries()
        {
            // DoEvents lets the form paint the waiting text before the blocking read below.
            tbxLog.Text = Properties.Resources.ShowLogPleaseWait;
            Application.DoEvents();

            Cursor savedCursor = Cursor;
            Cursor = Cursors.WaitCursor;

            string[] lines;

            try
            {
                // Lines are read from a copy in the temp folder, so the real log file is opened
                // only for the copy; the true argument overwrites the empty file GetTempFileName
                // creates.
                string tempFile = Path.GetTempFileName();
                File.Copy(LogPath, tempFile, true);

                using (FileStream fileStream = File.OpenRead(tempFile))
                {
                    try
                    {
                        // Applies the copy's access rules to the open copy; on a platform without
                        // such rules the exception is swallowed and reading goes on.
                        fileStream.SetAccessControl(new FileSecurity(tempFile, AccessControlSections.Access));
                    }
                    catch (PlatformNotSupportedException)
                    {
                        // Mono has no Windows access control lists; the copy keeps its own rights.
                    }

                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        string line;

                        int numberOfLines = 0;

                        // First pass only counts lines, so the array can be sized before the
                        // second pass fills it.
                        while (streamReader.ReadLine() != null)
                        {
                            numberOfLines++;
                        }

                        lines = new string[numberOfLines];

                        int index = 0;

                        // Rewinds the stream for the second pass; index < numberOfLines keeps
                        // writes inside the array.
                        fileStream.Position = 0;

                        while ((line = streamReader.ReadLine()) != null && index < numberOfLines)
                        {
                            // At most 7 fields, so commas inside the message stay in field 6; a
                            // line with 9 commas gives 7 fields whose last holds everything after
                            // the sixth comma.
                            string[] splittedLine = line.Split(new[] {','}, 7);

                            if (splittedLine.Length < 7)
                            {
                                // Lines with fewer than 7 fields show as "???" in every display
                                // mode, so malformed lines still appear when only errors are
                                // shown.
                                lines[index++] = "???";
                            }
                            else
                            {
                                switch (cbxDisplay.SelectedIndex)
                                {
                                    // Only errors
                                    case 0:
                                        // CalendarWeek,Date,Time,Level,ReadWriteFile,Thread,Message
                                        if (splittedLine[3] == "ERR")
                                        {
                                            // Errors-only mode keeps field 0, field 1 and the
                                            // message, e.g. week 12 gives "12 <date>: Disk full"
                                            // and drops time, level, file and thread.
                                            lines[index++] = splittedLine[0] + " " + splittedLine[1] + ": " +
                                                             splittedLine[6];
                                        }

                                        break;

                                    // Errors and warnings
                                    case 1:
                                        // CalendarWeek,Date,Time,Level,ReadWriteFile,Thread,Message
                                        if ((splittedLine[3] == "ERR") || (splittedLine[3] == "WAR"))
                                        {
                                            // Same shape as errors-only, with the level tag in
                                            // parentheses so ERR and WAR lines can be told apart.
                                            lines[index++] = splittedLine[0] + " " + splittedLine[1] + " (" +
                                                             splittedLine[3] + "): " + splittedLine[6];
                                        }

                                        break;

                                    // All
                                    default:
                                        // Index 2, or no selection, shows the line unchanged.
                                        lines[index++] = line;

                                        break;
                                }
                            }
                        }

                        // Filters skip lines, so the array is trimmed to the count actually
                        // filled; a file of 100 lines with 3 errors ends as 3 entries.
                        Array.Resize(ref lines, index);
                    }
                }

                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
            }

            catch (Exception e)
            {
                // Any failure, including a missing log file, replaces the whole display with this
                // single line instead of raising to the caller.
                lines = new string[] {"error reading log file: " + e.Message};
            }

            tbxLog.SuspendLayout();
            tbxLog.Lines = lines;
            tbxLog.ResumeLayout();
            lines = null;

            // Restored on both the success and the error path, since the catch above ends
            // normally.
            Cursor = savedCursor;

            // Called after Lines is set because ScrollDownTextBox measures the new last line.
            ScrollDownTextBox();

            Application.DoEvents();

            // otherwise in some cases window is behind main window
            BringToFront();
        }

        private void ScrollDownTextBox()
        {
            // Puts the caret at the start of the last line and scrolls to it; for "ab\r\ncde"
            // TextLength is 7, the last line has length 3, so SelectionStart becomes 4.
            int moveBy = tbxLog.Lines.Length;

            if (moveBy > 0)
            {
                int lastLineLen = tbxLog.Lines[moveBy - 1].Length;

                if (lastLineLen > 1)
                {
                    tbxLog.SelectionStart = tbxLog.TextLength - lastLineLen;
                }
                else if (tbxLog.TextLength > 0)
                {
                    tbxLog.SelectionStart = tbxLog.TextLength - 1;
                }

                tbxLog.ScrollToCaret();
            }

            tbxLog.Focus();
        }

        #endregion

        #region Local event handlings

        /// <summary>
        /// Every change of display mode reads the log file again from disk.
        /// </summary>
        private void cbxDisplay_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_discardDisplayIndexChanged)
            {
                FillEntries();
            }
        }

        private void cbxLogLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_discardLogLevelChanged)
            {
                return;
            }

            int oldLevel = LogLevel;
            // Combo index 0 to 4 stands for level 1 to 5.
            int newLevel = cbxLogLevel.SelectedIndex + 1;

            if (oldLevel == newLevel)
            {
                return;
            }

            string productName = Properties.Resources.ToolNameServer;

            string message = string.Format(CultureInfo.InvariantCulture,
                UtilityLiterals.Plaintext(Properties.Resources.ShowLogCbxLogLevelConfirmation), productName, oldLevel, newLevel);

            // The extra hint is added only when crossing from 3 or lower to above 3: 2 to 4 adds
            // it, 4 to 5 and 5 to 2 do not.
            if (newLevel > 3 && oldLevel <= 3)
            {
                message += "\n\n" + string.Format(CultureInfo.InvariantCulture,
                        UtilityLiterals.Plaintext(Properties.Resources.ShowLogCbxLogLevelConfHint), productName);
            }

            if (UtilityMessage.Show(this, message, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // The setter ignores missing keys and access errors, so this may store nothing.
                LogLevel = newLevel;
            }

            // A declined change, or one the registry did not take, shows the stored level again.
            if (LogLevel != newLevel)
            {
                _discardLogLevelChanged = true;
                // A stored level outside 1..Items.Count, such as 7, clears the selection with -1.
                cbxLogLevel.SelectedIndex = oldLevel > 0 && oldLevel <= cbxLogLevel.Items.Count ? oldLevel - 1 : -1;
                _discardLogLevelChanged = false;
            }
        }

        private void btnSelectInExplorer_Click(object sender, EventArgs e)
        {
            try
            {
                // Explorer's /select switch opens the folder with the log file highlighted; the
                // path is quoted so spaces in it survive.
                System.Diagnostics.Process.Start("explorer", "/select,\"" + LogPath + "\"");
            }
            catch (Exception exception)
            {
                UtilityMessage.Show(this, "error opening explorer: " + exception.Message, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Menu items are re-evaluated each time the menu opens, since selection and text change
        /// between openings.
        /// </summary>
        private void ContextMenuOpen(object sender, EventArgs e)
        {
            _copyItem.Enabled = !string.IsNullOrEmpty(tbxLog.SelectedText);
            // Select-today is offered only when the last shown line holds today's date.
            _selectTodayItem.Enabled = IsTodayContained();
        }

        private void ContextMenuCopyAction(object sender, EventArgs e)
        {
            tbxLog.Copy();
        }

        private void ContextMenuSelectAllAction(object sender, EventArgs e)
        {
            tbxLog.Focus();
            tbxLog.SelectAll();
        }

        private bool IsTodayContained()
        {
            bool contained = false;
            // Only the last line is checked for today's date, formatted month-day-year with
            // invariant culture to match the log's date field.
            int pos = tbxLog.Lines.Length;

            if (pos > 0)
            {
                string lastText = tbxLog.Lines[pos - 1];
                string today = DateTime.Now.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);

                if (lastText.IndexOf(today, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    contained = true;
                }
            }

            return contained;
        }

        private void ContextMenuSelectTodayAction(object sender, EventArgs e)
        {
            tbxLog.Focus();

            string today = DateTime.Now.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
            // Finds the first occurrence of today's date anywhere in the text and selects from
            // there to the end; with no match the selection is left as it was.
            int pos = tbxLog.Text.IndexOf(today, StringComparison.OrdinalIgnoreCase);

            if (pos >= 0)
            {
                tbxLog.SelectionStart = pos;
                tbxLog.SelectionLength = tbxLog.Text.Length - pos;
            }
        }

        private void lblLogLevel_MouseEnter(object sender, EventArgs e)
        {
            // The tooltip shows only for non-administrators, explaining the disabled level combo.
            if (sender is IWin32Window owner)
            {
                if (!_isAdmin)
                {
                    string tooltip = string.Format(CultureInfo.InvariantCulture,
                        Properties.Resources.ShowLogToolTipCbxLogLevel, Properties.Resources.ToolNameServer);

                    // Shown one pixel below the label's bottom edge for 8000 milliseconds.
                    _toolTip.Show(tooltip, owner, 0, lblLogLevel.Height + 1, 8000);
                }
            }
        }

        private void lblLogLevel_MouseLeave(object sender, EventArgs e)
        {
            if (sender is IWin32Window owner)
            {
                if (!_isAdmin)
                {
                    _toolTip.Hide(owner);
                }
            }
        }

        private void lblLogLevel_Resize(object sender, EventArgs e)
        {
            // Keeps the level combo directly after the label's right edge when a longer resource
            // text widens the label.
            cbxLogLevel.SetBounds(lblLogLevel.Location.X + lblLogLevel.Size.Width, cbxLogLevel.Location.Y,
                cbxLogLevel.Width, cbxLogLevel.Height);
        }

        private void lblDisplay_SizeChanged(object sender, EventArgs e)
        {
            // Moves the display combo to the label's right edge, then places the level label 5% of
            // the combo's width beyond its start; label at 2 with width 44 puts the combo at 46,
            // and 143 * 105 / 100 = 150 puts the level label at 196.
            cbxDisplay.SetBounds(lblDisplay.Location.X + lblDisplay.Size.Width, cbxDisplay.Location.Y, cbxDisplay.Width,
                cbxDisplay.Height);
            lblLogLevel.SetBounds(cbxDisplay.Location.X + (cbxDisplay.Size.Width * 105 / 100), lblLogLevel.Location.Y,
                lblLogLevel.Width, lblLogLevel.Height);
        }

        #endregion

        #region Dispose the used resources

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">If disposing equals true, managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            // Releases the menu items and tooltip created in code, which the designer's components
            // container does not own.
            if (disposing)
            {
                if (_copyItem != null)
                {
                    _copyItem.Dispose();
                }

                if (_selectAllItem != null)
                {
                    _selectAllItem.Dispose();
                }

                if (_selectTodayItem != null)
                {
                    _selectTodayItem.Dispose();
                }

                if (_toolTip != null)
                {
                    _toolTip.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
