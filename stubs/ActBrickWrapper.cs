// Stand-in for the maker's activation engine (ActBrickDotNetWrapper.ActBrickWrapper), which
// cannot be had. Local work (trusted storage, stored requests, request files, short codes,
// texts) is done for real in BrickStore's folder. The licence server is not rebuilt: every call
// that needs its answer refuses, and nothing here grants a licence.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ActBrickDotNetWrapper
{
    public class ActBrickWrapper : IDisposable
    {
        public const uint ErrBufferTooSmall = 0x80000C03;
        public const uint ErrStoredBufferTooSmall = 0x80000E00;
        public const uint ErrStorage = 0x80000A01;
        public const uint ErrNoRequest = 0x80000A02;
        public const uint ErrRequestNotFound = 0x80000A03;
        public const uint ErrNotInstalled = 0x80000A04;
        public const uint ErrInvalidArgument = 0x80000A05;
        public const uint ErrFile = 0x80000A06;
        public const uint ErrNoPending = 0x80000A07;
        public const uint ErrPendingExists = 0x80000A08;
        public const uint ErrServerRefused = 0x80000D01;
        public const uint ErrResponseRejected = 0x80000D02;
        public const uint ErrServerUnreachable = 0x80000D03;
        /// <summary>The status id the licence server stand-in denies each action with.</summary>
        public const int DenyStatus = 7300;

        private static readonly Dictionary<uint, string[]> Errors = new Dictionary<uint, string[]>
        {
            { ErrBufferTooSmall & 0xFFFF, new[] { "E_BUFFER_TOO_SMALL", "The buffer for the licences is too small." } },
            { ErrStoredBufferTooSmall & 0xFFFF, new[] { "E_STORED_BUFFER_TOO_SMALL", "The buffer for the stored requests is too small." } },
            { ErrStorage & 0xFFFF, new[] { "E_STORAGE", "The trusted storage cannot be used." } },
            { ErrNoRequest & 0xFFFF, new[] { "E_NO_REQUEST", "No request is open." } },
            { ErrRequestNotFound & 0xFFFF, new[] { "E_REQUEST_NOT_FOUND", "No stored request has this reference." } },
            { ErrNotInstalled & 0xFFFF, new[] { "E_NOT_INSTALLED", "The fulfillment is not installed." } },
            { ErrInvalidArgument & 0xFFFF, new[] { "E_INVALID_ARGUMENT", "An argument is missing or invalid." } },
            { ErrFile & 0xFFFF, new[] { "E_FILE", "The file cannot be read or written." } },
            { ErrNoPending & 0xFFFF, new[] { "E_NO_PENDING_REQUEST", "No short code request is pending." } },
            { ErrPendingExists & 0xFFFF, new[] { "E_PENDING_REQUEST_EXISTS", "A short code request is already pending for this product." } },
            { ErrServerRefused & 0xFFFF, new[] { "E_SERVER_REFUSED", "The licence server refused the request." } },
            { ErrResponseRejected & 0xFFFF, new[] { "E_RESPONSE_REJECTED", "The licence server's response was rejected." } },
            { ErrServerUnreachable & 0xFFFF, new[] { "E_SERVER_UNREACHABLE", "The licence server cannot be reached." } },
        };

        private static readonly Dictionary<uint, string> Texts = new Dictionary<uint, string>
        {
            { 36891, "Request denied by the licence server (%s)." },
            { (uint)DenyStatus, "The licence server refused the request." },
            { 37120 + (uint)EnumActionType.E_ACTION_ACTIVATE_OK, "Activation of %s succeeded." },
            { 37120 + (uint)EnumActionType.E_ACTION_DEACTIVATE_OK, "Return of %s succeeded." },
            { 37120 + (uint)EnumActionType.E_ACTION_BORROW_OK, "Borrowing of %s succeeded." },
            { 37120 + (uint)EnumActionType.E_ACTION_DENIAL_REMOVED, "Denial of %s removed." },
            { 37120 + (uint)EnumActionType.U_ENUMACTIONTYPE_QUERY_AVAILABILITY, "Availability of" },
            { 37120 + (uint)EnumActionType.E_ACTION_SENDING, "Sending the request." },
            { 37120 + (uint)EnumActionType.E_ACTION_RECEIVING, "Receiving the response." },
            { 37120 + (uint)EnumActionType.E_ACTION_PROCESSING, "Processing the response." },
            { 37120 + (uint)EnumActionType.E_ACTION_AUTHORIZE_ERROR, "Authorization of %s failed." },
            { 37120 + (uint)EnumActionType.E_ACTION_ACTIVATE_ERROR, "Activation of %s failed." },
            { 37120 + (uint)EnumActionType.E_ACTION_RETURN_ERROR, "Return of %s failed." },
            { 37120 + (uint)EnumActionType.E_ACTION_RETURN_OK, "Return of %s reported." },
            { 37120 + (uint)EnumActionType.E_ACTION_REPAIR_ERROR, "Repair of %s failed." },
            { 37120 + (uint)EnumActionType.E_ACTION_LICENSE_VERIFY_ERROR, "Verification of %s failed." },
            { 37120 + (uint)EnumActionType.E_ACTION_REPAIR_OK, "Repair of %s succeeded." },
        };

        private readonly string product;
        private readonly string version;
        private uint language;
        private StoredRequestRecord current;

        public ActBrickWrapper(string product, string version, uint language)
        {
            this.product = product;
            this.version = version;
            this.language = language;
        }

        public void Dispose()
        {
            current = null;
        }

        public uint ActInitialize()
        {
            return BrickStore.IsUsable() ? 0 : ErrStorage;
        }

        public uint ActGetBrickVersion(ref string text)
        {
            text = "ActBrick stand-in 1.0 for " + product + " " + version;
            return 0;
        }

        public void ActSetLanguage(uint lang)
        {
            language = lang;
        }

        public uint ActIsRecognizedVM(ref bool isRecognizedVM, ref EnumHypervisorType hypervisor)
        {
            isRecognizedVM = false;
            hypervisor = EnumHypervisorType.U_ENUMHYPERVISORTYPE_UNUSED;
            return 0;
        }

        public bool ActIsValidEmailAddress(string email)
        {
            return Regex.IsMatch(email ?? string.Empty, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public uint ActGetSwLicPortalUri(ref string uri, EnumSwLicUriType type)
        {
            string portal = BrickStore.Settings.PortalUri;
            uri = type == EnumSwLicUriType.SWLIC_URI_BIGHOST ? portal : portal + "/" + type;
            return 0;
        }

        public uint ActGetJonasServicesUri(ref string uri)
        {
            uri = BrickStore.Settings.LineItemServiceUri;
            return 0;
        }

        public uint ActGetFNOServerUri(ref string uri)
        {
            uri = BrickStore.Settings.FnoServerUri;
            return 0;
        }

        public uint ActGetCheckConnectivityTimeout(ref uint timeout)
        {
            timeout = BrickStore.Settings.CheckConnectivityTimeout;
            return 0;
        }

        public uint ActCheckLicenseServerConnection(string serverAddress)
        {
            return ErrServerUnreachable;
        }

        public uint ActGetServerTSLicenseInfo(ref TSLicenseInfo[] licenses, ref uint size, string serverName, string serverPort)
        {
            return ErrServerUnreachable;
        }

        public uint ActGetTSLicenseInfo(ref TSLicenseInfo[] licenses, ref uint size)
        {
            List<TSLicenseInfo> all = BrickStore.Query(state => state.Licenses);
            return Fill(all, ref licenses, ref size, ErrBufferTooSmall);
        }

        public uint ActCTGetStoredRequests(ref CTStoredRequestInfo[] requests, ref uint size)
        {
            List<CTStoredRequestInfo> all = BrickStore.Query(state => state.Requests)
                .Select(r => new CTStoredRequestInfo { RequestReference = r.Reference }).ToList();
            return Fill(all, ref requests, ref size, ErrStoredBufferTooSmall);
        }

        private static uint Fill<T>(List<T> all, ref T[] target, ref uint size, uint tooSmall)
        {
            size = (uint)all.Count;
            if (target == null || target.Length < all.Count)
            {
                return tooSmall;
            }
            all.CopyTo(target);
            return 0;
        }

        public uint ActCTCreateOrLoadRequest(bool isNew, string reference)
        {
            if (isNew)
            {
                current = new StoredRequestRecord { Reference = reference };
                return 0;
            }
            current = BrickStore.Query(state => state.Requests.FirstOrDefault(r => r.Reference == reference));
            return current == null ? ErrRequestNotFound : 0;
        }

        public uint ActCTAddActivateAction(string activationId, string userInfo, bool optIn, EnumActivationReasonType reason, uint seats)
        {
            return AddAction("Activate", activationId, seats, false);
        }

        public uint ActCTAddReturnAction(string fulfillmentId, EnumReturnReasonType reason, uint seats)
        {
            return AddAction("Return", fulfillmentId, seats, true);
        }

        public uint ActCTAddRepairAction(string fulfillmentId)
        {
            return AddAction("Repair", fulfillmentId, 0, true);
        }

        private uint AddAction(string type, string id, uint seats, bool mustBeInstalled)
        {
            if (current == null)
            {
                return ErrNoRequest;
            }
            if (string.IsNullOrEmpty(id))
            {
                return ErrInvalidArgument;
            }
            if (mustBeInstalled && !BrickStore.Query(state => state.Licenses.Any(l => l.FulfillmentId == id)))
            {
                return ErrNotInstalled;
            }
            current.Actions.Add(new RequestAction { Type = type, Id = id, Seats = seats });
            return 0;
        }

        public uint ActCTStoreRequest()
        {
            if (current == null)
            {
                return ErrNoRequest;
            }
            StoredRequestRecord request = current;
            return BrickStore.Update(state =>
            {
                state.Requests.RemoveAll(r => r.Reference == request.Reference);
                state.Requests.Add(request);
                return 0u;
            });
        }

        public uint ActCTCancelStoredRequest(CTStoredRequestInfo request)
        {
            int removed = BrickStore.Update(state => state.Requests.RemoveAll(r => r.Reference == request.RequestReference));
            return removed > 0 ? 0 : ErrRequestNotFound;
        }

        public uint ActCTSaveRequestToXml(string fileName)
        {
            if (current == null)
            {
                return ErrNoRequest;
            }
            try
            {
                new XDocument(new XElement("ActivationRequest",
                    new XAttribute("reference", current.Reference),
                    new XAttribute("machine", Environment.MachineName),
                    current.Actions.Select(a => new XElement("Action",
                        new XAttribute("type", a.Type), new XAttribute("id", a.Id), new XAttribute("seats", a.Seats))))).Save(fileName);
                return 0;
            }
            catch (Exception)
            {
                return ErrFile;
            }
        }

        /// <summary>The licence server refuses: each action is reported denied.</summary>
        public uint ActCTSendAndProcessRequest(ActTransactionStatusHandler callback)
        {
            if (current == null)
            {
                return ErrNoRequest;
            }
            foreach (RequestAction action in current.Actions)
            {
                callback?.Invoke(EnumActionType.E_ACTION_AUTHORIZE_ERROR, action.Id, DenyStatus);
            }
            return ErrServerRefused;
        }

        /// <summary>A response is the licence server's answer, which is not rebuilt: each action it
        /// names is reported denied.</summary>
        public uint ActCTProcessResponseXml(string fileName, ActTransactionStatusHandler callback)
        {
            XDocument response;
            try
            {
                response = XDocument.Load(fileName);
            }
            catch (Exception)
            {
                return ErrFile;
            }
            List<string> ids = response.Descendants().Select(e => (string)e.Attribute("id")).Where(id => id != null).ToList();
            if (ids.Count == 0)
            {
                ids.Add(System.IO.Path.GetFileName(fileName));
            }
            foreach (string id in ids)
            {
                callback?.Invoke(EnumActionType.E_ACTION_AUTHORIZE_ERROR, id, DenyStatus);
            }
            return ErrResponseRejected;
        }

        public uint ActDeleteFulfillment(string fulfillmentId)
        {
            int removed = BrickStore.Update(state => state.Licenses.RemoveAll(l => l.FulfillmentId == fulfillmentId));
            return removed > 0 ? 0 : ErrNotInstalled;
        }

        /// <summary>Makes a short code from the action, fulfillment ID and machine and keeps it as
        /// the pending request of the ASR file; refused while that file has one.</summary>
        public uint ActSCCreateRequest(EnumShortCodeActionType action, string asrFile, string fulfillmentId, ref string shortCode)
        {
            if (string.IsNullOrEmpty(asrFile) || string.IsNullOrEmpty(fulfillmentId))
            {
                return ErrInvalidArgument;
            }
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(action + "|" + fulfillmentId + "|" + Environment.MachineName));
            }
            string digits = string.Concat(hash.Take(20).Select(b => (b % 10).ToString()));
            string code = string.Join("-", Enumerable.Range(0, 4).Select(i => digits.Substring(i * 5, 5)));
            uint result = BrickStore.Update(state =>
            {
                if (state.Pending.Any(p => p.AsrFile == asrFile))
                {
                    return ErrPendingExists;
                }
                state.Pending.Add(new PendingShortCode { AsrFile = asrFile, Action = action, Code = code });
                return 0u;
            });
            if (result == 0)
            {
                shortCode = code;
            }
            return result;
        }

        /// <summary>A response code comes from the licence server, which is not rebuilt: refused.</summary>
        public uint ActSCProcessResponse(string responseCode)
        {
            return ErrResponseRejected;
        }

        public uint ActSCGetPendingRequest(string asrFile, ref EnumShortCodeActionType action, ref string code)
        {
            PendingShortCode pending = BrickStore.Query(state => state.Pending.FirstOrDefault(p => p.AsrFile == asrFile));
            if (pending == null)
            {
                return ErrNoPending;
            }
            action = pending.Action;
            code = pending.Code;
            return 0;
        }

        public uint ActSCDeletePendingRequest(string asrFile)
        {
            int removed = BrickStore.Update(state => state.Pending.RemoveAll(p => p.AsrFile == asrFile));
            return removed > 0 ? 0 : ErrNoPending;
        }

        public bool ActGetErrorMessage(uint number, out string name, out string message)
        {
            string[] entry;
            bool found = Errors.TryGetValue(number & 0xFFFF, out entry);
            name = found ? entry[0] : string.Empty;
            message = found ? entry[1] : string.Empty;
            return found;
        }

        public bool ActGetResourceText(uint number, out string text)
        {
            return Texts.TryGetValue(number, out text);
        }
    }
}
