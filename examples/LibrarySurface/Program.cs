using System;
using System.Windows.Forms;
using JaldeMex.LicenseManager.Utility;

namespace LibrarySurface
{
    /// <summary>
    /// Does the full manager's part with the utility's library surface: reads a licence server's
    /// options file, lists the installed licences and opens the log, a question and the clock
    /// warning. Usage: LibrarySurface [licence server address]
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string server = args.Length > 0 ? args[0] : "127.0.0.1";
            using (SessionData session = new SessionData())
            {
                session.ReadOptionFileFromServer(server, session);
                Console.WriteLine("Options file of " + server + ":");
                foreach (string line in session.OptionFileContentFormattedAsList ?? new System.Collections.Generic.List<string>())
                {
                    Console.WriteLine("  " + line);
                }

                Console.WriteLine("Installed licences (" + session.ReloadLicenses() + "):");
                foreach (LicenseData license in session.LocalLicenses)
                {
                    Console.WriteLine("  {0} {1} {2} {3} seats, {4}", license.ProductName, license.ProductVersion, license.FulfillmentId, license.SeatCount, license.Status);
                }
            }

            using (DisplayLog log = new DisplayLog())
            {
                log.ShowDialog();
            }
            using (ComboBox choices = new ComboBox())
            {
                choices.Items.AddRange(new object[] { "Return", "Transfer" });
                using (DisplayQuestion question = new DisplayQuestion("Question", "What shall happen to the licence?", choices.Items, 0))
                {
                    Console.WriteLine("Answer: " + question.ShowDialog() + ", choice " + question.SelectedIndex);
                }
            }
            UtilityFunctions.ShowWarningMessage(true);
        }
    }
}
