/*
 * TestEnvironment gives each test a fresh temporary folder as the engine store through
 * ACTBRICK_STORE and makes the test assembly's folder current. It also runs a WinForms timer that
 * closes message boxes and records their text; Dispose stops the timer, disposes open forms and
 * deletes both folders. WizardDriver builds or wraps a WizardDialog and acts on it as a user
 * would. It pumps the message loop after each action, so the wizard's handlers have run before the
 * test checks the panel. Field reads private fields by reflection, which is how tests reach
 * controls on the current panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Forms;
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility;

namespace LicenseManager.Tests
{
    /// <summary>
    /// Gives each test its own engine storage folder and drives forms as a user does.
    /// </summary>
    public class TestEnvironment : IDisposable
    {
        public const string ValidId = "ABCD-EFGH-JKLM-NPQR";

        /// <summary>
        /// The GUID in "N" form is 32 hex digits without dashes, so every instance gets its own
        /// store folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "lmtest-" + Guid.NewGuid().ToString("N"));

        /// <summary>Texts of the message boxes closed by <see cref="Pump"/>.</summary>
        public readonly List<string> Messages = new List<string>();

        /// <summary>Closes message boxes, also while they run their own modal loop.</summary>
        private readonly Timer closer = new Timer { Interval = 100 };

        /// <summary>
        /// The WinForms timer only ticks while a message loop runs: either in Pump, or inside a
        /// modal message box's own loop, which is how boxes shown by Main get closed.
        /// </summary>
        public TestEnvironment()
        {
            closer.Tick += (sender, e) => CloseMessageBoxes();
            closer.Start();
            Directory.CreateDirectory(Folder);
            // This is set before any session is created, so the engine uses this folder instead of
            // a shared one.
            Environment.SetEnvironmentVariable("ACTBRICK_STORE", Folder);
            // Makes relative paths such as "JaldeMex Shared" in WriteAsr and Dispose land in the
            // test assembly's folder.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(TestEnvironment).Assembly.Location));
        }

        public void Dispose()
        {
            // The timer is disposed first, so no tick runs while the forms are being torn down.
            closer.Dispose();
            // The list is copied first, because disposing a form removes it from OpenForms during
            // the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Dispose();
            }
            Directory.Delete(Folder, true);
            // This folder exists only if WriteAsr ran; the relative path uses the current folder
            // set in the constructor.
            if (Directory.Exists("JaldeMex Shared"))
            {
                Directory.Delete("JaldeMex Shared", true);
            }
        }

        /// <summary>Writes a product's ASR file where the utility looks for them.</summary>
        public static string WriteAsr(string fulfillmentId, string activationId, string product)
        {
            // For example, "Designer" and "FID-9" give JaldeMex Shared/Designer/1/SC_FID-9.asr.
            string folder = Path.Combine("JaldeMex Shared", product, "1");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "SC_" + fulfillmentId + ".asr");
            File.WriteAllText(file, "<Response><FulfillmentId>" + fulfillmentId + "</FulfillmentId><FulfillmentDictionary><Entries>"
                + "<Entry><key>features</key><Value>INCREMENT SN=" + activationId + " PN=PN-1</Value></Entry>"
                + "<Entry><key>ProductId</key><Value>Name=" + product + ";Version=2.1</Value></Entry>"
                + "<Entry><key>Expiry</key><Value>permanent</Value></Entry></Entries></FulfillmentDictionary></Response>");
            return file;
        }

        /// <summary>
        /// The product name is "Product " plus the fulfillment ID, so License("FID-9", …) gives
        /// "Product FID-9" with version "1.0". Defaults are no concurrent seats and one hybrid
        /// seat.
        /// </summary>
        public static TSLicenseInfo License(string fulfillmentId, string activationId, uint concurrent = 0, uint hybrid = 1)
        {
            return new TSLicenseInfo { ProductName = "Product " + fulfillmentId, ProductVersion = "1.0", FulfillmentId = fulfillmentId, ActivationId = activationId, ConcurrentCount = concurrent, HybridCount = hybrid };
        }

        /// <summary>Runs the message loop for a while, closing any message box that opens.</summary>
        public void Pump(int milliseconds = 300)
        {
            // Each pass handles all pending messages, timer ticks included, then sleeps 10 ms so
            // the loop does not spin.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private void CloseMessageBoxes()
        {
            // Boxes are found by their form type name and read through a private field. The text
            // is stored before Close, and the copy into an array keeps the loop valid while closed
            // forms leave OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
            {
                Messages.Add((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                form.Close();
            }
        }

        /// <summary>Pumps until the condition holds or the time is up.</summary>
        public bool WaitFor(Func<bool> condition, int seconds = 20)
        {
            // Checks between 100 ms pumps. The final call re-checks, so a condition that became
            // true at the deadline still returns true.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Pump(100);
            }
            return condition();
        }

        public static T Field<T>(object owner, string name)
        {
            // The search climbs from the runtime type through its base types, because GetField
            // with NonPublic and Instance does not return private fields declared on a base class.
            // If no type has the field, it throws naming the runtime type.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }

    /// <summary>
    /// The wizard, shown in-process, with the clicks of a user.
    /// </summary>
    public sealed class WizardDriver
    {
        private readonly TestEnvironment environment;

        /// <summary>
        /// Order matters: the UI culture is set from the session's language before the dialog is
        /// built, and the connection check also runs first. The final pump lets the first panel
        /// appear before the test acts. The enum value is used as the culture number, so German
        /// gives 1031.
        /// </summary>
        public WizardDriver(TestEnvironment environment, params string[] args)
        {
            this.environment = environment;
            Session = new SessionData(new CommandLineClass(args));
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo((int)Session.Language);
            Session.CheckInternetConnection(true);
            Dialog = new WizardDialog(Session);
            Dialog.Show();
            environment.Pump();
        }

        /// <summary>Drives a wizard that the program itself has opened.</summary>
        public WizardDriver(TestEnvironment environment, WizardDialog dialog)
        {
            // This form does not create a session, so Session stays null, and it does not show or
            // pump the dialog.
            this.environment = environment;
            Dialog = dialog;
        }

        public SessionData Session { get; }

        public WizardDialog Dialog { get; }

        public Control Panel
        {
            // Single throws if no child, or more than one, has a type name starting with "Panel".
            get { return Dialog.Controls.Cast<Control>().Single(c => c.GetType().Name.StartsWith("Panel", StringComparison.Ordinal)); }
        }

        public T Control<T>(string name) where T : Control
        {
            // The name is the private field name on the current panel class, not the control's
            // Name property.
            return TestEnvironment.Field<T>(Panel, name);
        }

        public void Click(ButtonTag tag)
        {
            // An unclickable button fails the test with the tag and current panel name, instead of
            // the click quietly leaving the page as it is.
            Assert.True(Dialog.GetButton(tag).Visible && Dialog.GetButton(tag).Enabled, tag + " is not clickable on " + Panel.GetType().Name);
            Dialog.GetButton(tag).PerformClick();
            environment.Pump();
        }

        /// <summary>Picks the method radio button with the given text on the method step.</summary>
        public void ChooseMethod(string text)
        {
            // The radio buttons sit on the first child of the method panel, and the text must
            // match exactly one of them.
            Panel.Controls[0].Controls.OfType<RadioButton>().Single(r => r.Text == text).Checked = true;
            environment.Pump();
        }

        /// <summary>Types an activation ID and, for a new activation, the seats to use.</summary>
        public void EnterActivationId(string id, int seats = 1)
        {
            // The first grid row takes the ID in its first cell. When the row has more than two
            // cells, the seat count goes into the third cell and the second is set to "Specify".
            DataGridViewRow row = Control<DataGridView>("IdGrid").Rows[0];
            row.Cells[0].Value = id;
            if (row.Cells.Count > 2)
            {
                row.Cells[2].Value = seats.ToString();
                row.Cells[1].Value = "Specify";
            }
            environment.Pump();
        }

        /// <summary>
        /// This file does not import Xunit, so this nested class gives Click a short Assert.True
        /// that forwards to xUnit.
        /// </summary>
        private static class Assert
        {
            public static void True(bool condition, string message)
            {
                Xunit.Assert.True(condition, message);
            }
        }
    }
}
