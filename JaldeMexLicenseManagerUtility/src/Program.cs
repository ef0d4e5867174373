/*
 * Starts the tool. Main parses the arguments into a session, sets the UI culture from the session
 * language and stops with a message on a command-line error. It then shows a loading window while
 * connecting. For a Return, Repair or Update given on the command line, it narrows the products to
 * the licences found for the given ids before running the wizard. CreateProgressLog appends one
 * comma-separated line per call, serialised by a lock.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    internal static class Program
    {
        /// <summary>
        /// Serialises appends from different threads of this process.
        /// </summary>
        private static readonly object LogLock = new object();

        /// <summary>
        /// Starts the wizard with the task, products and methods of the command line.
        /// </summary>
        [STAThread]
        internal static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            CommandLineClass line = new CommandLineClass(args);
            using (SessionData session = new SessionData(line))
            {
                // The language value is taken as an LCID; for example, 1033 gives that culture's
                // resources.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo((int)session.Language);
                if (session.CommandLine.Error != CommandLineError.None)
                {
                    // Falls back to the generic command-line error text when no message was
                    // recorded.
                    UtilityMessage.Show(null, string.IsNullOrEmpty(session.CommandLine.ErrorMessage) ? SessionData.GetErrorText(ErrorState.InvalidCommandLine) : session.CommandLine.ErrorMessage, MessageBoxIcon.Error);
                    return;
                }

                using (LoadingEntertainer load = new LoadingEntertainer(session, ProgressType.ConnectingOnLoad))
                {
                    load.ShowSimple();
                }

                // A run with only /lang or /expert leaves Used false, so the session's products
                // stay as loaded.
                if (line.Used && (line.Task == UtilityTask.Return || line.Task == UtilityTask.Repair || line.Task == UtilityTask.Update))
                {
                    session.Products.Clear();
                    // Ids with no licence are skipped without notice, and the last one found
                    // becomes the selection. With ids A and B both found, B is selected.
                    foreach (string id in line.ActivationIds)
                    {
                        LicenseData license = session.FindLicenseById(id);
                        if (license != null)
                        {
                            session.Products.Add(license);
                            session.SelectedProduct = license;
                        }
                    }
                    // When no id matched, the wizard is not started.
                    if (session.Products.Count == 0)
                    {
                        UtilityMessage.Show(null, SessionData.GetErrorText(ErrorState.NoMatchEntry), MessageBoxIcon.Error);
                        return;
                    }
                    // The sequence depends on the products found.
                    session.Method = session.Method;
                }

                Application.Run(new WizardDialog(session));
            }
        }

        /// <summary>
        /// Appends a line CalendarWeek,Date,Time,Level,ReadWriteFile,Thread,Message to the log file.
        /// </summary>
        internal static void CreateProgressLog(string message, string level)
        {
            DateTime now = DateTime.Now;
            // A two-digit week number such as "CW07", counted with Monday as the first day and the
            // first four-day week as week one.
            int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(now, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            // Line breaks in the message become spaces, so each entry stays on one line.
            string entry = string.Join(",", "CW" + week.ToString("00", CultureInfo.InvariantCulture), now.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture),
                now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture), level, "LicenseManagerUtility", Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture),
                (message ?? string.Empty).Replace(Environment.NewLine, " "));
            lock (LogLock)
            {
                try
                {
                    // Appending inside the lock keeps lines from different threads from
                    // interleaving.
                    File.AppendAllText(DisplayLog.LogPath, entry + Environment.NewLine);
                }
                catch (IOException)
                {
                    // Logging never stops the tool.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
