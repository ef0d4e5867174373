/*
 * Checks the session layer against the stub activation engine. Each test opens a TestEnvironment
 * and then a SessionData inside it, so the session is disposed first and the environment last. The
 * storage tests seed licences into the stub's trusted storage with BrickStore.AddLicense, and the
 * licences reach the session as LicenseData through ReloadLicenses. Results are judged by the
 * returned ErrorState values, the StatusMessage text, the session's licence lists and the request
 * files written under the environment's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility;
using Xunit;

namespace LicenseManager.Tests
{
    public class BrickTests
    {
        /// <summary>
        /// Seeds one licence for each status: a concurrent one with five seats, one whose
        /// expiration date is long past, one with TrustedBits 3 and one marked disabled. Each has
        /// its own fulfillment ID, so the reloaded list can be keyed on it.
        /// </summary>
        [Fact]
        public void TrustedStorageLicencesBecomeLicenceData()
        {
            using (new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                BrickStore.AddLicense(TestEnvironment.License("F-CONC", TestEnvironment.ValidId, concurrent: 5, hybrid: 0));
                TSLicenseInfo expired = TestEnvironment.License("F-OLD", "BBBB-CCCC-DDDD-EEEE", hybrid: 2);
                expired.ExpirationDate = "2001-02-03";
                BrickStore.AddLicense(expired);
                TSLicenseInfo untrusted = TestEnvironment.License("F-UNTR", "CCCC-DDDD-EEEE-FFFF");
                untrusted.TrustedBits = 3;
                BrickStore.AddLicense(untrusted);
                TSLicenseInfo disabled = TestEnvironment.License("F-DIS", "DDDD-EEEE-FFFF-GGGG");
                disabled.IsDisabledStatus = true;
                BrickStore.AddLicense(disabled);

                Assert.Equal(ErrorState.Success, session.ReloadLicenses());
                // ToDictionary throws on a repeated key, so this line also fails if a fulfillment
                // shows up twice after the reload.
                Dictionary<string, LicenseData> licenses = session.LocalLicenses.ToDictionary(l => l.FulfillmentId);
                Assert.Equal(FulfillmentType.Concurrent, licenses["F-CONC"].FulfillmentType);
                Assert.Equal(5, licenses["F-CONC"].SeatCount);
                Assert.Equal(LicenseState.Enabled, licenses["F-CONC"].Status);
                // With hybrid 2 the licence is asserted as Hybrid. The one with hybrid 0 and five
                // concurrent seats is asserted as Concurrent above.
                Assert.Equal(FulfillmentType.Hybrid, licenses["F-OLD"].FulfillmentType);
                Assert.Equal(LicenseState.Expired, licenses["F-OLD"].Status);
                Assert.Equal(LicenseState.Untrusted, licenses["F-UNTR"].Status);
                // The storage's TrustedBits value, 3, must reappear as UntrustedReason.
                Assert.Equal(3, licenses["F-UNTR"].UntrustedReason);
                Assert.Equal(LicenseState.Disabled, licenses["F-DIS"].Status);
                // Assert.Same checks reference identity: the lookup by activation ID must return
                // the very LicenseData object held in LocalLicenses, not an equal copy.
                Assert.Same(licenses["F-CONC"], session.FindLicenseById(TestEnvironment.ValidId));
                Assert.Contains(licenses["F-CONC"], session.FloatingLicenses);
            }
        }

        /// <summary>
        /// The first block writes one activation request, then one request for each maintenance
        /// task on the same fulfillment, checking the text of every file. The second block stores a
        /// return through GetStoredRequest rather than through a file.
        /// </summary>
        [Fact]
        public void RequestFilesHoldTheProductsIdsAndSeatsAndAStoredReturnMarksItsLicences()
        {
            using (TestEnvironment environment = new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                BrickStore.AddLicense(TestEnvironment.License("F-1", TestEnvironment.ValidId));
                session.Task = UtilityTask.Activate;
                session.Products.Add(new LicenseData { ActivationId = TestEnvironment.ValidId, UseSeats = 4 });
                string activation = Path.Combine(environment.Folder, "activation.xml");
                Assert.Equal(ErrorState.Success, session.CreateRequestXml(activation, false));
                // The attributes must appear in this order and with these lowercase names, so any
                // change in how the request XML is written breaks this match.
                Assert.Contains("type=\"Activate\" id=\"" + TestEnvironment.ValidId + "\" seats=\"4\"", File.ReadAllText(activation));

                foreach (UtilityTask task in new[] { UtilityTask.Repair, UtilityTask.Update, UtilityTask.Return })
                {
                    session.Task = task;
                    session.Products.Clear();
                    session.Products.Add(new LicenseData { FulfillmentId = "F-1", UpdateId = "UPDT-UPDT-UPDT-UPDT", UseSeats = 1 });
                    // task + ".xml" names each file after its enum member, giving Repair.xml,
                    // Update.xml and Return.xml in the environment's folder.
                    string file = Path.Combine(environment.Folder, task + ".xml");
                    Assert.Equal(ErrorState.Success, session.CreateRequestXml(file, false));
                    // For Update the file must carry the update ID instead of the fulfillment ID.
                    // Repair and Return must carry their task name followed by F-1.
                    Assert.Contains(task == UtilityTask.Update ? "id=\"UPDT-UPDT-UPDT-UPDT\"" : "type=\"" + task + "\" id=\"F-1\"", File.ReadAllText(file));
                }

                // Return is the last task of the loop and is the one asserted as stored, with the
                // reference "RETURN: " followed by the fulfillment ID. Single() also asserts that
                // exactly one licence is left after the requests.
                session.ReloadLicenses();
                LicenseData returned = session.LocalLicenses.Single();
                Assert.True(returned.IsMemberOfStoredRequest);
                Assert.Equal(UtilityTask.Return, returned.StoredTask);
                Assert.Equal("RETURN: F-1", returned.StoredReference);
            }

            // A new session stores a return request for its product.
            using (new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                // A fresh TestEnvironment is used here, and Single() below relies on it not still
                // holding F-1 from the first block.
                BrickStore.AddLicense(TestEnvironment.License("F-2", TestEnvironment.ValidId));
                session.LicenseDataProduct = new LicenseData { FulfillmentId = "F-2", UseSeats = 1 };
                // Only LicenseDataProduct is set, with no Task and no Products, yet the stored
                // reference must still read as a return of F-2.
                session.GetStoredRequest();
                session.ReloadLicenses();
                Assert.Equal("RETURN: F-2", session.LocalLicenses.Single().StoredReference);
            }
        }

        /// <summary>
        /// Nothing is added to storage, so F-NONE is not installed. The failure must surface as
        /// BrickFailed, with the engine's own sentence carried into StatusMessage.
        /// </summary>
        [Fact]
        public void ReturningAnUninstalledFulfillmentFailsWithTheEnginesText()
        {
            using (TestEnvironment environment = new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                session.Task = UtilityTask.Return;
                session.Products.Add(new LicenseData { FulfillmentId = "F-NONE" });
                Assert.Equal(ErrorState.BrickFailed, session.CreateRequestXml(Path.Combine(environment.Folder, "r.xml"), false));
                Assert.Contains("The fulfillment is not installed.", session.StatusMessage);
            }
        }

        /// <summary>
        /// One short-code request is created, a second request is refused while the first is
        /// pending, and deleting the pending request empties the lookup.
        /// </summary>
        [Fact]
        public void ShortCodeIsCreatedFoundPendingAndDeleted()
        {
            using (TestEnvironment environment = new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                LicenseData product = new LicenseData(TestEnvironment.WriteAsr("F-SC", TestEnvironment.ValidId, "Designer"));
                Assert.Equal(ErrorState.Success, session.CreateShortCodeRequest(product, EnumShortCodeActionType.ActivateNewAccumulatdServLicense));
                // The code must be four groups of five digits joined by dashes, such as
                // 01234-56789-01234-56789.
                Assert.Matches("^[0-9]{5}(-[0-9]{5}){3}$", product.ShortCode);

                // While one is pending, a new request is refused and the pending one stays.
                Assert.Equal(ErrorState.BrickFailed, session.CreateShortCodeRequest(new LicenseData(product.AsrFile), EnumShortCodeActionType.ActionTypeLicenseReturn));
                // The refused request above used a new LicenseData for the same ASR file and a
                // different action. The refusal is identified by the engine's error name in
                // StatusMessage.
                Assert.Contains("E_PENDING_REQUEST_EXISTS", session.StatusMessage);
                // GetPendingRequest returns the pending action and writes the pending code into
                // its ref argument. That code must equal the one given to the product when the
                // request was created.
                string pending = string.Empty;
                Assert.Equal(EnumShortCodeActionType.ActivateNewAccumulatdServLicense, session.GetPendingRequest(product, ref pending));
                Assert.Equal(product.ShortCode, pending);

                Assert.Equal(ErrorState.Success, session.DeletePendingRequest());
                // The sentinel "unchanged" shows whether GetPendingRequest writes its ref
                // argument. After the delete it must not, and the session status is asserted as
                // BrickFailed instead.
                string none = "unchanged";
                session.GetPendingRequest(product, ref none);
                Assert.Equal("unchanged", none);
                Assert.Equal(ErrorState.BrickFailed, session.SessionStatus);
            }
        }

        /// <summary>
        /// Two failing paths, sending a prepared request and completing a response file, both
        /// report through one callback. The test then checks a loader whose step throws and the
        /// server's pairing of begin and end calls.
        /// </summary>
        [Fact]
        public void OnlineActivationAndResponsesAreRefusedWithTheDenyReason()
        {
            using (TestEnvironment environment = new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                List<string> reported = new List<string>();
                // For each action the engine reports, the callback records the deny reason for its
                // resource ID and the status text, joined by " | ".
                ActTransactionStatusHandler callback = (action, names, resourceId) =>
                {
                    reported.Add(session.GetDenyReason(resourceId) + " | " + session.GetTransactionStatusText(action, resourceId, names));
                    return 1;
                };
                session.Task = UtilityTask.Activate;
                session.Products.Add(new LicenseData { ActivationId = TestEnvironment.ValidId });
                // Preparing the request succeeds. The refusal comes only when the request is sent,
                // and the status message then joins the engine's error name and its sentence.
                Assert.Equal(ErrorState.Success, session.PrepareActivationRequest());
                Assert.Equal(ErrorState.BrickFailed, session.SendAndProcessRequest(callback));
                Assert.Equal("E_SERVER_REFUSED The licence server refused the request.", session.StatusMessage);

                session.ClearSessionState();
                string response = Path.Combine(environment.Folder, "response.xml");
                // The response names one action by its ID, and completing it must fail as well.
                File.WriteAllText(response, "<Response><Action id=\"EEEE-FFFF-GGGG-HHHH\" /></Response>");
                Assert.Equal(ErrorState.BrickFailed, session.CompleteAction(response, callback));

                // reported must hold exactly two entries in this order, one from sending and one
                // from the response. Each entry names its ID twice in the status text, once near
                // the start and once at the end.
                Assert.Equal(new[]
                {
                    "The licence server refused the request. (7300) | Authorization of " + TestEnvironment.ValidId + " failed. The licence server refused the request. " + TestEnvironment.ValidId,
                    "The licence server refused the request. (7300) | Authorization of EEEE-FFFF-GGGG-HHHH failed. The licence server refused the request. EEEE-FFFF-GGGG-HHHH",
                }, reported);
                // Called directly with 42, GetDenyReason must give the generic sentence with the
                // number in brackets, unlike the text the callbacks above received.
                Assert.Equal("Request denied by the licence server (42).", session.GetDenyReason(42));

                // A step that throws in the background still closes the wait window, as a failure.
                session.ClearSessionState();
                // ShowSimple must not rethrow the step's exception, or the test stops before the
                // status check. The using block disposes the loader either way.
                using (LoadingEntertainer load = new LoadingEntertainer(session, (action, names, resourceId) => throw new InvalidOperationException("window gone"), ProgressType.Processing))
                {
                    load.ShowSimple();
                }
                Assert.Equal(ErrorState.Invalid, session.SessionStatus);

                // The server ends the processing call it began after an earlier loader.
                GimickServer server = new GimickServer();
                using (LoadingEntertainer load = new LoadingEntertainer())
                {
                    server.EndLoad(server.BeginLoad(load, null, null));
                    // EndLoad is given the result of BeginProcessing and must hand back the same
                    // loader object, checked by reference.
                    Assert.Same(load, server.EndLoad(server.BeginProcessing(load, null, null, null)));
                }
            }
        }

        /// <summary>
        /// The cases match the stub checker's rule. The first has sixteen allowed characters once
        /// the dashes are removed, the second has only twelve, and the third ends in the digit 1,
        /// which lies outside 2 to 9.
        /// </summary>
        [Theory]
        [InlineData("ABCD-EFGH-JKLM-NPQR", ErrorState.Success)]
        [InlineData("ABCD-EFGH-JKLM", ErrorState.InvalidId)]
        [InlineData("ABCD-EFGH-JKLM-NPQ1", ErrorState.InvalidId)]
        public void ActivationIdsAreChecked(string id, ErrorState expected)
        {
            using (new TestEnvironment())
            using (SessionData session = new SessionData())
            {
                Assert.Equal(expected, session.IsValidActivationId(id));
            }
        }

        /// <summary>
        /// The test assembly itself must report NoSignature, and writing to the Windows event log
        /// must return false rather than throw.
        /// </summary>
        [Fact]
        public void SignatureCheckAndEventLogRunWithoutWindows()
        {
            Assert.Equal(TrustResults.NoSignature, VerifySignedFile.GetTrustResult(typeof(BrickTests).Assembly.Location, false));
            Assert.False(CommonBrickWrapperInternal.writeWindowsEventLogEntry("test entry"));
        }
    }
}
