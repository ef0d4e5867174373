/*
 * Checks how CommandLineClass turns arguments into a task, IDs, seats, language, methods or an
 * error, and how SessionData turns task and method into its dialog step sequence. Also covers the
 * error texts, the language user setting, the parsing of stored request references by BrickHelper,
 * and reading a product ASR file into LicenseData. Tests that build a SessionData do so inside a
 * TestEnvironment, so each has its own engine store folder.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility;
using Xunit;

namespace LicenseManager.Tests
{
    public class SessionDataTests
    {
        /// <summary>
        /// Each row gives the arguments as one space-separated string, the method to set after
        /// construction, and the expected step names joined by commas. For example, "/task:Activate
        /// /id:…" with ByWeb gives only "Method,Process".
        /// </summary>
        [Theory]
        [InlineData("/task:Activate /id:ABCD-EFGH-JKLM-NPQR", ActivationMethod.ByWeb, "Method,Process")]
        [InlineData("/task:Activate /method:portal", ActivationMethod.ByPortal, "ActivationId,Email,Instruction,Complete,Process")]
        [InlineData("/task:Return /id:ABCD-EFGH-JKLM-NPQR", ActivationMethod.ByPortal, "Method,Email,Instruction,Complete,Process")]
        [InlineData("/task:Return /id:ABCD-EFGH-JKLM-NPQR", ActivationMethod.ByPhone, "Method,Instruction,Complete,Finish")]
        [InlineData("/task:Repair /method:mobile", ActivationMethod.ByMobile, "Method,Complete,Finish")]
        [InlineData("/task:Update /id:ABCD-EFGH-JKLM-NPQR", ActivationMethod.ByPhone, "Method,ProductList,Instruction,Complete,CompleteUpdate,Finish")]
        [InlineData("/task:Update /id:ABCD-EFGH-JKLM-NPQR /method:web", ActivationMethod.ByWeb, "ActivationId,Process")]
        [InlineData("/task:Complete", ActivationMethod.Undefined, "Complete,Process")]
        public void CommandLineTaskAndMethodGiveTheDialogSequence(string args, ActivationMethod method, string expected)
        {
            // The environment is disposed last, after the session, so its folder is still there
            // while the session is torn down.
            using (new TestEnvironment())
            using (SessionData session = new SessionData(new CommandLineClass(args.Split(' '))))
            {
                Assert.Equal(CommandLineError.None, session.CommandLine.Error);
                // Undefined leaves the method as the command line set it; any other value is
                // assigned and changes the sequence.
                if (method != ActivationMethod.Undefined)
                {
                    session.Method = method;
                }
                // Joining with commas lets the whole step order be compared with the row's string
                // in one check.
                Assert.Equal(expected, string.Join(",", session.Sequence));
            }
        }

        /// <summary>
        /// Here the whole string is passed as one argument. An unknown task or an unknown language
        /// number gives UnknownOption as well. "many" fails as a format error, while 99999999999
        /// parses as digits but is too large, giving SeatOverflow.
        /// </summary>
        [Theory]
        [InlineData("/frobnicate", CommandLineError.UnknownOption)]
        [InlineData("/task:Dance", CommandLineError.UnknownOption)]
        [InlineData("/seats:many", CommandLineError.InvalidSeatFormat)]
        [InlineData("/seats:99999999999", CommandLineError.SeatOverflow)]
        [InlineData("/product:Designer", CommandLineError.VersionMissing)]
        [InlineData("/determinant:D1", CommandLineError.NameMissing)]
        [InlineData("/method:fax,pigeon", CommandLineError.AllMethodsUnknown)]
        [InlineData("/id:TOO-SHORT", CommandLineError.InvalidId)]
        [InlineData("/lang:99999", CommandLineError.UnknownOption)]
        public void CommandLineErrorsMakeTheSessionInvalid(string args, CommandLineError error)
        {
            using (new TestEnvironment())
            using (SessionData session = new SessionData(new CommandLineClass(new[] { args })))
            {
                Assert.Equal(error, session.CommandLine.Error);
                Assert.NotEmpty(session.CommandLine.ErrorMessage);
                // Any command line error must also put the session itself into InvalidCommandLine.
                Assert.Equal(ErrorState.InvalidCommandLine, session.SessionStatus);
            }
        }

        [Fact]
        public void CommandLineGivesIdsSeatsLanguageAndKnownMethods()
        {
            // No TestEnvironment is needed here, because only the parser runs. "repair" in lower
            // case still gives UtilityTask.Repair.
            CommandLineClass line = new CommandLineClass(new[] { "/task:repair", "/id:AAAA-BBBB-CCCC-DDDD,EEEE-FFFF-GGGG-HHHH", "/seats:3", "/lang:1031", "/method:phone,fax", "/expert", "/noreminder" });
            Assert.Equal(CommandLineError.None, line.Error);
            Assert.Equal(UtilityTask.Repair, line.Task);
            // With a comma-separated ID list, ActivationId is the first entry and Products holds
            // one entry per ID.
            Assert.Equal("AAAA-BBBB-CCCC-DDDD", line.ActivationId);
            Assert.Equal(new[] { "AAAA-BBBB-CCCC-DDDD", "EEEE-FFFF-GGGG-HHHH" }, line.Products.Select(p => p.ActivationId));
            Assert.Equal(3, line.SeatCount);
            Assert.Equal(ToolLanguage.German, line.Language);
            // "fax" is unknown but "phone" is not, so the unknown name is dropped without an
            // error. Only when every name is unknown does the result become AllMethodsUnknown.
            Assert.Equal(new[] { ActivationMethod.ByPhone }, line.Methods.ToArray());
            Assert.True(line.ExpertMode && line.HideRegistrationReminder && line.Used);
            // Only /lang and /expert given: these options alone leave Used false, unlike the task,
            // IDs and seats above.
            Assert.False(new CommandLineClass(new[] { "/lang:1031", "/expert" }).Used);
        }

        [Fact]
        public void ErrorTextsComeFromTheMessagesOrTheUnknownStatusText()
        {
            // A known status gives its message, Success gives an empty string, and an unknown
            // value gives the fixed prefix followed by its number, e.g. 999.
            Assert.Equal("No installed licence matches the given ID.", SessionData.GetErrorText(ErrorState.NoMatchEntry));
            Assert.Equal(string.Empty, SessionData.GetErrorText(ErrorState.Success));
            Assert.Equal("Unknown error status: 999", SessionData.GetErrorText((ErrorState)999));
        }

        [Fact]
        public void LanguageRoundTripsThroughTheUserSettings()
        {
            // Settings.User is shared by all tests, so the old language is restored in finally
            // even if an assertion fails.
            ToolLanguage saved = Settings.User.Language;
            try
            {
                Settings.User.Language = ToolLanguage.German;
                Assert.Equal(ToolLanguage.German, Settings.User.Language);
                Assert.Equal("de", UtilityFunctions.GetTwoLetterEquivalentLanguageString(Settings.User.Language));
            }
            finally
            {
                Settings.User.Language = saved;
            }
        }

        [Fact]
        public void StoredRequestReferencesBecomeRequestsAndMapToTheirLicences()
        {
            Collection<StoredRequest> requests = new Collection<StoredRequest>();
            // A reference is "TASK: ids". Return lists fulfillment IDs separated by commas, while
            // Update lists "fulfillment,update" pairs separated by semicolons. The third reference
            // has no separator and is skipped, so only two requests are added.
            BrickHelper.ProcessStoreRequestResult(requests, new CTStoredRequestInfo { RequestReference = "RETURN: F1,F2" });
            BrickHelper.ProcessStoreRequestResult(requests, new CTStoredRequestInfo { RequestReference = "UPDATE: F3,U3;F4,U4" });
            BrickHelper.ProcessStoreRequestResult(requests, new CTStoredRequestInfo { RequestReference = "no separator" });

            Assert.Equal(2, requests.Count);
            Assert.Equal(UtilityTask.Return, requests[0].Task);
            Assert.Equal(new[] { "F1", "F2" }, requests[0].FulfillmentIds);
            Assert.Equal(new[] { "F3", "F4" }, requests[1].FulfillmentIds);
            Assert.Equal(new[] { "U3", "U4" }, requests[1].UpdateIds);

            // F4 is the second pair of the Update request. So the licence gets task Update and
            // update ID U4, and its request members are the other fulfillment IDs, here only F3.
            LicenseData license = new LicenseData { FulfillmentId = "F4" };
            BrickHelper.MapFulfillmentIdsWithStoredRequest(license, requests[1]);
            Assert.Equal(UtilityTask.Update, license.StoredTask);
            Assert.Equal("U4", license.UpdateId);
            Assert.Equal(new[] { "F3" }, license.RequestMembers);
        }

        [Fact]
        public void AsrFileGivesTheProductAndBrokenXmlKeepsTheDefaults()
        {
            using (TestEnvironment environment = new TestEnvironment())
            {
                // Writes JaldeMex Shared/Designer/1/SC_FID-9.asr below the current folder. The SN=
                // and PN= values in the features entry give the activation ID and "PN-1"; Name=
                // and Version= give "Designer" and "2.1"; Expiry gives "permanent".
                string asr = TestEnvironment.WriteAsr("FID-9", TestEnvironment.ValidId, "Designer");
                LicenseData license = new LicenseData(asr);
                Assert.Equal("FID-9", license.FulfillmentId);
                Assert.Equal(TestEnvironment.ValidId, license.ActivationId);
                Assert.Equal("PN-1", license.PartNumber);
                Assert.Equal("Designer", license.ProductName);
                Assert.Equal("2.1", license.ProductVersion);
                Assert.Equal("permanent", license.ExpirationType);
                Assert.Equal(asr, license.AsrFile);
                // FindProductAsr must locate the same file by fulfillment ID alone.
                Assert.Equal(asr, BrickUtilities.FindProductAsr("FID-9"));

                // Truncated XML does not make the constructor throw; the fulfillment ID and the
                // ASR path stay empty.
                File.WriteAllText(asr, "<Response><FulfillmentId>");
                LicenseData broken = new LicenseData(asr);
                Assert.Equal(string.Empty, broken.FulfillmentId);
                Assert.Equal(string.Empty, broken.AsrFile);
            }
        }
    }
}
