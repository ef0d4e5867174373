/*
 * Exercises the utility's library surface outside the activation engine: reading the option file
 * from a local service host, the log viewer's filters, the vendor daemon log and the reread wait,
 * the phone activation memory, registry server settings, file checks, refused server calls,
 * fulfillment deletion and dialog layout. Most tests work inside a TestEnvironment and a
 * SessionData and assert on the returned ErrorState values. The form tests read private controls
 * through TestEnvironment.Field after calling Pump. Several tests write to places outside the
 * environment, such as the log path, a file under CommonApplicationData, the phone list and the
 * registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility;
using Xunit;

namespace LicenseManager.Tests
{
    public class LibrarySurfaceTests
    {
        /// <summary>
        /// The same session reads from hosts on different ports, and a read that fails in between
        /// must leave the earlier result in place.
        /// </summary>
        [Fact]
        public void OptionFileIsReadFromTheServersServiceAndAFailedReadKeepsTheLines()
        {
            using (new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                // The folder is created first because File.WriteAllText does not create missing
                // directories.
                Directory.CreateDirectory(Path.GetDirectoryName(OptionFileHost.OptionsFile));
                // Three lines are written with CRLF endings, the middle one empty. The read must
                // give only the two nonempty lines, without their line ends.
                File.WriteAllText(OptionFileHost.OptionsFile, "INCLUDE f1 USER alice\r\n\r\nMAX 2 f2 USER bob\r\n");
                using (new OptionFileHost(27012))
                {
                    Assert.Equal(ErrorState.Success, session.ReadOptionFileFromServer("127.0.0.1", session));
                }
                Assert.Equal(new[] { "INCLUDE f1 USER alice", "MAX 2 f2 USER bob" }, session.OptionFileContentFormattedAsList);

                // Nothing listens now: the read fails and the earlier lines stay.
                Assert.Equal(ErrorState.ServiceNotAvailable, session.ReadOptionFileFromServer("127.0.0.1", session));
                Assert.Equal(2, session.OptionFileContentFormattedAsList.Count);

                // A refused port is passed over: the service is found on the next one.
                File.WriteAllText(OptionFileHost.OptionsFile, "EXCLUDE f3 USER carol\r\n");
                using (new OptionFileHost(27013))
                {
                    Assert.Equal(ErrorState.Success, session.ReadOptionFileFromServer("127.0.0.1", session));
                }
                // The list holds only the new line, so a successful read replaces the earlier
                // lines instead of adding to them.
                Assert.Equal(new[] { "EXCLUDE f3 USER carol" }, session.OptionFileContentFormattedAsList);

                // The last port of the range counts too.
                using (new OptionFileHost(27016))
                {
                    Assert.Equal(ErrorState.Success, session.ReadOptionFileFromServer("127.0.0.1", session));
                }
            }
        }

        /// <summary>
        /// Writes one log entry for each level and counts the lines shown under each of the three
        /// display filters.
        /// </summary>
        [Fact]
        public void TheLogShowsItsLinesThroughTheThreeFilters()
        {
            // File.Delete does not throw when the file is absent. Removing the log first leaves
            // only the three entries written below, one each for ERR, WAR and INF.
            File.Delete(DisplayLog.LogPath);
            Program.CreateProgressLog("an error", "ERR");
            Program.CreateProgressLog("a warning", "WAR");
            Program.CreateProgressLog("some information", "INF");
            using (TestEnvironment environment = new TestEnvironment())
            using (DisplayLog log = new DisplayLog())
            {
                log.Show();
                environment.Pump();
                ComboBox display = TestEnvironment.Field<ComboBox>(log, "cbxDisplay");
                TextBox text = TestEnvironment.Field<TextBox>(log, "tbxLog");
                List<int> counts = new List<int>();
                // With one entry per level, the asserted counts 1, 2 and 3 mean that each later
                // filter index shows one more entry than the one before. Empty lines, such as one
                // after a final line break, are not counted.
                for (int filter = 0; filter < 3; filter++)
                {
                    display.SelectedIndex = filter;
                    environment.Pump();
                    counts.Add(text.Lines.Count(line => line.Length > 0));
                }
                Assert.Equal(new[] { 1, 2, 3 }, counts);

                // The menu is opened at the text box's top-left corner, and _selectTodayItem must
                // then be enabled, since the entries were written in this run.
                text.ContextMenuStrip.Show(text, System.Drawing.Point.Empty);
                environment.Pump();
                Assert.True(TestEnvironment.Field<ToolStripMenuItem>(log, "_selectTodayItem").Enabled);
            }
        }

        [Fact]
        public void TheDaemonLogGivesTheLatestRereadTime()
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JaldeMex/Floating License Manager/FLEXnet Publisher License Server Manager/logs/schneide.log");
            Directory.CreateDirectory(Path.GetDirectoryName(log));
            // Four reread lines are written. The asserted result is the time in the last line,
            // which is also the latest: it falls on the following day and has a one-digit hour.
            // The third line's time is earlier than the second's.
            File.WriteAllText(log, "10:00:00 (schneide) Reread time: Mon Dec 14 2026 10:00:00\n10:05:00 (schneide) Reread time: Mon Dec 14 2026 12:30:45\n10:06:00 (schneide) Reread time: Mon Dec 14 2026 11:00:00\n9:05:07 (schneide) Reread time: Tue Dec 15 2026 9:05:07\n");
            Assert.Equal(new DateTime(2026, 12, 15, 9, 5, 7), UtilityFunctions.ReadVendorDaemonLogForLastReread());

            // The wait ends at once when the daemon reread after the change, else at the 30 s cap.
            using (new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                // The first change time precedes the latest reread in the log, so TotalWaitTime
                // must stay 0. The second change time comes after that reread, and starting from
                // 29000 leaves 1000 ms to the asserted total of 30000.
                session.LastTSChangeTime = new DateTime(2026, 12, 14, 12, 0, 0);
                new GimickServer().DelayVendorDaemonReRead(null, session, false);
                Assert.Equal(0, session.TotalWaitTime);
                session.LastTSChangeTime = new DateTime(2026, 12, 15, 13, 0, 0);
                session.TotalWaitTime = 29000;
                new GimickServer().DelayVendorDaemonReRead(null, session, false);
                Assert.Equal(30000, session.TotalWaitTime);
            }
            // Once the log is deleted, the reader must give DateTime.MinValue rather than throw.
            File.Delete(log);
            Assert.Equal(DateTime.MinValue, UtilityFunctions.ReadVendorDaemonLogForLastReread());
        }

        [Fact]
        public void PhoneActivationsAreRememberedAcrossSaveAndLoad()
        {
            // The entry is saved, removed from memory only, and then loaded back from the saved
            // list.
            PhoneActivationMemory.Add(new PhoneActivationInfo { FulfillmentId = "F-PHONE", ActivationId = TestEnvironment.ValidId, ProductName = "Designer" });
            Assert.True(PhoneActivationMemory.SaveList());
            PhoneActivationMemory.DeleteInfo("F-PHONE");
            Assert.Null(PhoneActivationMemory.GetInfo("F-PHONE"));

            PhoneActivationMemory.LoadList();
            Assert.Equal(TestEnvironment.ValidId, PhoneActivationMemory.GetInfo("F-PHONE-2").ActivationId);
            // The test entry is deleted and the list saved again, so the saved list is rewritten
            // without it.
            PhoneActivationMemory.DeleteInfo("F-PHONE");
            PhoneActivationMemory.SaveList();
        }

        /// <summary>
        /// Saves two servers and reads them back, then points the licence server's registry key at
        /// a temporary configuration file and reads its vendor daemons.
        /// </summary>
        [Fact]
        public void ServerSettingsAreSavedAndReadBack()
        {
            LicenseServerCollection servers = new LicenseServerCollection
            {
                new LicenseServer { AddressName = "alpha", Port = "27000", Portal = "8090" },
                new LicenseServer { AddressName = "beta", Port = "27001", Portal = "8090" },
            };
            // The installer creates the key; the settings are saved only into it.
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\JaldeMex\\Common\\License").Dispose();
            Settings.General.SaveServerSettings(servers);
            // Each server is compared by DisplayName, which is expected to join AddressName and
            // Port with a colon, as in alpha:27000.
            Assert.Equal(new[] { "alpha:27000", "beta:27001" }, Settings.General.GetServerSettings().Select(s => s.DisplayName));

            // The vendor daemons of the licence server's configuration; a comment among them is passed over.
            string config = Path.GetTempFileName();
            using (Microsoft.Win32.RegistryKey flexNet = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("Software\\FNPlm\\License Server\\lmadminZallanex"))
            {
                flexNet.SetValue("config", config);
            }
            // The XML comment sits before the only vendorDaemon element, and reading the
            // configuration must still succeed.
            File.WriteAllText(config, "<server><vendorDaemons><!-- ours --><vendorDaemon name=\"schneide\" /></vendorDaemons></server>");
            // The finally block removes the temporary file even when the assertion fails.
            try
            {
                Assert.Equal(ErrorState.Success, Settings.General.ConfiguredDaemons());
            }
            finally
            {
                File.Delete(config);
            }
        }

        [Fact]
        public void FileIntegrityAndSignatureChecks()
        {
            // The running test assembly must read as not corrupted. A path that does not exist
            // must raise FileNotFoundException rather than return a result.
            string file = typeof(LibrarySurfaceTests).Assembly.Location;
            Assert.False(CheckAndVerifyFileHelper.CheckFileIsCorruptedOrNot(file));
            Assert.Throws<FileNotFoundException>(() => CheckAndVerifyFileHelper.CheckFileIsCorruptedOrNot(file + ".missing"));
        }

        /// <summary>
        /// Every server-facing call must fail without adding anything to the session's lists.
        /// </summary>
        [Fact]
        public void ServerCallsAreRefusedAndKeepTheState()
        {
            using (new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                // The internet check must leave IsConnected false, the offline refresh must fail
                // with an empty list, and the server check must still be false after the failed
                // refresh.
                session.CheckInternetConnection();
                Assert.False(session.IsConnected);
                Assert.False(session.CheckServerConnection("127.0.0.1"));
                Assert.Equal(ErrorState.BrickFailed, session.RefreshOfflineLicenses("127.0.0.1", "27000"));
                Assert.Empty(session.OfflineAvailableLicenses);
                Assert.False(session.CheckServerConnection("127.0.0.1"));

                // Even for a valid activation ID, the lookup must leave UnregisteredLicenses
                // empty.
                UtilityLineItemInformation.GetUnregisteredLicenses(new[] { TestEnvironment.ValidId }, session);
                Assert.Empty(session.UnregisteredLicenses);
            }
        }

        [Fact]
        public void DeletingAFulfillmentRemovesItFromStorage()
        {
            using (new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                BrickStore.AddLicense(TestEnvironment.License("F-DEL", TestEnvironment.ValidId));
                session.ReloadLicenses();
                // The LicenseData from the reload is what gets deleted. After a second reload the
                // storage is empty, so deleting the same fulfillment ID again through a new
                // LicenseData must fail with BrickFailed.
                Assert.Equal(ErrorState.Success, session.DeleteFulfillment(session.LocalLicenses.Single()));
                session.ReloadLicenses();
                Assert.Empty(session.LocalLicenses);
                Assert.Equal(ErrorState.BrickFailed, session.DeleteFulfillment(new LicenseData { FulfillmentId = "F-DEL" }));
            }
        }

        /// <summary>
        /// Builds a question dialog and three reminder dialogs, then checks that each body is fully
        /// inside its dialog and holds the expected text and link.
        /// </summary>
        [Fact]
        public void DialogsShowTheirQuestionChoicesAndReminders()
        {
            using (TestEnvironment environment = new TestEnvironment())
            using (ComboBox choices = new ComboBox())
            {
                choices.Items.AddRange(new object[] { "Return", "Transfer" });
                using (DisplayQuestion question = new DisplayQuestion("Question", "What now?", choices.Items, 1))
                {
                    // The index passed last to the constructor, 1, must come back as
                    // SelectedIndex.
                    Assert.Equal(1, question.SelectedIndex);
                }
                using (AssignLicenseDialog register = new AssignLicenseDialog(FormType.RegisterLicenseDialog))
                using (AssignLicenseDialog assign = new AssignLicenseDialog(FormType.AssignLicenseReminder))
                using (AssignLicenseDialog deny = new AssignLicenseDialog(FormType.ReturnReminder))
                {
                    // The UI culture is set to English before the three dialogs receive their
                    // content, so resource lookups give the English texts asserted below.
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
                    Uri shortUri = new Uri("http://127.0.0.1/s");
                    register.RegisterLicenseDialog("Assign", "Licences", System.Drawing.SystemIcons.Information, "Proceed", "Close", shortUri, shortUri);
                    assign.AssignLicenseReminder("Register", TestEnvironment.ValidId, "Proceed", "Close", shortUri, shortUri);
                    deny.ReturnReminder("Return denied", "Seat in use", "OK", shortUri, shortUri);
                    // Each dialog is paired with a text that its body must contain. The same text
                    // serves as the failure message below.
                    Dictionary<AssignLicenseDialog, string> bodies = new Dictionary<AssignLicenseDialog, string>
                    {
                        { register, "Assign your licences" }, { assign, "These activation IDs are not registered yet" }, { deny, "Seat in use" },
                    };
                    foreach (KeyValuePair<AssignLicenseDialog, string> reminder in bodies)
                    {
                        reminder.Key.Show();
                        environment.Pump();
                        RichTextBox body = TestEnvironment.Field<RichTextBox>(reminder.Key, "richTextBox1");
                        // The body's client rectangle is mapped to screen coordinates and then
                        // into the dialog's client coordinates. It must lie wholly inside the
                        // dialog's client area, so the box is not cut off at the dialog's edge.
                        Assert.True(reminder.Key.ClientRectangle.Contains(reminder.Key.RectangleToClient(body.RectangleToScreen(body.ClientRectangle))), reminder.Value);
                        Assert.Contains(reminder.Value, body.Text);
                        // Both Uri arguments given to each dialog are the same, and their text
                        // must appear in the body.
                        Assert.Contains("http://127.0.0.1/s", body.Text);
                    }
                }
            }
        }
    }
}
