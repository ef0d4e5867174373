using ActBrickDotNetWrapper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace JaldeMex.LicenseManager.Utility
{

    /// <summary>
    /// Constitutes a set of variables which is updated across all dialogs.
    /// </summary>
    public class SessionData : IDisposable
    {
        public List<string> OptionFileContentFormattedAsList { get; set; }
        private string _maxDurationTotakeSelectedLicenseoffline;
        public string MaxDurationTotakeSelectedLicenseoffline
        {
            get { return _maxDurationTotakeSelectedLicenseoffline; }
            set { _maxDurationTotakeSelectedLicenseoffline = value; }
        }
        
        private string _activationIdOfSelectedFeatureToTakeOffline;
        public string ActivationIdOfSelectedFeatureToTakeOffline
        {
            get { return _activationIdOfSelectedFeatureToTakeOffline; }
            set { _activationIdOfSelectedFeatureToTakeOffline = value; }
        }

        private string _versionOfSelectedFeatureToTakeOffline;
        public string VersionOfSelectedFeatureToTakeOffline
        {
            get { return _versionOfSelectedFeatureToTakeOffline; }
            set { _versionOfSelectedFeatureToTakeOffline = value; }
        }

        private string _productNameOfSelectedFeaturetotakeOffline;
        public string ProductNameOfSelectedFeaturetotakeOffline
        {
            get { return _productNameOfSelectedFeaturetotakeOffline; }
            set { _productNameOfSelectedFeaturetotakeOffline = value; }
        }

        /// <summary>
        /// Gets the licenses that can be taken offline from the server.
        /// </summary>
        public LicenseCollection OfflineAvailableLicenses { get; private set; } = new LicenseCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionData"/> class.
        /// </summary>
        public SessionData()
        {
            AlreadyRead = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionData"/> class from the command line.
        /// </summary>
        /// <param name="line">The parsed command line.</param>
        public SessionData(CommandLineClass line)
        {
            AlreadyRead = false;
            CommandLine = line;
            // Products are set up only for a command line that was used and parsed without error;
            // otherwise only the error, expert mode and language are copied.
            if (line.Used && line.Error == CommandLineError.None)
            {
                bool isNewProduct = false;
                // Assigning Task here already builds a sequence through the Method setter, while
                // Products and MethodsAllowed are still being filled in.
                Task = line.Task;
                // With no activation ID, the product's non-trial ASR files become the candidate
                // products.
                if (string.IsNullOrEmpty(line.ActivationId))
                {
                    string[] asrFiles = Settings.Tool.GetProductAsrFiles(line.ProductName, line.Determinant);
                    if (asrFiles != null)
                    {
                        Products.Clear();
                        foreach (string asrFile in asrFiles)
                        {
                            LicenseData license = new LicenseData(asrFile);
                            if (license.FulfillmentType != FulfillmentType.Trial && license.FulfillmentType != FulfillmentType.CorporateTrial)
                            {
                                Products.Add(license);
                            }
                        }
                    }
                }
                // With a single non-free-tool ID the list is rebuilt from the ASR files, this time
                // also leaving out free tools; it replaces the list made above.
                if (line.ActivationIds.Count == 1 && !BrickUtilities.IsFreeToolId(line.ActivationIds[0]))
                {
                    string[] asrFiles = Settings.Tool.GetProductAsrFiles(line.ProductName, line.Determinant);
                    if (asrFiles != null)
                    {
                        Products.Clear();
                        foreach (string asrFile in asrFiles)
                        {
                            LicenseData license = new LicenseData(asrFile);
                            if (license.FulfillmentType != FulfillmentType.Trial && license.FulfillmentType != FulfillmentType.CorporateTrial && !license.IsFreeTool)
                            {
                                Products.Add(license);
                            }
                        }
                    }
                }
                // For a free-tool ID every ASR file is searched, and only the first non-trial file
                // whose ID matches is kept.
                if (BrickUtilities.IsFreeToolId(line.ActivationId))
                {
                    string[] asrFiles = Settings.Tool.GetProductAsrFiles(string.Empty, string.Empty);
                    if (asrFiles != null)
                    {
                        Products.Clear();
                        foreach (string asrFile in asrFiles)
                        {
                            LicenseData license = new LicenseData(asrFile);
                            if (license.FulfillmentType != FulfillmentType.Trial && license.FulfillmentType != FulfillmentType.CorporateTrial && license.ActivationId == line.ActivationId)
                            {
                                Products.Add(license);
                                break;
                            }
                        }
                    }
                }
                if (line.Products.Count > 0)
                {
                    foreach (LicenseData lineProduct in line.Products)
                    {
                        LicenseData product = null;
                        isNewProduct = false;
                        foreach (LicenseData existing in Products)
                        {
                            // Only free-tool entries already in Products are reused; any other
                            // command-line ID becomes a new LicenseData.
                            if (!string.IsNullOrEmpty(existing.ActivationId) && existing.IsFreeTool && lineProduct.ActivationId == existing.ActivationId)
                            {
                                product = existing;
                                break;
                            }
                        }
                        if (product == null)
                        {
                            product = new LicenseData();
                            isNewProduct = true;
                        }
                        if (IsValidActivationId(lineProduct.ActivationId) == ErrorState.Success)
                        {
                            product.ActivationId = lineProduct.ActivationId;
                            if (string.IsNullOrEmpty(product.ProductName))
                            {
                                product.ProductName = line.ProductName;
                            }
                            if (string.IsNullOrEmpty(product.Determinant))
                            {
                                product.Determinant = line.Determinant;
                            }
                            string version = Settings.Tool.GetVersion(line.ProductName, line.Determinant);
                            // The version from settings is applied only to products not read from
                            // an ASR file, so file-based versions take precedence.
                            if (!string.IsNullOrEmpty(version) && string.IsNullOrEmpty(product.AsrFile))
                            {
                                product.ProductVersion = version;
                            }
                            SelectedProduct = product;
                        }
                        else
                        {
                            // An invalid ID marks the command line as failing but the loop goes
                            // on, and the unfilled product is still added if it is new.
                            CommandLine.Error = CommandLineError.InvalidId;
                            CommandLine.ErrorMessage = Properties.ErrorMessage.CommandlineInvalidId;
                        }
                        if (isNewProduct)
                        {
                            Products.Add(product);
                        }
                    }
                }
                // A seat count reuses the product whose name and determinant match, or adds a new
                // one, and then overwrites its ID, name, determinant and version from the command
                // line.
                if (line.SeatCount != 0)
                {
                    LicenseData product = null;
                    isNewProduct = false;
                    foreach (LicenseData existing in Products)
                    {
                        if (existing.ProductName == line.ProductName && existing.Determinant == line.Determinant)
                        {
                            product = existing;
                            break;
                        }
                    }
                    if (product == null)
                    {
                        product = new LicenseData();
                        isNewProduct = true;
                    }
                    product.ActivationId = line.ActivationId;
                    product.ProductName = line.ProductName;
                    product.Determinant = line.Determinant;
                    product.ProductVersion = Settings.Tool.GetVersion(line.ProductName, line.Determinant);
                    product.UseSeats = line.SeatCount;
                    if (isNewProduct)
                    {
                        Products.Add(product);
                    }
                }
                // Reading MethodsAllowed may fill in defaults first; they are cleared right away,
                // so only the methods handled below remain.
                MethodsAllowed.Clear();
                if (line.Methods.Count > 0)
                {
                    foreach (ActivationMethod item in line.Methods)
                    {
                        if (!MethodsAllowed.Contains(item))
                        {
                            if (item != ActivationMethod.ByPhone || item != ActivationMethod.ByMobile)
                            {
                                MethodsAllowed.Add(item);
                            }
                        }
                    }
                    // The error is raised only when methods were given and none of them were kept.
                    if (MethodsAllowed.Count == 0)
                    {
                        CommandLine.Error = CommandLineError.AllMethodsUnknown;
                    }
                }
                else if (CommandLine.Error != CommandLineError.AllMethodsUnknown)
                {
                    // When no methods are given on the command line, only web and portal are
                    // allowed.
                    MethodsAllowed.Add(ActivationMethod.ByWeb);
                    MethodsAllowed.Add(ActivationMethod.ByPortal);
                }
            }
            else
            {
                CommandLine.Error = line.Error;
                CommandLine.ExpertMode = line.ExpertMode;
                CommandLine.Language = line.Language;
            }
            if (CommandLine.Error != CommandLineError.None)
            {
                SessionStatus = ErrorState.InvalidCommandLine;
            }
            // The reminder flag is copied only from a command line that was used; otherwise it is
            // false.
            CommandLine.HideRegistrationReminder = line.Used ? line.HideRegistrationReminder : false;
        }

        /// <summary>
        /// Reads the stored request of the current license product.
        /// </summary>
        internal void GetStoredRequest()
        {
            if (LicenseDataProduct != null)
            {
                Brick.GetStoredRequest(LicenseDataProduct);
            }
        }

        #region Brick object wrapper
        /// <summary>
        /// Gets the DLL wrapper of the ActivationBrick.
        /// </summary>
        private BrickWrapperInterface brick = null;
        private BrickWrapperInterface Brick
        {
            get
            {
                // The wrapper is created lazily on first access with the current Language, and a
                // nonzero WrapperResult right after construction marks both statuses as
                // BrickFailed. Setting SessionStatus here calls back into Brick, which is safe
                // because the brick field has already been assigned.
                if (brick == null)
                {
                    brick = new BrickWrapperInterface(Language);
                    if ((brick == null) || (brick.WrapperResult != 0))
                    {
                        SessionStatus = ErrorState.BrickFailed;
                        ActBrickSessionStatus = ErrorState.BrickFailed;
                    }
                }
                return brick;
            }
        }
        #endregion

        /// <summary>
        /// Gets the dialog sequence corresponding to variables set so far.
        /// </summary>
        /// <value>The sequence.</value>
        private Collection<DialogId> sequence = null;
        public Collection<DialogId> Sequence
        {
            get
            {
                if (sequence == null)
                {
                    sequence = new Collection<DialogId>();
                }
                return sequence;
            }
        }

        /// <summary>
        /// Converts the Brick's license collection to the tool's.
        /// </summary>
        /// <value>The installed licenses.</value>
        public LicenseCollection LocalLicenses
        {
            get
            {
                LicenseCollection licenses = this.Brick.LocalLicenses;
                if (Brick.WrapperResult != 0)
                {
                    SessionStatus = ErrorState.BrickFailed;
                    ActBrickSessionStatus = ErrorState.BrickFailed;
                }
                return licenses;
            }        
        }
        //To be used to know if we have already some license and therefore decide if merge them is possible
        public int InitialLicenseCount { get; set; }


        /// <summary>
        /// Converts the Brick's license collection to the tool's.
        /// </summary>
        /// <value>The installed licenses.</value>
        public LicenseCollection FloatingLicenses
        {
            get
            {
                LicenseCollection licenses = this.Brick.FloatingLicenses;
                if (Brick.WrapperResult != 0)
                {
                    SessionStatus = ErrorState.BrickFailed;
                    ActBrickSessionStatus = ErrorState.BrickFailed;
                }
                return licenses;
            }
        }

        /// <summary>
        /// Checks if we can contact server provided by user
        /// </summary>
        /// <param name="serverAddress">input server ip address</param>
        /// <returns>true when server is reachable, else false</returns>
        public bool CheckServerConnection(string serverAddress)
        {
            return this.Brick.CheckServerStatus(serverAddress);
        }

        /// <summary>
        /// Used to the offline available license fetch and updated the same in dictionary
        /// </summary>
        /// <returns>ErrorState result with success / error codes</returns>
        public ErrorState RefreshOfflineLicenses(string strServerName, string strServerPort)
        {
            // The status of the server fetch is stored first; a nonzero wrapper result afterwards
            // overrides it with BrickFailed.
            SessionStatus = this.Brick.GetHybridLicensesFromServer(strServerName, strServerPort);
            if (SessionStatus == ErrorState.Success)
            {
                // OfflineAvailableLicenses is replaced only when the fetch succeeds, so after a
                // failed fetch the previous list stays in place.
                this.OfflineAvailableLicenses.ClearAndInitialize(this.brick.ServerHybridLicenses);
            }
            if (Brick.WrapperResult != 0)
            {
                SessionStatus = ErrorState.BrickFailed;
                ActBrickSessionStatus = ErrorState.BrickFailed;
            }
            return SessionStatus;
        }

        /// <summary>
        /// method to read native option file content present on ELS server
        /// its stored in OptionFileContentFormattedAsList which will be accessed in treeview.cs file later to populate contents in Tree 
        /// </summary>
        /// <param name="selectedELSServer">user entered server name</param>
        /// <param name="session">Sessionata that must be updated..</param>
        /// <returns>returns the state, handled in the caller</returns>
        public ErrorState ReadOptionFileFromServer(string selectedELSServer, SessionData session)
        {
            var reader = Utility.OptionFileReadHelper.ReadOptionFileContent(selectedELSServer);
            if (reader.IsOptionFileReadSuccessful)
            {
                // Both CR and LF act as separators and blank entries are dropped, so empty lines
                // in the file never reach the list. A failed read leaves the earlier list in place
                // and returns ServiceNotAvailable.
                session.OptionFileContentFormattedAsList = reader.OptionFileContent.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            return reader.IsOptionFileReadSuccessful ? ErrorState.Success : ErrorState.ServiceNotAvailable;
        }

        /// <summary>
        /// Deletes the pending request for the selected license if it exists.
        /// </summary>
        /// <returns>ErrorState result with success / error codes</returns>
        public ErrorState DeletePendingRequest()
        {
            SessionStatus = this.Brick.DeletePendingRequest(LicenseWithPendingRequest, ErrorState.Success);
            return SessionStatus;
        }

        /// <summary>
        /// Gets the licenses known by the server.
        /// </summary>
        public LicenseCollection ServerLicenses
        {
            get
            {
                return Brick.ServerLicenses;
            }
        }

        /// <summary>
        /// Gets or sets the time of the last return request preparation.
        /// </summary>
        public DateTime LastTSChangeTime { get; set; }

        /// <summary>
        /// Gets or sets the total time waited for the vendor daemon, in milliseconds.
        /// </summary>
        public int TotalWaitTime { get; set; }

        /// <summary>
        /// Indicates if this product id is already known as enabled product
        /// </summary>
        /// <param name="activationId">the given id found in ASR file</param>
        /// <returns>true, if installed</returns>
        public bool IsThisLicenseActivatedBefore(string activationId)
        {
            bool licenseActivatedBefore = false;

            if (string.IsNullOrEmpty(activationId))
            {
                licenseActivatedBefore = false;
            }
            else
            {
                // Every local license is checked with no early exit, and a single match is enough;
                // null or empty IDs are never treated as activated.
                foreach (LicenseData item in this.LocalLicenses)
                {
                    //Check the activationId in Permanent Licenses
                    if (!BrickUtilities.IsFreeToolId(activationId))
                    {
                        if (item.ActivationId == activationId && item.Status != LicenseState.Untrusted && item.FulfillmentType != FulfillmentType.Trial && item.Status != LicenseState.Expired)
                        {
                            licenseActivatedBefore = true;
                        }
                    }
                    else //Check the ActivationId in FreeTool
                    {
                        // Free-tool IDs also exclude disabled licenses; permanent IDs count a
                        // disabled license as activated before.
                        if (item.ActivationId == activationId && item.Status != LicenseState.Disabled && item.Status != LicenseState.Untrusted && item.FulfillmentType != FulfillmentType.Trial && item.Status != LicenseState.Expired)
                        {
                            licenseActivatedBefore = true;
                        }
                    } 
                }
            }

            return licenseActivatedBefore;
        }

        /// <summary>
        /// Indicates if this product id has been deactivated
        /// </summary>
        /// <param name="activationId">the given id found in ASR file</param>
        /// <returns>true, if deactivated</returns>
        public bool IsThisDisabledLicense(string activationId)
        {
            bool alreadyInstalled = false;
            foreach (LicenseData item in this.LocalLicenses)
            {
                if ((item.ActivationId == activationId) && (item.Status == LicenseState.Disabled))
                {
                    alreadyInstalled = true;
                }
            }
            return alreadyInstalled;
        }

        /// <summary>
        /// Indicates some tabs will need to reload
        /// Although the overview tab is reloaded always, I argued that it would
        /// be asking too much of it to run a confirmation dialog whenever someone
        /// clicks *Back* or the overview tab; but certainly the other tabs.
        /// </summary>
        /// <param name="tabName">Name of the tab to check.</param>
        /// <returns><c>true</c>, if the tab's needed a reload</returns>
        public bool MustReload(string tabName)
        {
            bool force = false;
            if (tabName != null)
            {
                // && binds tighter than ||, so a created request forces a reload for any tab name,
                // not only for the matching tab.
                if ((tabName == "tabPageLocal") && (Brick.LocalLicensesLoaded == false) || this.requestCreated)
                {
                    force = true;
                }
                if ((tabName == "tabPageFloating") && (Brick.FloatingLicensesLoaded == false) || this.requestCreated)
                {
                    force = true;
                }
            }
            else
            {
                // With no tab name, only a created request forces a reload.
                force = this.requestCreated;
            }
            return force;
        }

        /// <summary>
        /// Indicates that there is something to delete in the stored request
        /// </summary>
        /// <value><c>true</c> if missing something.</value>
        public bool CanDeleteFulfillment
        {
            get
            {
                bool canDelete;
                // A StoredRequestResult of 0 means deletion is offered.
                if (Brick.StoredRequestResult == 0)
                {
                    canDelete = true;
                }
                else
                {
                    canDelete = false;
                }
                return canDelete;
            }
        }

        /// <summary>
        /// Loads the information about the product licenses from Brick and updates the overview panel.
        /// </summary>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState ReloadLicenses()
        {
            SessionStatus = Brick.LoadLicenses();
            if (Brick.WrapperResult != 0)
            {
                SessionStatus = ErrorState.BrickFailed;
                ActBrickSessionStatus = ErrorState.BrickFailed;
            }
            else
            {
                LicensesAtExit = this.Brick.LocalLicenses;
            }
            return SessionStatus;
        }

        /// <summary>
        /// Used to check connection with WCF and Azure servers
        /// </summary>
        /// <returns>ErrorState  with success or error values</returns>
        public ErrorState CheckInternetConnection(bool isFirstRequest = false)
        {
            this.IsSecureConnection = true;
            try
            {
                // The connectivity check runs only once per session, until AlreadyRead is reset;
                // later calls return Success without checking again.
                if (!this.AlreadyRead)
                {
                    this.AlreadyRead = true;
                    this.IsConnected = UtilityCheckConnection.CheckForInternetConnection(isFirstRequest);
                }
            }
            catch (System.ServiceModel.Security.SecurityNegotiationException)
            {
                // A failed security negotiation only marks the connection as not secure;
                // IsConnected keeps its earlier value and the method still returns Success.
                this.IsSecureConnection = false;
            }
            return ErrorState.Success;
        }

        /// <summary>
        /// Pauses complete activation for one second, after which one can try if the vendor daemon has
        /// reread its database already.
        /// </summary>
        /// <returns>ErrorState state, never nil in this case</returns>
        public ErrorState DelayVendorDaemonReread()
        {
            // Each call blocks the calling thread for one second and adds 1000 to TotalWaitTime,
            // so callers can cap their retries by the total.
            TotalWaitTime += 1000;
            Thread.Sleep(1000);
            return ErrorState.Success;
        }

        /// <summary>
        /// Clears the successful status of the session produced by any actions.
        /// </summary>
        public void ClearSessionState()
        {
            // A BrickFailed session keeps its library status; only the general status is reset.
            if (this.SessionStatus != ErrorState.BrickFailed)
            {
                this.ActBrickSessionStatus = ErrorState.Success;
            }
            this.SessionStatus = ErrorState.Success;
        }

        public void ClearReloadState()
        {
            this.requestCreated = false;
        }

        #region Main variables
        /// <summary>
        /// Gets the products that are being handled now.
        /// </summary>
        /// <value>The products.</value>
        private LicenseCollection products = null;
        public LicenseCollection Products
        {
            get
            {
                if (this.products == null)
                {
                    this.products = new LicenseCollection();
                }
                return products;
            }
        }
        /// <summary>
        /// Gets or sets the name of the request file.
        /// </summary>
        /// <value>The name of the request file.</value>
        private string requestFile = null;
        public string RequestFile
        {
            get
            {
                if (this.requestFile == null)
                {
                    this.requestFile = "";
                }
                return this.requestFile;
            }
            set
            {
                this.requestFile = value;
            }
        }
        /// <summary>
        /// Gets or sets the name of the request file.
        /// </summary>
        /// <value>The name of the request file.</value>
        private string requestTempFile = null;
        public string RequestTempFile
        {
            get
            {
                if (this.requestTempFile == null)
                {
                    this.requestTempFile = "";
                }
                return this.requestTempFile;
            }
            set
            {
                this.requestTempFile = value;
            }
        }
        /// <summary>
        /// Gets or sets the name of the response file.
        /// </summary>
        /// <value>The name of the response file.</value>
        private string responseFile = null;
        public string ResponseFile
        {
            get
            {
                if (this.responseFile == null)
                {
                    this.responseFile = "";
                }
                return this.responseFile;
            }
            set
            {
                this.responseFile = value;
            }
        }

        /// <summary>
        /// Gets the licenses that were at the exit of the tool.
        /// </summary>
        /// <value>The licenses at exit.</value>
        public LicenseCollection LicensesAtExit
        {
            get;
            set;
        }



        #endregion

        #region Other variables.
        /// <summary>
        /// Gets or sets the command line.
        /// </summary>
        /// <value>the command line.</value>
        private CommandLineClass cmdline = null;
        public CommandLineClass CommandLine
        {
            get
            {
                if (this.cmdline == null)
                {
                    this.cmdline = new CommandLineClass();
                }
                return this.cmdline;
            }
            internal set
            {
                this.cmdline = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a mail to the
        /// supporting portal shall be in the request file.
        /// </summary>
        /// <value><c>true</c> if opt in; otherwise, <c>false</c>.</value>
        private bool optInReceiveMail = false;
        public bool OptionReceiveMail
        {
            get
            {
                return this.optInReceiveMail;
            }
            set
            {
                this.optInReceiveMail = value;
            }
        }

        /// <summary>
        /// Gets or sets a Rx value indicating whether a mail to the
        /// supporting portal shall be in the request file.
        /// </summary>
        /// <value><c>true</c> if opt in; otherwise, <c>false</c>.</value>
        private string optInRXMail = null;
        public string OptionRXMail
        {
            get
            {
                return this.optInRXMail;
            }
            set
            {
                this.optInRXMail = value;
            }
        }

        private EnumActivationReasonType activateReason = EnumActivationReasonType.NOT_APPLICABLE;
        /// <summary>
        /// Gets or sets the reason for an activation.
        /// </summary>
        /// <value>The activate reason.</value>
        public EnumActivationReasonType ActivateReason
        {
            get
            {
                return this.activateReason;
            }
            set
            {
                this.activateReason = value;
            }
        }



        /// <summary>
        /// Gets or sets the mail address of the user e.g. for corporate product key allocation.
        /// </summary>
        /// <value>The mail address of the user.</value>
        private string mailAddrUser = null;
        public string MailAddressUser
        {
            get
            {
                if (this.mailAddrUser == null)
                {
                    // On first read the address defaults to the one stored in user settings.
                    this.mailAddrUser = Settings.User.MailAddress;
                }
                return this.mailAddrUser;
            }
            set
            {
                this.mailAddrUser = value;
                mailAddrUser = Regex.Replace(this.mailAddrUser, @"[^\u0000-\u007F]+", string.Empty);
            }
        }

        private ActivationMethod method = ActivationMethod.Undefined;
        /// <summary>
        /// Gets or sets the chosen activation method for a product and updates dialog sequence.
        /// </summary>
        /// <value>The method.</value>
        public ActivationMethod Method
        {
            get
            {
                return this.method;
            }
            set
            {
                // The field is written before the sequence is rebuilt, because the Set*Sequence
                // helpers read this.Method.
                this.method = value;
                // Every assignment, even of the same value, discards the whole dialog order and
                // rebuilds it for the current Task.
                Sequence.Clear();
                switch (Task)
                {
                    case UtilityTask.Activate:
                        SetActivateSequence();
                        if (((this.CommandLine?.Used ?? false) == false) &&
                            ((this.method == ActivationMethod.ByPhone) ||
                            (this.method == ActivationMethod.ByMobile)))
                        {
                            // In interactive phone or mobile activation the product list is
                            // rebuilt from the ASR files on disk; this replaces Products
                            // completely.
                            GetProductsByAsr();
                        }
                        else if ((this.CommandLine?.Used ?? false) == false)
                        {
                            // Every other method but phone has only one activation ID.
                            this.Products.Clear();
                        }
                        break;
                    case UtilityTask.Complete:
                        SetCompleteActivationSequence();
                        break;
                    case UtilityTask.Repair:
                        SetReturnSequence(method);
                        break;
                    case UtilityTask.Return:
                        SetReturnSequence(method);
                        break;
                    case UtilityTask.Update:
                        SetUpdateSequence(method);
                        break;
                }
            }
        }

        private Collection<ActivationMethod> methodsAllowed = null;
        /// <summary>
        /// Gets or sets the allowed methods.
        /// This value is only evaluated for a new activation.
        /// </summary>
        /// <value>The methods allowed.</value>
        public Collection<ActivationMethod> MethodsAllowed
        {
            get
            {
                if (this.methodsAllowed == null)
                {
                    this.methodsAllowed = new Collection<ActivationMethod>();
                    // When there is no command line or it lists no methods, all four methods are
                    // allowed; otherwise exactly the command-line methods are used. This runs only
                    // once, while the list is still null.
                    if (this.CommandLine?.Methods.Count == 0)
                    {
                        this.methodsAllowed.Add(ActivationMethod.ByWeb);
                        this.methodsAllowed.Add(ActivationMethod.ByPortal);
                        this.methodsAllowed.Add(ActivationMethod.ByMobile);
                        this.methodsAllowed.Add(ActivationMethod.ByPhone);
                    }
                    else
                    {
                        foreach (ActivationMethod item in CommandLine.Methods)
                        {
                            methodsAllowed.Add(item);
                        }
                    }
                }
                return this.methodsAllowed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is free tool.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is free tool; otherwise, <c>false</c>.
        /// </value>
        public bool FreeTool
        {
            get
            {
                bool freeTool = false;
                foreach (LicenseData item in this.Products)
                {
                    if (BrickUtilities.IsFreeToolId(item.ActivationId))
                    {
                        // A free-tool product counts only when it has no ASR file.
                        if (string.IsNullOrEmpty(item.AsrFile))
                        {
                            freeTool = true;
                        }
                    }
                }
                return freeTool;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the selected license is a free tool.
        /// </summary>
        /// <value>
        ///   <c>true</c> if is selected free tool; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectedFreeTool
        {
            get
            {
                if (this.SelectedProduct == null)
                {
                    return this.FreeTool;
                }
                else
                {
                    return BrickUtilities.IsFreeToolId(this.SelectedProduct.ActivationId);
                }
            }
        }

        private bool requestCreated = false;
        public bool RequestCreated
        {
            get
            {
                return requestCreated;
            }
            set
            {
                requestCreated = value;
            }
        }

        /// <summary>
        /// Gets or sets the current dialog identifier.
        /// </summary>
        /// <value>The current dialog identifier.</value>
        private DialogId currentDialogId = DialogId.Task;
        public DialogId CurrentDialogId
        {
            get
            {
                return currentDialogId;
            }
            set
            {
                currentDialogId = value;
            }
        }

        private UtilityTask actTask = UtilityTask.None;
        /// <summary>
        /// Gets or sets the task to be performed with current combination
        /// of activation method and product.
        /// </summary>
        /// <value>The task.</value>
        public UtilityTask Task
        {
            get
            {
                return this.actTask;
            }
            set
            {
                // Changing the task clears the sequence; in command-line mode Activate and
                // Complete start with the Task dialog, which SetCompleteActivationSequence keeps.
                this.Sequence.Clear();
                if ((value == UtilityTask.Activate) || (value == UtilityTask.Complete))
                {
                    if ((this.CommandLine?.Used ?? false) == true)
                    {
                        this.Sequence.Add(DialogId.Task);
                    }
                }
                // actTask has to be set before Method is assigned below, because the Method setter
                // branches on Task.
                this.actTask = value;
                if (value == UtilityTask.Complete)
                {
                    // Complete has no method, so Method is reset to Undefined; every other task
                    // reassigns the current method only to rebuild the sequence.
                    this.Method = ActivationMethod.Undefined;
                }
                else
                {
                    this.Method = this.method;
                }
            }
        }
        /// <summary>
        /// Returns whether data has been stored from an activation execution
        /// </summary>
        /// <value>true if stored from an activation request</value>
        public int MissingStored
        {
            get
            {
                return this.Brick.StoredRequestResult;
            }
        }

        /// <summary>
        /// Verifies if the given id can be an activation id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>ErrorState success / failure code</returns>
        public ErrorState IsValidActivationId(string id)
        {
            return Brick.IsValidActivationId(id);
        }

        /// <summary>
        /// Determines whether the storage may have been compromised by a vm change
        /// </summary>
        /// <returns>true if storage manipulation is detected</returns>
        public bool IsRecognizedVM
        {
            get
            {
                return this.Brick.IsRecognizedVM;
            }
        }

        #endregion

        /// <summary>
        /// Gets the product line that is selected by the user.
        /// </summary>
        /// <value>The selected product.</value>
        public LicenseData SelectedProduct
        {
            get
            {
                return this.selectedProduct;
            }
            set
            {
                this.selectedProduct = value;
            }
        }
        private LicenseData selectedProduct = null;

        /// <summary>
        /// Gets or sets the product that is reset to a selected product after an activation is done 
        /// </summary>
        /// <value>The selected update.</value>
        public LicenseData SelectedUpdate
        {
            get
            {
                if (this.selectedUpdate == null)
                {
                    // By default this is the first product, or an empty license when there are
                    // none; the choice is made once and then kept.
                    this.selectedUpdate = Products.Count > 0 ? Products[0] : new LicenseData();
                }
                return this.selectedUpdate;
            }
            set
            {
                this.selectedUpdate = value;
            }
        }
        private LicenseData selectedUpdate = null;

        /// <summary>
        /// for phone activation and update, we have to manie step
        /// for finishing up, we need to see how many we have been finished now, then move to the next step
        /// this one identifies all finished product by adding up activation id with the dot seperated
        /// </summary>
        /// <value>The finished products.</value>
        private string finishedProducts = "";
        public string FinishedProducts
        {
            get
            {
                return finishedProducts;
            }
            set
            {
                finishedProducts = value;
            }
        }

        #region Some status variables, will be replaced

        private ErrorState status = ErrorState.Success;

        /// <summary>
        /// Gets or sets the session status, general operation.
        /// </summary>
        /// <value>The session status.</value>
        public ErrorState SessionStatus
        {
            get
            {
                // Reading SessionStatus touches Brick, which creates the wrapper on first use; if
                // the library did not load, BrickLoadError is returned whatever was stored, so a
                // stored Success can still read back as a failure.
                if (this.Brick.LibraryLoaded == true)
                {
                    return this.status;
                }
                else
                {
                    return ErrorState.BrickLoadError;
                }
            }
            set
            {
                this.status = value;
                if (this.status == ErrorState.Success)
                {
                    // Assigning Success also resets the wrapper's last result to 0, so later
                    // checks of WrapperResult != 0 see only errors raised after this point.
                    Brick.WrapperResult = 0;
                }
            }
        }

        private ErrorState actBrickStatus = ErrorState.Success;

        /// <summary>
        /// Gets or sets the session  used by the data form to display First time, when the
        /// load licences is first called
        /// </summary>
        /// <value>The session _status.</value>
        public ErrorState ActBrickSessionStatus
        {
            get
            {
                if (this.Brick.LibraryLoaded == true)
                {
                    return this.actBrickStatus;
                }
                else
                {
                    return ErrorState.BrickLoadError;
                }
            }
            set
            {
                this.actBrickStatus = value;
                if (this.actBrickStatus == ErrorState.Success)
                {
                    // Like SessionStatus, assigning Success here clears the wrapper's last result
                    // as a side effect.
                    Brick.WrapperResult = 0;
                }
            }
        }

        /// <summary>
        /// Gets the brick's last error code.
        /// </summary>
        /// <value>The brick error.</value>
        public Int32 BrickError
        {
            get
            {
                if (Brick == null)
                {
                    // A fixed code is returned when there is no wrapper; in practice Brick creates
                    // the wrapper on access, so this branch is reached only if creation itself
                    // yields null.
                    return unchecked((Int32)0x80008000);
                }
                return Brick.WrapperResult;
            }
        }
        /// <summary>
        /// generates error message depending on internal state.
        /// </summary>
        /// <value>The status message.</value>
        public string StatusMessage
        {
            get
            {
                // For wrapper failures the text comes from the numeric wrapper code; otherwise the
                // ErrorState name is looked up as a resource key.
                if (SessionStatus == ErrorState.BrickFailed || SessionStatus == ErrorState.BrickFailedOnFirst)
                {
                    return GetErrorText(Brick.WrapperResult, false);
                }
                else
                {
                    return GetErrorText(!Brick.LibraryLoaded ? ErrorState.BrickLoadError : this.status);
                }
            }
        }

        private string _lastDenyReason = string.Empty;
        public string LastDenyReason
        {
            get { return _lastDenyReason; }
            set { _lastDenyReason = value; }
        }

        private string _lastTransactionStatus = string.Empty;
        /// <summary>
        /// Gets or sets the last transaction status description
        /// </summary>
        public string LastTransactionStatus 
        {
            get { return _lastTransactionStatus; }
            set { _lastTransactionStatus = value; }
        }

        private string _lastSuccessTransactionStatus = string.Empty;
        /// <summary>
        /// Gets or sets the last success transaction status description
        /// </summary>
        public string LastSuccessTransactionStatus
        {
            get { return _lastSuccessTransactionStatus; }
            set { _lastSuccessTransactionStatus = value; }
        }

        /// <summary>
        /// Gets the web portal with enumeration.
        /// </summary>
        /// <param name="enumType">Type of the enum.</param>
        /// <returns>actual web portal</returns>
        public string GetWebPortalWithEnumeration(EnumSwLicUriType enumType)
        {
            return Brick.GetWebPortalWithEnumeration(enumType);
        }

        /// <summary>
        /// Checks the validity of email address.
        /// </summary>
        /// <param name="email">The email.</param>
        /// <returns>ErrorState result with success / error codes</returns>
        public ErrorState CheckValidityOfEmailAddress(string email)
        {
            return Brick.IsValidEmailAddressCheck(email);
        }
        /// <summary>
        /// Gets the jonas services.
        /// </summary>
        /// <returns></returns>
        public string JonasServices
        {
            get
            {
                return Brick.JonasServices;
            }
        }

        /// <summary>
        /// Gets or sets the boolean,   used to figure out if there is a stand alone failure during network issues
        /// </summary>
        public bool IsSecureConnection { get; set; }

        #endregion

        #region Brick utilities

        /// <summary>
        /// Gets how long the connectivity check should take at most.
        /// </summary>
        /// <value>The check connectivity timeout.</value>
        public int CheckConnectivityTimeout 
        { 
            get 
            {
                return Brick.CheckConnectivityTimeout;
            } 
        }

        /// <summary>
        /// Gets the licenses that are not registered.
        /// </summary>
        private Collection<LicenseData> _unRegisteredLicenses = null;
        public Collection<LicenseData> UnregisteredLicenses
        {
            get
            {
                if (_unRegisteredLicenses == null)
                {
                    _unRegisteredLicenses = new Collection<LicenseData>();
                }
                return _unRegisteredLicenses;
            }
        }

        private bool _showcustomMessage = false;
        public bool ShowCustomMessage
        {
            get { return _showcustomMessage; }
            set { _showcustomMessage = value; }
        }

        private bool _isReturnDeny = false;
        public bool IsReturnDeny
        {
            get { return _isReturnDeny; }
            set { _isReturnDeny = value; }
        }

        /// <summary>
        /// Errors the state to text.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        public static string GetErrorText(ErrorState state)
        {
            string text = "";
            if (state != ErrorState.Success)
            {
                string id = state.ToString();
                // The ErrorState enum name is used as the resource key, so renaming an enum member
                // loses its localized text and produces the "unknown status" fallback with the
                // name appended.
                text = Properties.ErrorMessage.ResourceManager.GetString(id, System.Threading.Thread.CurrentThread.CurrentUICulture);
                if (string.IsNullOrEmpty(text))
                {
                    // When no resource is found, the text becomes the unknown-status prefix
                    // followed by the enum name, e.g. "<UnknownErrorStatus> SomeState".
                    text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", Properties.ErrorMessage.UnknownErrorStatus, id);
                }
            }
            return UtilityLiterals.Plaintext(text);
        }
        /// <summary>
        /// Gets Error Message entry: e.g. number 17.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns></returns>
        public string GetErrorText(int number, bool multiline)
        {
            UInt32 uiNumber;
            string text;
            uiNumber = (UInt32)number;
            // Only the low 16 bits of the code are passed to the brick, e.g. 0x80070011 becomes
            // 0x0011, which is 17.
            uiNumber = uiNumber & 0x0000ffff;
            text = Brick.GetErrorText((int)uiNumber, multiline);
            return text;
        }

        /// <summary>
        /// Gets (printable) Resource Text: e.g. number 253.
        /// </summary>
        /// <param name="number">The number.</param>
        /// <returns></returns>
        public string GetBrickResource(int number)
        {
            return Brick.GetResourceText(number);
        }

        /// <summary>
        /// Gets the transaction status text for a specific action (Activation, return, update)
        /// </summary>
        /// <param name="action">the transaction action</param>
        /// <param name="resourceId">resource id</param>
        /// <param name="names">products names used in the resource</param>
        /// <returns>the transaction status</returns>
        public string GetTransactionStatusText(EnumActionType action, int resourceId, string names)
        {
            return Brick.GetTransactionStatusText(action, resourceId, names);
        }

        /// <summary>
        /// Get deny reason description from the activation id
        /// </summary>
        /// <param name="id">the database access code</param>
        /// <returns>the deny reason description</returns>
        public string GetDenyReason(int id)
        {
            return Brick.GetDenyReason(id);
        }

        public ToolLanguage Language
        {
            get
            {
                ToolLanguage lang = ToolLanguage.Undefined;
                // The language comes first from the command line, then from user settings, then
                // falls back to English.
                if (CommandLine != null)
                {
                    lang = CommandLine.Language;
                }
                if (lang == ToolLanguage.Undefined)
                {
                    lang = Settings.User.Language;
                }
                if (lang == ToolLanguage.Undefined)
                {
                    lang = ToolLanguage.English;
                }

                return lang;
            }
            set
            {
                // Setting the language also creates the wrapper if it does not exist yet, and
                // saves the choice to user settings.
                Brick.SetLanguage(value);
                Settings.User.Language = value;
            }
        }

        #endregion
        public bool AlreadyRead { get; set; }
        public bool IsConnected { get; set; }
        public bool IsIdmsConnected { get; set; }
        public string IdmsclientId { get; set; }
        public string Idmsbaseurl { get; set; }
        public string Idmsredirecturl { get; set; }
        public string ChinaEndPoint { get; private set; }
        public string ContentType { get; private set; }
        public string CacheControl { get; set; }
        public string SelectedServer { get; internal set; }
        public string SelectedPort { get; internal set; }

        /// <summary>
        /// Sets the activate sequence.
        /// </summary>
        private void SetActivateSequence()
        {
            // Command-line methods replace whatever list exists, so methods removed earlier come
            // back on each rebuild.
            if (CommandLine?.Methods.Count > 0)
            {
                MethodsAllowed.Clear();
                foreach (ActivationMethod item in CommandLine.Methods)
                {
                    MethodsAllowed.Add(item);
                }
            }
            // In command-line mode with no products, phone and mobile are removed, since both need
            // products taken from ASR files.
            if ((this.CommandLine?.Used ?? false) && this.Products.Count == 0)
            {
                // No product found in the standard location.
                if (MethodsAllowed.Contains(ActivationMethod.ByPhone))
                {
                    MethodsAllowed.Remove(ActivationMethod.ByPhone);
                }
                if (MethodsAllowed.Contains(ActivationMethod.ByMobile))
                {
                    MethodsAllowed.Remove(ActivationMethod.ByMobile);
                }
            }
            if (this.Products.Count == 1)
            {
                string determinant = this.Products[0].Determinant;
                string product = this.Products[0].ProductName;
                if ((product != null) && (determinant != null) && (product.Length > 0) && (determinant.Length > 0))
                {
                    // A single product with a name and determinant but no ASR file also rules out
                    // phone and mobile. AsrFile must not be null here.
                    if (this.Products[0].AsrFile.Length == 0)
                    {
                        // No product found in the standard location.
                        if (MethodsAllowed.Contains(ActivationMethod.ByPhone))
                        {
                            MethodsAllowed.Remove(ActivationMethod.ByPhone);
                        }
                        if (MethodsAllowed.Contains(ActivationMethod.ByMobile))
                        {
                            MethodsAllowed.Remove(ActivationMethod.ByMobile);
                        }
                    }
                }
            }
            //for all types radio buttons
            if (MethodsAllowed.Count > 1)
            {
                if ((IsConnected == false) || (Settings.User.ForceOfflineMethods == true))
                {
                    Sequence.Add((DialogId.Method));
                }
            }
            // The ActivationId or ProductList step is skipped only when the command line already
            // supplies an activation ID.
            if ((this.CommandLine?.Used ?? false) == true && string.IsNullOrEmpty(this.CommandLine?.ActivationId) || (this.CommandLine?.Used ?? false) == false)
            {
                if ((this.Method == ActivationMethod.ByPhone) || (this.Method == ActivationMethod.ByMobile))
                {
                    Sequence.Add(DialogId.ProductList);
                }
                else
                {
                    Sequence.Add(DialogId.ActivationId);
                }
            }


            // When activating, communication direction must be known first.
            // activation id is not inserted then, because it might be taken from the product list.

            switch (this.Method)
            {
                case ActivationMethod.ByPortal:
                    Sequence.Add(DialogId.Email);
                    Sequence.Add(DialogId.Instruction);
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.Process);
                    break;
                case ActivationMethod.ByPhone:
                    // The Email step is added only if it is not already in the sequence.
                    if (!this.Sequence.Contains(DialogId.Email))
                    {
                        Sequence.Add(DialogId.Email);
                    }
                    // Instruction is shown only before the first product is finished; later passes
                    // for further products skip it.
                    if (this.FinishedProducts.Length == 0)
                    {
                        Sequence.Add(DialogId.Instruction);
                    }
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.Finish);
                    break;
                case ActivationMethod.ByMobile:
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.Finish);
                    break;
                case ActivationMethod.ByWeb:
                    Sequence.Add(DialogId.Process);
                    break;
                default:
                    // An undefined method always leads to the Method dialog, added at most once.
                    if (!Sequence.Contains(DialogId.Method))
                    {
                        Sequence.Add(DialogId.Method);
                    }
                    break;
            }
        }
        /// <summary>
        /// Sets the return sequence.
        /// </summary>
        /// <param name="newMethod">The new method.</param>
        private void SetReturnSequence(ActivationMethod newMethod)
        {
            Sequence.Clear();
            //for all types radio buttons
            if (MethodsAllowed.Count > 1)
            {
                if ((IsConnected == false) || (Settings.User.ForceOfflineMethods == true))
                {
                    Sequence.Add((DialogId.Method));
                }
            }
            switch (newMethod)
            {
                case ActivationMethod.ByPortal:
                    Sequence.Add(DialogId.Email);
                    Sequence.Add(DialogId.Instruction);
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.Process);
                    break;
                case ActivationMethod.ByPhone:
                    Sequence.Add(DialogId.Instruction);
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.Finish);
                    break;
                case ActivationMethod.ByMobile:
                    // Mobile return always asks for the method, even when the offline condition
                    // above did not add that step.
                    if (!Sequence.Contains(DialogId.Method))
                    {
                        Sequence.Add(DialogId.Method);
                    }
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.Finish);
                    break;
                case ActivationMethod.ByWeb:
                    Sequence.Add(DialogId.Process);
                    break;
                default:
                    if (!Sequence.Contains(DialogId.Method))
                    {
                        Sequence.Add(DialogId.Method);
                    }
                    break;
            }
        }
        /// <summary>
        /// Sets the update sequence.
        /// </summary>
        /// <param name="newMethod">The new method.</param>
        private void SetUpdateSequence(ActivationMethod newMethod)
        {
            Sequence.Clear();
            //for all types radio buttons
            if (MethodsAllowed.Count > 1)
            {
                if ((IsConnected == false) || (Settings.User.ForceOfflineMethods == true))
                {
                    Sequence.Add((DialogId.Method));
                }
            }
            switch (newMethod)
            {
                case ActivationMethod.ByPortal:
                    // The ActivationId step is shown only when the first product does not already
                    // belong to a stored request.
                    if (this.Products.Count > 0 && !this.Products[0].IsMemberOfStoredRequest)
                    {
                        this.Sequence.Add(DialogId.ActivationId);
                    }
                    this.Sequence.Add(DialogId.Email);
                    this.Sequence.Add(DialogId.Instruction);
                    this.Sequence.Add(DialogId.Complete);
                    this.Sequence.Add(DialogId.Process);
                    break;
                case ActivationMethod.ByPhone:
                    this.Sequence.Add(DialogId.ProductList);
                    // As with activation, Instruction appears only while no product has been
                    // finished yet.
                    if (this.FinishedProducts.Length == 0)
                    {
                        Sequence.Add(DialogId.Instruction);
                    }
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.CompleteUpdate);
                    Sequence.Add(DialogId.Finish);
                    break;
                case ActivationMethod.ByMobile:
                    Sequence.Add(DialogId.ProductList);
                    Sequence.Add(DialogId.Complete);
                    Sequence.Add(DialogId.CompleteUpdate);
                    Sequence.Add(DialogId.Finish);
                    break;
                case ActivationMethod.ByWeb:
                    if (this.Products.Count > 0 && !this.Products[0].IsMemberOfStoredRequest)
                    {
                        this.Sequence.Add(DialogId.ActivationId);
                    }
                    Sequence.Add(DialogId.Process);
                    break;
                default:
                    if (!Sequence.Contains(DialogId.Method))
                    {
                        Sequence.Add(DialogId.Method);
                    }
                    break;
            }
        }
        /// <summary>
        /// Sets the sequence for the activation with an unread response file.
        /// </summary>
        private void SetCompleteActivationSequence()
        {
            // The sequence is cleared unless it already starts with the Task dialog added by the
            // Task setter, so the command-line Task step survives.
            if (!Sequence.Contains(DialogId.Task))
            {
                Sequence.Clear();
            }
            Sequence.Add(DialogId.Complete);
            Sequence.Add(DialogId.Process);
            // The method is unknown for this combination.
        }
        /// <summary>
        /// Gets all products with standard ASR file name.
        /// </summary>
        private void GetProductsByAsr()
        {
            Collection<string> names;
            // Seek out all ASR files.
            names = BrickUtilities.FindAllAsrFiles();
            // Now the Activation ID has priority over the ASR file name.
            Products.Clear();
            foreach (string name in names)
            {
                // The feature line must be found from the ASR file.
                LicenseData line = new LicenseData(name);

                // Status and expiry come from the local license with the same fulfillment ID; an
                // expiry date already in the ASR file is kept.
                foreach (LicenseData view in this.LocalLicenses)
                {
                    if (line.FulfillmentId == view.FulfillmentId)
                    {
                        line.Status = view.Status;
                        line.ExpirationType = view.ExpirationType;
                        if (string.IsNullOrEmpty(line.ExpirationDate))
                        {
                            line.ExpiryDate = view.ExpiryDate;
                        }
                    }
                }
                // Only permanent licenses that are not trials are offered; ExpirationType must not
                // be null here.
                if ((line.FulfillmentType != FulfillmentType.Trial) &&
                    (line.FulfillmentType != FulfillmentType.CorporateTrial) &&
                    (line.ExpirationType.Equals("permanent", StringComparison.OrdinalIgnoreCase))
                   )
                {
                    this.Products.Add(line);
                }
            }
        }
        /// <summary>
        /// Gets all products that are already available
        /// </summary>
        /// <param name="updates">the product list to fill</param>
        public void GetUpdatesByAsr(LicenseCollection updates)
        {
            Collection<string> names;
            // Seek out all ASR files.
            names = BrickUtilities.FindAllAsrFiles();
            // Now the Activation ID has priority over the ASR file name.
            updates.Clear();
            foreach (string name in names)
            {
                // The feature line must be found from the ASR file.
                LicenseData line = new LicenseData(name);

                foreach (LicenseData view in this.LocalLicenses)
                {
                    if (line.FulfillmentId == view.FulfillmentId)
                    {
                        line.Status = view.Status;
                        line.ExpirationType = view.ExpirationType;
                        // Unlike GetProductsByAsr, the expiry date is always overwritten here, and
                        // entries of unknown fulfillment type are also dropped.
                        line.ExpiryDate = view.ExpiryDate;
                    }
                }
                if ((line.FulfillmentType != FulfillmentType.Trial) &&
                    (line.FulfillmentType != FulfillmentType.CorporateTrial) &&
                    (line.FulfillmentType != FulfillmentType.Undefined) &&
                    (line.ExpirationType.Equals("permanent", StringComparison.OrdinalIgnoreCase))
                   )
                {
                    updates.Add(line);
                }
            }
        }

        /// <summary>
        /// Finds a product by its id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public LicenseData FindLicenseById(string id)
        {
            // The search order is local by fulfillment ID, then local by activation ID, then
            // floating by each; the first hit wins.
            LicenseData feature = LocalLicenses.FindFulfillment(id);
            if (feature == null)
            {
                feature = LocalLicenses.FindActivationId(id);
            }
            if (feature == null)
            {
                feature = FloatingLicenses.FindFulfillment(id);
            }
            if (feature == null)
            {
                feature = FloatingLicenses.FindActivationId(id);
            }

            return feature;
        }

        /// <summary>
        /// Prepares the activation request.
        /// Delegate the information in Products to the Brick.
        /// </summary>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState PrepareActivationRequest()
        {
            // Products with an empty activation ID are left out of the request.
            SessionStatus = Brick.PrepareActivationRequest(Products.RemoveProductsWithEmptyActivationId(), MailAddressUser, OptionReceiveMail, ActivateReason);
            if (((this.CommandLine?.Used ?? false) && SessionStatus == ErrorState.BrickFailed))
            {
                this.CommandLine.Error = CommandLineError.ActivationFailed;
            }
            return SessionStatus;
        }

        /// <summary>
        /// Prepares the return request.
        /// Delegate the information in Products list to the Brick.
        /// </summary>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState PrepareReturnRequest()
        {
            this.LastTSChangeTime = DateTime.Now;
            SessionStatus = Brick.PrepareReturnRequest(Products);
            return SessionStatus;
        }
        public ErrorState PrepareReturnRequest(LicenseCollection licenses)
        {
            this.LastTSChangeTime = DateTime.Now;
            SessionStatus = Brick.PrepareReturnRequest(licenses);
            return SessionStatus;
        }
        /// <summary>
        /// c# wrapper for callback
        /// </summary>
        /// <param name="callback"></param>
        /// <returns>ErrorState with success / failure check</returns>
        public ErrorState SendAndProcessRequest(ActBrickDotNetWrapper.ActTransactionStatusHandler callback)
        {
            SessionStatus = Brick.SendAndProcessRequest(callback);
            return SessionStatus;
        }

        /// <summary>
        /// Prepares the repair request.
        /// Delegate the information in Products to the Brick.
        /// </summary>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState PrepareRepairRequest()
        {
            SessionStatus = Brick.PrepareRepairRequest(Products);
            return SessionStatus;
        }

        /// <summary>
        /// Prepares the update request.
        /// Delegate5 contact information in the Get Products
        /// </summary>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState PrepareUpdateRequest()
        {
            SessionStatus = Brick.PrepareUpdateRequest(Products, MailAddressUser, OptionReceiveMail);
            return SessionStatus;
        }

        /// <summary>
        /// Processes the response file and updates the Products list, then calls the Brick to save the licences.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState CompleteAction(string fileName, ActBrickDotNetWrapper.ActTransactionStatusHandler callback)
        {
            SessionStatus = Brick.ProcessResponseFile(fileName, callback);
            if (SessionStatus != ErrorState.Success && (this.CommandLine?.Used ?? false))
            {
                this.CommandLine.Error = CommandLineError.ActivationFailed;
            }
            return SessionStatus;
        }

        /// <summary>
        /// Deletes the fulfillments from the storage after a successful deactivation.
        /// Information in Products will be used.
        /// </summary>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState DeleteFulfillments()
        {
            SessionStatus = Brick.DeleteFulfillments(Products);
            return SessionStatus;
        }

        /// <summary>
        /// Deletes the fulfillment from the storage. FeatureLine might be selected in dialog,
        /// not a good idea if a list of products for update exists.
        /// </summary>
        /// <param name="item">The item to be deleted.</param>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState DeleteFulfillment(LicenseData item)
        {
            LicenseCollection products = new LicenseCollection();

            products.Add(item);
            return Brick.DeleteFulfillments(products);
        }

        /// <summary>
        /// Creates the short code request.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="reason">The reason.</param>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState CreateShortCodeRequest(LicenseData item, EnumShortCodeActionType reason)
        {
            SessionStatus = Brick.CreateShortCodeRequest(item, reason);
            if ((this.CommandLine?.Used ?? false) &&
                reason == EnumShortCodeActionType.COMPLETE &&
                SessionStatus == ErrorState.BrickFailed)
            {
                this.CommandLine.Error = CommandLineError.ActivationFailed;
            }
            // The request is marked as created whether or not the brick call succeeded, which
            // forces tab reloads.
            this.requestCreated = true;
            return SessionStatus;
        }

        /// <summary>
        /// Completes the short code transaction.
        /// </summary>
        /// <param name="responseCode">The response code.</param>
        /// <returns>state, must be handled by the caller</returns>
        /// <remarks>Used when a short code activation was done in the activation tool other than XCL.</remarks>
        public ErrorState CompleteShortCodeTransaction(string responseCode)
        {
            SessionStatus = Brick.CompleteShortCode(responseCode);
            return SessionStatus;
        }

        /// <summary>
        /// Gets the pending request.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="code">The code.</param>
        /// <returns>state, must be handled by the caller</returns>
        public EnumShortCodeActionType GetPendingRequest(LicenseData item, ref string code)
        {
            string pending = "";
            EnumShortCodeActionType result = Brick.GetPendingRequest(item.AsrFile, ref pending);
            if (Brick.WrapperResult != 0)
            {
                SessionStatus = ErrorState.BrickFailed;
                ActBrickSessionStatus = ErrorState.BrickFailed;
            }
            else
            {
                code = pending;
            }
            // The item is recorded as pending even when the call failed, and DeletePendingRequest
            // later works on that list.
            this.LicenseWithPendingRequest.Add(item);
            return result;
        }
        /// <summary>
        /// The Licence for with a short code activation request is pending. (not implemented in the other building blocks yet)
        /// </summary>
        private LicenseCollection licenseWithPendingRequest = null;
        /// <summary>
        /// Gets or sets the license with pending request.
        /// </summary>
        /// <value>The license with pending request.</value>
        public LicenseCollection LicenseWithPendingRequest
        {
            get
            {
                if (this.licenseWithPendingRequest == null)
                {
                    this.licenseWithPendingRequest = new LicenseCollection();
                }
                return licenseWithPendingRequest;
            }
            set
            {
                licenseWithPendingRequest = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether Emsclient and Enumclient are installed
        /// </summary>
        /// <value>
        ///   <c>true</c> if emsclint and enumclient have been installed; otherwise, <c>false</c>.
        /// </value>
        public bool IsIdmsLoadedSucessfully { get; internal set; }
        /// <summary>
        /// Gets the global end point.
        /// </summary>
        /// <value>The global end point.</value>
        public string GlobalEndPoint
        {
            get; private set; 
        }
        public LicenseData LicenseDataProduct
        {
            get;
            internal set;
        }


        /// <summary>
        /// Creates the request xml.
        /// </summary>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState CreateRequestXml()
        {
            string name;
            string path;

            // A unique temp file name is reserved, and then that file is replaced by a directory
            // of the same name so each request file gets its own folder.
            name = System.IO.Path.GetTempFileName();
            path = name;
            File.Delete(name);
            Directory.CreateDirectory(path);
            if (this.Task == UtilityTask.Activate)
            {
                name = System.IO.Path.Combine(path, "ActivationRequest.xml");
            }
            else if (this.Task == UtilityTask.Repair)
            {
                name = System.IO.Path.Combine(path, "RepairRequest.xml");
            }
            else if (this.Task == UtilityTask.Return)
            {
                name = System.IO.Path.Combine(path, "ReturnRequest.xml");
            }
            else if (this.Task == UtilityTask.Update)
            {
                name = System.IO.Path.Combine(path, "UpdateRequest.xml");
            }
            else
            {
                name = System.IO.Path.Combine(path, "Request.xml");
            }

            SessionStatus = CreateRequestXml(name, true);
            return SessionStatus;
        }
        /// <summary>
        /// Creates Request Xml.
        /// </summary>
        /// <param name="fileName">The path name to the file that will contain the request xml data.</param>
        /// <param name="tempFileName">if set to <c>true</c> then the given name is just temporarely used.</param>
        /// <returns>state, must be handled by the caller</returns>
        public ErrorState CreateRequestXml(string fileName, Boolean tempFileName)
        {
            switch (this.Task)
            {
                case UtilityTask.Activate:
                    SessionStatus = Brick.CreateActivationRequestFile(Products, MailAddressUser, OptionReceiveMail, ActivateReason, fileName);
                    if (SessionStatus != ErrorState.Success && (this.CommandLine?.Used ?? false))
                    {
                        this.CommandLine.Error = CommandLineError.ActivationFailed;
                    }
                    break;
                case UtilityTask.Return:
                    SessionStatus = Brick.CreateReturnRequestFile(Products, fileName);
                    break;
                case UtilityTask.Repair:
                    SessionStatus = Brick.CreateRepairRequestFile(Products, fileName);
                    break;
                case UtilityTask.Update:
                    SessionStatus = Brick.CreateUpdateRequestFile(Products, MailAddressUser, OptionReceiveMail, fileName);
                    break;
                default:
                    SessionStatus = ErrorState.NotImplemented;
                    break;
            }
            if (SessionStatus == ErrorState.Success)
            {
                // RequestTempFile is set only on success; RequestFile is also set only when the
                // name was not a temporary one.
                this.RequestTempFile = fileName;
                if (tempFileName == false)
                {
                    this.RequestFile = fileName;
                }
            }

            // Like the short-code path, this marks a request as created even on failure.
            this.requestCreated = true;
            return SessionStatus;
        }

        #region IDisposable Members
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposes the Brick connection.
        /// </summary>
        /// <param name="disposing"><c>false</c> if this routine is called by a destructor.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Calling Brick here creates a wrapper if none exists, only so it can be disposed
                // right away.
                if (this.Brick != null)
                {
                    brick.Dispose();
                    brick = null;
                }
            }
        }

        #endregion
    }
}
