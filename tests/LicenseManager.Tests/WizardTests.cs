/*
 * Drives the wizard end to end through WizardDriver, each test in its own TestEnvironment.
 * Scenarios are a portal activation that writes a request file, request paths that keep the wizard
 * on its page, and completing from a response file. Also covered are a web activation against a
 * local HttpListener serving as the FNO server, a phone activation with short code, and a phone
 * return started by Program.Main from the command line. Tests check the current panel by its type
 * name, control texts through panel fields, and the message box texts the environment recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility;
using Xunit;

namespace LicenseManager.Tests
{
    public class WizardTests
    {
        /// <summary>
        /// The shared start goes task, then method with "By Web Portal", then one activation ID. It
        /// ends on PanelComplete, where the request file path is asked for.
        /// </summary>
        private static WizardDriver StartPortalActivation(TestEnvironment environment)
        {
            WizardDriver wizard = new WizardDriver(environment);
            Assert.Equal("PanelTask", wizard.Panel.GetType().Name);
            wizard.Click(ButtonTag.Next);
            Assert.Equal("PanelMethod", wizard.Panel.GetType().Name);
            wizard.ChooseMethod("By Web Portal");
            wizard.Click(ButtonTag.Next);
            wizard.EnterActivationId(TestEnvironment.ValidId);
            wizard.Click(ButtonTag.Next);
            Assert.Equal("PanelComplete", wizard.Panel.GetType().Name);
            return wizard;
        }

        [Fact]
        public void PortalActivationWritesTheRequestFileAndShowsTheInstructionsNamingIt()
        {
            using (TestEnvironment environment = new TestEnvironment())
            {
                WizardDriver wizard = StartPortalActivation(environment);
                // Going back and forward again checks that the ID grid keeps the typed ID.
                wizard.Click(ButtonTag.Back);
                Assert.Equal(TestEnvironment.ValidId, wizard.Control<DataGridView>("IdGrid").Rows[0].Cells[0].Value);
                wizard.Click(ButtonTag.Next);
                // The request file goes into the test's own folder, so Dispose removes it.
                string requestFile = Path.Combine(environment.Folder, "MyRequest.xml");
                wizard.Control<TextBox>("textInput").Text = requestFile;
                wizard.Click(ButtonTag.Next);

                Assert.Equal("PanelInstructPortal", wizard.Panel.GetType().Name);
                Assert.Contains(TestEnvironment.ValidId, File.ReadAllText(requestFile));
                // The instructions panel must name the exact path the request was written to, with
                // no error box along the way.
                Assert.Contains(requestFile, wizard.Control<RichTextBox>("rtb").Text);
                Assert.Empty(environment.Messages);
            }
        }

        /// <summary>
        /// Rows give the path and the resource names of the expected message boxes, in order. An
        /// empty path shows none, a non-ASCII path shows one, and a bare file name shows two.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("/tmp/Anfrageü.xml", "InvalidRequestFilePath")]
        [InlineData("Request.xml", "DirectoryNotExists", "CreateDirectoryFailed")]
        public void AnEmptyNonAsciiOrFolderlessRequestPathKeepsTheWizardOnItsPage(string path, params string[] messages)
        {
            using (TestEnvironment environment = new TestEnvironment())
            {
                WizardDriver wizard = StartPortalActivation(environment);
                wizard.Control<TextBox>("textInput").Text = path;
                // The click and pump are done here without the clickable check that
                // WizardDriver.Click adds.
                wizard.Dialog.GetButton(ButtonTag.Next).PerformClick();
                environment.Pump();

                Assert.Equal("PanelComplete", wizard.Panel.GetType().Name);
                // No request file may be written for any of these paths.
                Assert.False(File.Exists(path));
                // Resource names become the current texts through the error message resources
                // before comparing with the recorded boxes.
                Assert.Equal(messages.Select(JaldeMex.LicenseManager.Utility.Properties.ErrorMessage.ResourceManager.GetString), environment.Messages);
            }
        }

        [Fact]
        public void CompletingWithAResponseFileEndsInTheLicenceServersRefusal()
        {
            using (TestEnvironment environment = new TestEnvironment())
            {
                string response = Path.Combine(environment.Folder, "response.xml");
                // The response file carries an Action element with the valid ID, which the licence
                // server then refuses.
                File.WriteAllText(response, "<Response><Action id=\"" + TestEnvironment.ValidId + "\" /></Response>");
                WizardDriver wizard = new WizardDriver(environment);
                // On the task panel, this radio button starts completing a request instead of the
                // default task.
                wizard.Control<RadioButton>("radioComplete").Checked = true;
                wizard.Click(ButtonTag.Next);
                wizard.Control<TextBox>("textInput").Text = response;
                wizard.Click(ButtonTag.Next);

                Assert.Equal("PanelProcess", wizard.Panel.GetType().Name);
                // Processing runs while the loop is pumped; the Finish button showing marks its
                // end, waited for up to 20 s.
                Assert.True(environment.WaitFor(() => wizard.Dialog.GetButton(ButtonTag.Finish).Visible));
                Assert.Contains("The licence server refused the request.", wizard.Control<RichTextBox>("Rtb").Text);
                Assert.Contains(environment.Messages, m => m.Contains("E_RESPONSE_REJECTED"));
            }
        }

        [Fact]
        public void WebActivationReachesProcessingAndShowsTheRefusal()
        {
            using (TestEnvironment environment = new TestEnvironment())
            using (HttpListener fnoServer = new HttpListener())
            {
                // The connection check needs an answer from the FNO server address.
                fnoServer.Prefixes.Add("http://127.0.0.1:27131/");
                fnoServer.Start();
                // BeginGetContext is called once, so the listener answers one request, closing the
                // response without a body.
                fnoServer.BeginGetContext(result => fnoServer.EndGetContext(result).Response.Close(), null);
                // This must be written before the WizardDriver is built, because its constructor
                // runs the connection check against the configured URI.
                File.WriteAllText(Path.Combine(environment.Folder, "settings.xml"), "<BrickSettings><FnoServerUri>http://127.0.0.1:27131/</FnoServerUri></BrickSettings>");

                WizardDriver wizard = new WizardDriver(environment);
                Assert.True(wizard.Session.IsConnected);
                wizard.Click(ButtonTag.Next);
                wizard.ChooseMethod("By Web");
                wizard.Click(ButtonTag.Next);
                wizard.EnterActivationId(TestEnvironment.ValidId);
                wizard.Click(ButtonTag.Next);

                Assert.Equal("PanelProcess", wizard.Panel.GetType().Name);
                Assert.True(environment.WaitFor(() => wizard.Dialog.GetButton(ButtonTag.Finish).Visible));
                string log = wizard.Control<RichTextBox>("Rtb").Text;
                Assert.Contains("Authorization of " + TestEnvironment.ValidId + " failed.", log);
                Assert.Contains(environment.Messages, m => m.Contains("E_SERVER_REFUSED"));
            }
        }

        [Fact]
        public void PhoneActivationShowsTheShortCodeAndRefusesTheResponseCode()
        {
            using (TestEnvironment environment = new TestEnvironment())
            {
                // The ASR file makes "Designer" the single entry in the phone method's product
                // list.
                TestEnvironment.WriteAsr("FID-7", TestEnvironment.ValidId, "Designer");
                WizardDriver wizard = new WizardDriver(environment);
                wizard.Click(ButtonTag.Next);
                wizard.ChooseMethod("By Phone");
                wizard.Click(ButtonTag.Next);
                ListView products = wizard.Control<ListView>("productList");
                Assert.Equal("Designer", products.Items.Cast<ListViewItem>().Single().Text);
                products.Items[0].Selected = true;
                wizard.Click(ButtonTag.Next);
                wizard.Control<TextBox>("textMail").Text = "user@example.com";
                wizard.Click(ButtonTag.Next);
                Assert.Equal("PanelInstructPhone", wizard.Panel.GetType().Name);
                wizard.Click(ButtonTag.Next);

                Assert.Equal("PanelShortCode", wizard.Panel.GetType().Name);
                environment.Pump();
                string shortCode = wizard.Control<TextBox>("textShortCode").Text;
                // The short code is four groups of five digits joined by hyphens, e.g.
                // 12345-67890-12345-67890.
                Assert.Matches("^[0-9]{5}(-[0-9]{5}){3}$", shortCode);
                // A response code of the wrong form must be refused, leaving the wizard on the
                // short code panel.
                wizard.Control<TextBox>("textResponse").Text = "12345-67890";
                wizard.Click(ButtonTag.Next);

                Assert.Equal("PanelShortCode", wizard.Panel.GetType().Name);
                Assert.Contains(environment.Messages, m => m.Contains("E_RESPONSE_REJECTED"));
            }
        }
    
        [Fact]
        public void ReturnByPhoneFromTheCommandLineShowsTheShortCodeOfTheInstalledLicence()
        {
            using (TestEnvironment environment = new TestEnvironment())
            using (Timer user = new Timer { Interval = 200 })
            {
                TestEnvironment.WriteAsr("FID-9", TestEnvironment.ValidId, "Designer");
                TSLicenseInfo license = TestEnvironment.License("FID-9", TestEnvironment.ValidId);
                license.FulfillmentType = EnumFulfillmentType.U_ENUMFULFILLIMENTTYPE_SHORTCODE;
                // The installed licence is of short code type, so returning it by phone is
                // possible.
                BrickStore.AddLicense(license);
                string instructions = null;
                string shortCode = null;
                Exception failure = null;
                user.Tick += (sender, e) =>
                {
                    WizardDialog dialog = Application.OpenForms.OfType<WizardDialog>().SingleOrDefault();
                    if (dialog == null)
                    {
                        return;
                    }
                    // The timer is stopped at once, so the nested pumps in the steps below do not
                    // run this handler again.
                    user.Stop();
                    try
                    {
                        WizardDriver wizard = new WizardDriver(environment, dialog);
                        wizard.ChooseMethod("By Phone");
                        wizard.Click(ButtonTag.Next);
                        instructions = wizard.Control<RichTextBox>("rtb").Text;
                        wizard.Click(ButtonTag.Next);
                        shortCode = wizard.Control<TextBox>("textShortCode").Text;
                        wizard.Control<TextBox>("textResponse").Text = "12345-67890";
                        wizard.Click(ButtonTag.Next);
                    }
                    catch (Exception exception)
                    {
                        // An exception is kept and reported after Main returns; thrown inside the
                        // tick, it would surface in Main's loop instead.
                        failure = exception;
                    }
                    // Closing the wizard lets Main return, even after a failure.
                    dialog.Close();
                };
                user.Start();
                // The command line gives the task and ID, so the wizard starts at the method step,
                // where the tick picks "By Phone".
                Program.Main(new[] { "/task:Return", "/id:" + TestEnvironment.ValidId, "/method:portal,phone" });

                Assert.True(failure == null, failure?.ToString());
                // The instructions name the licence as built by TestEnvironment.License: its
                // product name and version.
                Assert.Contains("Product FID-9 1.0", instructions);
                Assert.Matches("^[0-9]{5}(-[0-9]{5}){3}$", shortCode);
                Assert.Contains(environment.Messages, m => m.Contains("E_RESPONSE_REJECTED"));
            }
        }
    }
}
