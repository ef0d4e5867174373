/*
 * Gives the license utility UI one object for reading license lists, building and sending license
 * requests, and turning result and resource ids into text. A single wrapper instance is created
 * lazily on top of a static kernel shared by all instances of the class. Most operations read
 * WrapperResult, the last result code, and skip their work while it is nonzero, so one failure
 * carries into later calls until a caller resets it through the public setter. Loading reads
 * stored requests first, then license records, converts each record and splits the results into
 * local and floating lists. Request methods create or load a request, add one action per license,
 * store it, and then save it to XML or send it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using JaldeMex.FloatingLicensing.ActBrick;
using ActBrickDotNetWrapper;
using JaldeMex.LicenseManager.Utility.Properties;
using SEFNOIdChecker;
using System.Collections.ObjectModel;
using System.Threading;
using System.Globalization;
using System.Threading.Tasks;

namespace JaldeMex.LicenseManager.Utility
{
	/// <summary>
	/// Dispose releases this instance's wrapper and also the static kernel that other instances
	/// share.
	/// </summary>
	public class BrickWrapperInterface : IDisposable
	{
		/// <summary>
		/// The native calls return uint; these are compared after casting to int, and unchecked is
		/// needed because the values have the high bit set and do not fit in a positive int.
		/// </summary>
		private const int BufferTooSmallResult = unchecked((int)0x80000C03);
		/// <summary>
		/// The stored-request listing reports a too-small buffer with its own code, so it is
		/// checked against this constant instead of BufferTooSmallResult.
		/// </summary>
		private const int StoredRequestBufferTooSmallResult = unchecked((int)0x80000E00);
		private const int StoredRequestIgnoredResult = unchecked((int)0x80000B00);
		/// <summary>
		/// A TrustedBits value equal to this counts as fully trusted; any other value turns an
		/// Enabled license into Untrusted during conversion.
		/// </summary>
		private const int AllTrustedBits = 7;

		/// <summary>
		/// Created on first access through BrickWrapper or BrickWrapperTemp and set back to null by
		/// Dispose.
		/// </summary>
		private ActBrickWrapper brickWrapper = null;
		/// <summary>
		/// Static, so one kernel serves every instance; it is created on demand by BrickWrapper,
		/// BrickWrapperTemp or LibraryLoaded.
		/// </summary>
		private static CommonLoadBrick m_kernel;

		/// <summary>
		/// Holds the last native result code; zero means success, and most public methods check it
		/// before doing any work.
		/// </summary>
		private int wrapperResult = 0;
		/// <summary>
		/// Kept apart from wrapperResult so that a failed stored-request listing does not block the
		/// license listing that follows it.
		/// </summary>
		private int storedRequestResult = 0;

		private LicenseCollection localLicenses;
		private LicenseCollection floatingLicenses;
		private LicenseCollection serverHybridLicenses;
		private LicenseCollection serverLicenses;

		/// <summary>
		/// Replaced by the constructor's argument; used to choose the wrapper's language when it is
		/// created.
		/// </summary>
		private ToolLanguage toolLanguage = ToolLanguage.English;

		public BrickWrapperInterface(ToolLanguage language)
		{
		    toolLanguage = language;
		}

	    /// <summary>
	    /// Creates the kernel if needed, then the wrapper only when the kernel reports it is
	    /// initialized, and runs ActInitialize once on creation. If the kernel is not initialized
	    /// this returns null and leaves WrapperResult as it was.
	    /// </summary>
	    private ActBrickWrapper BrickWrapper
		{

			get
			{
				if (this.brickWrapper == null)
				{
					Program.CreateProgressLog("Brick initialization started", "INF");

					// Creating Internal Instance of ActBrick
					if (m_kernel == null)
					{
						m_kernel = new CommonLoadBrick(false);
					}

					if (m_kernel.IsInitialized)
					{
						uint lang = 0;
						// The converter for uint turns the ToolLanguage value into its numeric
						// value; lang is passed only to pick the converter and the target type.
						lang = (uint)TypeDescriptor.GetConverter(lang).ConvertTo(toolLanguage, lang.GetType());
						brickWrapper = new ActBrickWrapper("Floating License Manager", "02.09", lang);

		                // The initialization result becomes WrapperResult, so a failure here stops
		                // every later method that checks for a zero result.
		                this.WrapperResult = (int)brickWrapper.ActInitialize();
					}
				}
                // This log line runs on every access, not just on creation, and reflects whatever
                // WrapperResult holds at that time.
                Program.CreateProgressLog(this.WrapperResult == 0 ? "ActBrick initialized successfully" : "Failed to initialize ActBrick", "INF");
                return this.brickWrapper;
			}
		}

		/// <summary>
		/// Clean-up methods
		/// </summary>
		public void Dispose()
		{
			// Suppressing finalization is done after cleanup because no finalizer work remains
			// once the managed resources are released.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.brickWrapper != null)
				{
					this.brickWrapper.Dispose();
					this.brickWrapper = null;
				}

				// Disposes the shared static kernel, which also affects other instances of this
				// class; the next wrapper that needs it creates it again.
				if (m_kernel != null)
				{
					m_kernel.Dispose();
					m_kernel = null;
				}
			}
		}

		/// <summary>
		/// Builds the wrapper the same way as BrickWrapper but skips ActInitialize and logging. If
		/// this creates the wrapper first, a later BrickWrapper access finds it non-null and does
		/// not run ActInitialize.
		/// </summary>
		private ActBrickWrapper BrickWrapperTemp
		{
			get
			{
				if (brickWrapper == null)
				{
						// Creating Internal Instance of ActBrick
						if (m_kernel == null)
						{
							m_kernel = new CommonLoadBrick(false);
						}

						if (m_kernel.IsInitialized)
						{
							uint lang = 0;
							lang = (uint)TypeDescriptor.GetConverter(lang).ConvertTo(toolLanguage, lang.GetType());
							brickWrapper = new ActBrickWrapper("Floating License Manager", "02.09", lang);
						}
				}

				return brickWrapper;
			}
		}

		public int WrapperResult
		{
			get
			{
				return wrapperResult;
			}
			set
			{
				wrapperResult = value;
			}
		}

		public int StoredRequestResult
		{
			get
			{
				return storedRequestResult;
			}
			set
			{
				storedRequestResult = value;
			}
		}

		/// <summary>
		/// Checks if brick library is loaded
		/// </summary>
		public bool LibraryLoaded
		{
			// Reports whether the kernel loaded, creating it if needed but without creating the
			// wrapper.
			get
			{
				// Creating Internal Instance of ActBrick
				if (m_kernel == null)
				{
					m_kernel = new CommonLoadBrick(false);
				}

				return m_kernel.IsInitialized;
			}
		}

		/// <summary>
		/// Is VM recognized
		/// </summary>
		public bool IsRecognizedVM
		{
			get
			{
				bool bIsRecognizedVM = false;
				EnumHypervisorType eHypervisorType = EnumHypervisorType.U_ENUMHYPERVISORTYPE_UNUSED;
				// Reads the field directly, so the wrapper must already exist from an earlier
				// BrickWrapper or BrickWrapperTemp access; the hypervisor type that comes back is
				// discarded.
				this.brickWrapper.ActIsRecognizedVM(ref bIsRecognizedVM, ref eHypervisorType);

				return bIsRecognizedVM;
			}
		}

		/// <summary>
		/// List of local license, used by  Utility
		/// </summary>
		public LicenseCollection LocalLicenses
		{
			get
			{
				// LoadLicenses fills both the local and floating lists, so a later
				// FloatingLicenses access does not load again. A failed load still leaves an
				// empty, non-null list, so the next access does not retry.
				if (localLicenses == null)
				{
					LoadLicenses();
				}
				return localLicenses;
			}
		}

		/// <summary>
		/// Query if local licenses are loaded, used by FloatingLicenseManager
		/// </summary>
		public bool LocalLicensesLoaded
		{
			get
			{
				// Turns true after any LoadLicenses call, including a failed one, because the list
				// is created before the native query runs.
				bool isLoaded = true;
				if (localLicenses == null)
				{
					isLoaded = false;
				}
				return isLoaded;
			}
		}

		/// <summary>
		/// List of floating license, used by FloatingLicenseManager
		/// </summary>
		public LicenseCollection FloatingLicenses
		{
			get
			{
				if (floatingLicenses == null)
				{
					LoadLicenses();
				}
				return floatingLicenses;
			}
		}

		/// <summary>
		/// List of hybrid floating license from server used by FloatingLicenseManager
		/// </summary>
		public LicenseCollection ServerHybridLicenses
		{
			get
			{
				if (serverHybridLicenses == null)
				{
					// Starts empty and is filled only by GetHybridLicensesFromServer.
					serverHybridLicenses = new LicenseCollection();
				}
				return serverHybridLicenses;
			}
		}

		/// <summary>
		/// Query if floating licenses are loaded, used by FloatingLicenseManager
		/// </summary>
		public bool FloatingLicensesLoaded
		{
			get
			{
				bool isLoaded = true;
				if (floatingLicenses == null)
				{
					isLoaded = false;
				}
				return isLoaded;
			}
		}

		/// <summary>
		/// List of floating licenses from server used by FloatingLicenseManager
		/// </summary>
		public LicenseCollection ServerLicenses
		{
			get
			{
				if (serverLicenses == null)
				{
					// Created empty on first access instead of being loaded.
					serverLicenses = new LicenseCollection();
				}
				return serverLicenses;
			}
		}

		/// <summary>
		/// Calls Brick method for Web Portal Info
		/// </summary>
		/// <param name="enumType">Portal enumeration</param>
		public string GetWebPortalWithEnumeration(EnumSwLicUriType enumType)
		{
			string activationIdString = string.Empty;

			// The call's result code is ignored, so the string stays empty whenever nothing was
			// written back.
			BrickWrapper.ActGetSwLicPortalUri(ref activationIdString, enumType);

			// May be empty
			return activationIdString;
		}

		/// <summary>
		/// Check for valid email address
		/// </summary>
		public ErrorState IsValidEmailAddressCheck(string email)
		{
			ErrorState retValue = ErrorState.Success;

			// Remove all non-ASCII characters before validation
			email = Regex.Replace(email, @"[^\u0000-\u007F]+", string.Empty);
			
			// This checks the field, so the wrapper must already exist, while validation goes
			// through BrickWrapperTemp. An address that is empty after stripping gives
			// NoMailAddress, and one the wrapper rejects gives BrickSendFailed.
			if (this.brickWrapper != null
				&& !string.IsNullOrEmpty(email))
			{
				retValue = BrickWrapperTemp.ActIsValidEmailAddress(email.Trim()) ? ErrorState.Success : ErrorState.BrickSendFailed;
			}
			else
			{
				retValue = ErrorState.NoMailAddress;
			}

			return retValue;
		}

		/// <summary>
		/// Jonas Service URI, used to check IP status
		/// </summary>
		public string JonasServices
		{
			get
			{
				string jonasServices = string.Empty;
				// Goes through BrickWrapperTemp, so reading this can create the wrapper without
				// initializing it; the result stays empty if no wrapper can be made.
				if (this.BrickWrapperTemp != null)
				{
					this.BrickWrapperTemp.ActGetJonasServicesUri(ref jonasServices);
				}

				return jonasServices;
			}
		}

		/// <summary>
		/// FNO Server URI, used to check IP status
		/// </summary>
		public string FnoServerUri
		{
			get
			{
				string fnoServer = string.Empty;
				if (this.BrickWrapperTemp != null)
				{
					this.BrickWrapperTemp.ActGetFNOServerUri(ref fnoServer);
				}

				return fnoServer;
			}
		}

		/// <summary>
		/// Check connectivity timeout
		/// </summary>
		public int CheckConnectivityTimeout
		{
			get
			{
				uint timeout = 0;
				if (this.BrickWrapperTemp != null)
				{
					// The result code is ignored and the timeout stays 0 when no wrapper exists.
					this.BrickWrapperTemp.ActGetCheckConnectivityTimeout(ref timeout);
				}

				// The cast runs in an unchecked context by default, so a uint above int.MaxValue
				// would come out negative.
				return (int)timeout;
			}
		}

		/// <summary>
		/// Check if license server is running, used to enable/disable server UI and enable/disable refresh in ACT
		/// </summary>
		public bool CheckServerStatus(string serverAddress)
		{
			// True only when the connection check returns exactly 0.
			return BrickWrapper.ActCheckLicenseServerConnection(serverAddress) == 0;
		}

		/// <summary>
		/// Load Licenses.  Local includes floating as well.
		/// </summary>
		public ErrorState LoadLicenses()
		{
			// Both lists are cleared before the query, so a failed load leaves them empty instead
			// of stale. Every record goes into the local list, and Hybrid, Concurrent and
			// ShortCode records also go into the floating list, so floating is a subset of local.
			ErrorState retValue = ErrorState.Success;

			// Get All The Licenses
			if (localLicenses == null)
			{
				localLicenses = new LicenseCollection();
			}
			localLicenses.Clear();
			if (floatingLicenses == null)
			{
				floatingLicenses = new LicenseCollection();
			}
			floatingLicenses.Clear();

			LicenseCollection allLicenses = GetAllLicenses();
			// GetAllLicenses writes WrapperResult, which is why the check comes after it; a
			// nonzero code left from an earlier call makes it return an empty list.
			if (WrapperResult == 0)
			{
				// Separate Floating Licenses
				foreach (LicenseData license in allLicenses)
				{
					localLicenses.Add(license);
					if (license.FulfillmentType == FulfillmentType.Hybrid
						|| license.FulfillmentType == FulfillmentType.Concurrent
						|| license.FulfillmentType == FulfillmentType.ShortCode)
					{
						floatingLicenses.Add(license);
					}
				}

				// Finished successfully
			}
			else
			{
				retValue = ErrorState.BrickFailed;
			}
			return retValue;
		}

		public ErrorState GetHybridLicensesFromServer(string strServerName, string strServerPort)
		{
			ErrorState errorState = ErrorState.Success;

			LicenseCollection licenseCollection = this.GetAllHybridLicensesFromServer(strServerName, strServerPort);
		    if (WrapperResult == 0)
			{
				// Contents are replaced only on success; on failure the previous server list stays
				// as it was.
				ServerHybridLicenses.ClearAndInitialize(licenseCollection);
			}
			else
			{
				errorState = ErrorState.BrickFailed;
			}
			return errorState;
		}

		/// <summary>
		/// Uses a two-call buffer pattern: the first call uses 10 slots, and when the engine
		/// reports a too-small buffer it has written the needed count into size, so the array is
		/// rebuilt and the call repeated. If the wrapper is null, WrapperResult is not touched and
		/// an empty collection is returned.
		/// </summary>
		public LicenseCollection GetAllHybridLicensesFromServer(string strServerName, string strServerPort)
		{
			LicenseCollection licenseCollection = new LicenseCollection();

			uint uiResult = 0;
			if (this.BrickWrapper != null && uiResult == 0)
			{
				uint size = 10;
				TSLicenseInfo[] licenses = new TSLicenseInfo[size];
				uiResult = this.BrickWrapper.ActGetServerTSLicenseInfo(ref licenses, ref size, strServerName, strServerPort);

				if (unchecked((int)uiResult) == BufferTooSmallResult)
				{
					licenses = new TSLicenseInfo[size];
					uiResult = this.BrickWrapper.ActGetServerTSLicenseInfo(ref licenses, ref size, strServerName, strServerPort);
				}
				this.WrapperResult = unchecked((int)uiResult);

				if (uiResult == 0)
				{
					// size is written back by the engine, and the array is trimmed to that count
					// so unused slots are not read.
					Array.Resize(ref licenses, (int)size);
					// Initialize a dictionary to keep track of the copy number of each product
					IDictionary<string, int> serverLicenseCopyNumberDict = new Dictionary<string,int>();

					foreach (TSLicenseInfo licenseInfo in licenses)
					{
						// Records without hybrid seats are dropped. The copy number counts how
						// many times a product has been seen so far: products A, B, A get 1, 1 and
						// 2.
						if (licenseInfo.HybridCount > 0)
						{
							int tempCopyNumber = 0;//initialize temp copy number to 0 for each license
							//If key exists in dictionary, determine the current copy number for the product and increment it by 1 and update the dictionary entry
							if (serverLicenseCopyNumberDict.TryGetValue(licenseInfo.ProductName, out tempCopyNumber))
							{
								serverLicenseCopyNumberDict[licenseInfo.ProductName] = tempCopyNumber + 1;
							}
							//If an entry does not exist for the product, add it to dictonary
							else
							{
								serverLicenseCopyNumberDict.Add(licenseInfo.ProductName, 1);
							}

							LicenseData license = new LicenseData()
							{
								ProductName = licenseInfo.ProductName,
								ProductVersion = licenseInfo.ProductVersion,
								ActivationId = licenseInfo.ActivationId,
								SameproductCopyNumber = serverLicenseCopyNumberDict[licenseInfo.ProductName]//The value of the dictionary entry will represent this license's copy number
							};
							licenseCollection.Add(license);
						}
					}
				}
			}

			return licenseCollection;
		}

		/// <summary>
		/// Runs the same two-call query as GetAllHybridLicensesFromServer inside Parallel.Invoke
		/// with a single action, which blocks until that action finishes. Only whether the final
		/// call returned 0 is reported, and WrapperResult is not updated.
		/// </summary>
		public bool GetCountHybridLicensesFromServer(string strServerName, string strServerPort)
		{
			LicenseCollection list = new LicenseCollection();

			uint uiResult = 0;
			if (this.BrickWrapper != null && uiResult == 0)
			{
				uint size = 10;
				System.Threading.Tasks.Parallel.Invoke(() =>
				{
					TSLicenseInfo[] licenses = new TSLicenseInfo[size];
					uiResult = this.BrickWrapper.ActGetServerTSLicenseInfo(ref licenses, ref size, strServerName, strServerPort);

					if (unchecked((int)uiResult) == BufferTooSmallResult)
					{
						licenses = new TSLicenseInfo[size];
						uiResult = this.BrickWrapper.ActGetServerTSLicenseInfo(ref licenses, ref size, strServerName, strServerPort);
					}

					if (uiResult == 0)
					{
						Array.Resize(ref licenses, (int)size);

						foreach (TSLicenseInfo licenseInfo in licenses)
						{
							LicenseData license = new LicenseData()
							{
								ProductName = licenseInfo.ProductName,
								ProductVersion = licenseInfo.ProductVersion,
								ActivationId = licenseInfo.ActivationId
							};
							list.Add(license);
						}
					}
				}
				);
			}

			return (uiResult == 0);
		}

		/// <summary>
		/// Get the stored request list and all licenses.
		/// </summary>
		private LicenseCollection GetAllLicenses()
		{
			LicenseCollection licenses = new LicenseCollection();
			Collection<StoredRequest> storedRequests = new Collection<StoredRequest>();

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				// Get Brick Version
				string str = "";
				// Only the result code is used; the version string is discarded.
				WrapperResult = (int)BrickWrapper.ActGetBrickVersion(ref str);


				// Get pending requests
				uint uiArraySize = 10;
				CTStoredRequestInfo[] storedRequestList = new CTStoredRequestInfo[uiArraySize];
				StoredRequestResult = (int)BrickWrapper.ActCTGetStoredRequests(ref storedRequestList, ref uiArraySize);
				if (StoredRequestResult == StoredRequestBufferTooSmallResult)
				{
					storedRequestList = new CTStoredRequestInfo[uiArraySize];
					StoredRequestResult = (int)BrickWrapper.ActCTGetStoredRequests(ref storedRequestList, ref uiArraySize);
				}

				// Stored requests are converted only when both codes are zero; uiArraySize now
				// holds the count written back by the engine.
				if (WrapperResult == 0 && StoredRequestResult == 0)
				{
					// uiArraySize holds the count written back by the engine.
					for (int i = 0; i < uiArraySize; i++)
					{
						BrickHelper.ProcessStoreRequestResult(storedRequests, storedRequestList[i]);
					}
				}

				if (WrapperResult == 0)
				{
					uint uiSize = 10;
					TSLicenseInfo[] licenseInfoList = new TSLicenseInfo[uiSize];
					WrapperResult = (int)BrickWrapper.ActGetTSLicenseInfo(ref licenseInfoList, ref uiSize);
					// Same retry as the stored-request listing, using the general too-small-buffer
					// code.
					if (WrapperResult == BufferTooSmallResult)
					{
						licenseInfoList = new TSLicenseInfo[uiSize];
						WrapperResult = (int)BrickWrapper.ActGetTSLicenseInfo(ref licenseInfoList, ref uiSize);
					}

					if (WrapperResult == 0)
					{
						for (int i = 0; i < uiSize; i++)
						{
							LicenseData license = this.CreateLicenseDataFromTSLicenseInfo(licenseInfoList[i]);

							// Handle trial requests not properly configured i.e. not providing activation id during trial elevation phase
							if (license.FulfillmentType == FulfillmentType.Trial)
							{
								license.ActivationId = string.Empty;
							}

							// Each license is matched against the stored requests until one marks
							// it as a member, so it is linked to at most one request.
							foreach (StoredRequest storedRequest in storedRequests)
							{
								BrickHelper.MapFulfillmentIdsWithStoredRequest(license, storedRequest);
								if (license.IsMemberOfStoredRequest)
								{
									break;
								}
							}

							licenses.Add(license);
						}
					}
				}

				// Finished successfully
			}
			return licenses;
		}

		/// <summary>
		/// Converts ActBrick License information (TSLicenseInfo) into record used by UI (LicenseData)
		/// </summary>
		private LicenseData CreateLicenseDataFromTSLicenseInfo(TSLicenseInfo licenseInfo)
		{
			LicenseData license = new LicenseData()
			{
				ProductName = licenseInfo.ProductName,
				ProductVersion = licenseInfo.ProductVersion,
				ActivationId = licenseInfo.ActivationId
			};

			// If dispreadId is valid then assign it to activationId.
			if(!String.IsNullOrEmpty(licenseInfo.ActivationDispreadId) && !BrickUtilities.IsFreeToolId(license.ActivationId) && licenseInfo.ActivationDispreadId.ToCharArray()[0] != 0)
			{
				license.ActivationId = licenseInfo.ActivationDispreadId;
			}
		
			// Fix enum type disparity between Brick and UI - Convert ACT Brick enumerator value into Floating License Manager enumerator value.
			TypeConverter converter = TypeDescriptor.GetConverter(license.FulfillmentType);
			if (converter != null)
			{
				license.FulfillmentType = (FulfillmentType)converter.ConvertFrom(licenseInfo.FulfillmentType);
			}

			// A free-tool id marks any non-trial record as FreeTool, and a trial that names a
			// corporate company becomes CorporateTrial.
			if (license.FulfillmentType != FulfillmentType.Trial && BrickUtilities.IsFreeToolId(license.ActivationId))
			{
				license.FulfillmentType = FulfillmentType.FreeTool;
			}

			// if corporate License 
			if (license.FulfillmentType == FulfillmentType.Trial && !string.IsNullOrEmpty(licenseInfo.CorporateLicenseCompany))
			{
				license.FulfillmentType = FulfillmentType.CorporateTrial;
			}
		
			license.FulfillmentId = licenseInfo.FulfillmentId;
			
			// For short-code records the ASR file is found by fulfillment id. When the activation
			// id is empty or fails the activation check, it is recovered from
			// PhoneActivationMemory, and the seat counts are taken from the record.
			if (license.FulfillmentType == FulfillmentType.ShortCode)
			{
				license.AsrFile = BrickUtilities.FindProductAsr(license.FulfillmentId);
				if (string.IsNullOrEmpty(license.ActivationId) || IsValidActivationId(license.ActivationId) != ErrorState.Success)
				{
					// Recover Activation Id
					PhoneActivationInfo info = PhoneActivationMemory.GetInfo(license.FulfillmentId);

					if (info != null)
					{
						license.ActivationId = info.ActivationId;

						// Set count again because Brick set it to 1 for shortcode license.  Note we use Activation server value.
						if (licenseInfo.ConcurrentCount > 0)
						{
							license.ConcurrentCount = licenseInfo.ConcurrentCount;
						}
						else if (licenseInfo.HybridCount > 0)
						{
							license.HybridCount = licenseInfo.HybridCount;
						}
					}
				}
			}

			license.PartNumber = licenseInfo.PartNumber;
			// The type chosen here depends only on the engine's raw type and ConcurrentCount and
			// replaces what was assigned above. Example: ConcurrentCount 5 with a non-short-code
			// type gives Concurrent with 5 seats; ConcurrentCount 0 and HybridCount 3 gives Hybrid
			// with 3 seats; a short-code type gives 1 seat.
			if (licenseInfo.ConcurrentCount > 0)
			{
				if (licenseInfo.FulfillmentType != EnumFulfillmentType.U_ENUMFULFILLIMENTTYPE_SHORTCODE)
				{
					license.FulfillmentType = FulfillmentType.Concurrent;
					license.SeatCount = (int)licenseInfo.ConcurrentCount;
				}
				else
				{
					license.FulfillmentType = FulfillmentType.ShortCode;
					license.SeatCount = 1;
				}
			}
			else
			{
				if (licenseInfo.FulfillmentType != EnumFulfillmentType.U_ENUMFULFILLIMENTTYPE_SHORTCODE)
				{
					license.FulfillmentType = FulfillmentType.Hybrid;
					license.SeatCount = (int)licenseInfo.HybridCount;
				}
				else
				{
					license.FulfillmentType = FulfillmentType.ShortCode;
					license.SeatCount = 1;
				}
			}
			// The language and the LCID are saved before any switch so the culture can be restored
			// afterwards; the restore checks the saved language, not the switched one.
			string lang = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			var lcid = System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
			if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es" ||
				CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "it")
			{
				// When the current culture's language is "es" or "it", the thread uses the culture
				// with LCID 1036 while the expiration date is parsed.
				Thread.CurrentThread.CurrentCulture = new CultureInfo(1036);
			}
			// Expiration Date, YYYY-MM-DD, or "permanent"
			string expirationString = licenseInfo.ExpirationDate;

			// "permanent" is matched without regard to case and maps to DateTime.MaxValue;
			// ExpirationType keeps the raw string in both branches.
			if (expirationString.Equals("permanent", StringComparison.OrdinalIgnoreCase))
			{
				license.ExpirationType = expirationString;
				license.ExpiryDate = DateTime.MaxValue;
			}
			else
			{
				try
				{
					// A string that cannot be parsed is swallowed, and ExpirationType and
					// ExpiryDate keep the values LicenseData starts with.
					DateTime expiration = Convert.ToDateTime(expirationString, CultureInfo.CurrentCulture);
					license.ExpirationType = expirationString;
					license.ExpiryDate = expiration;
				}
				catch (Exception)
				{
					// Not valid
				}
			}

			if (licenseInfo.IsDisabledStatus)
			{
				license.Status = LicenseState.Disabled;
			}
			else
			{
				license.Status = LicenseState.Enabled;
				if (!license.ExpirationType.Equals("permanent", StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						var diffInDays = Convert.ToDateTime(licenseInfo.ExpirationDate, CultureInfo.CurrentCulture) - DateTime.Today;
						// Compares against today's date: an expiration of yesterday gives -1 days
						// and Expired, while an expiration of today gives 0 and stays Enabled.
						if (diffInDays.Days < 0)
						{
							license.Status = LicenseState.Expired;
						}
					}
					catch (Exception)
					{
						// Not valid
					}                    
				}
			}

			// Puts the saved LCID back so the culture switch does not leak into the caller's
			// thread.
			if (lang == "es" || lang == "it")
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo(lcid);
			}

			//// Handle untrusted
			if (licenseInfo.TrustedBits != AllTrustedBits)
			{
				if (license.Status == LicenseState.Enabled)
				{
					license.Status = LicenseState.Untrusted;
				}
				license.UntrustedReason = licenseInfo.TrustedBits;
			}
			else
			{
				license.UntrustedReason = AllTrustedBits;
			}

			if (!String.IsNullOrEmpty(licenseInfo.ActivationServerChain))
			{
				// Empty segments are dropped before the first is taken, so "a|b" gives origin "a"
				// and "|b" gives "b".
				string[] originArray = licenseInfo.ActivationServerChain.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
				if (originArray.Length > 0)
				{
					license.Origin = originArray[0];
				}
			}

			return license;
		}

		private ErrorState DetachOrReturnLicense(LicenseCollection licenses, string expirationDate = null)
		{
			ErrorState retValue = ErrorState.Success;

			return retValue;
		}

		/// <summary>
		/// The products are sorted by activation id so the same set always produces the same
		/// reference, for example "ACTIVATE: A1,B2" for ids A1 and B2. A new request is created,
		/// one activate action is added per license and the request is stored; the loop stops at
		/// the first failed action.
		/// </summary>
		public ErrorState PrepareActivationRequest(LicenseCollection products, string userMail, bool optIn, EnumActivationReasonType reason)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;

				UtilityTask requestType = UtilityTask.Activate;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;

				products.SortByActivationId();

				foreach (LicenseData license in products)
				{
					if (isFirst)
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.ActivationId);
						isFirst = false;
					}
					else
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0},{1}", actionReference, license.ActivationId);
					}
				}



				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(true, actionReference);

				if (this.WrapperResult == 0)
				{
					foreach (LicenseData license in products)
					{
						uint uiSeats = 0;
						uiSeats = (uint)license.UseSeats;

						// Free-tool ids carry the user's mail, while other ids carry the encoded
						// "computer:user" string.
						this.WrapperResult = (int)BrickWrapper.ActCTAddActivateAction(license.ActivationId,
							BrickUtilities.IsFreeToolId(license.ActivationId) ? userMail :
							UtilityFunctions.Encode(SystemInformation.ComputerName + ":" + SystemInformation.UserName), optIn, reason, uiSeats);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
				}

				// Finished successfully
			}

			// Also turns a nonzero code left from an earlier call into BrickFailed, since that
			// code made the whole block above skip.
			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}

			return retValue;
		}

		/// <summary>
		/// After sorting by fulfillment id, if the first product already belongs to a stored
		/// request, that request is loaded by its stored reference and no actions are added or
		/// stored. Otherwise a new "RETURN: f1,f2" request gets one return action per product and
		/// is stored.
		/// </summary>
		public ErrorState PrepareReturnRequest(LicenseCollection products)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;
				bool isNewRequest;

				UtilityTask requestType = UtilityTask.Return;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;
				isNewRequest = true;

				products.SortByFulfillmentId();

				if (products.Count > 0)
				{
					if (products[0].IsMemberOfStoredRequest)
					{
						actionReference = products[0].StoredReference;
						isNewRequest = false;
					}
					else
					{
						foreach (LicenseData license in products)
						{
							if (isFirst)
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.FulfillmentId);
								isFirst = false;
							}
							else
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0},{1}", actionReference, license.FulfillmentId);
							}
						}
					}
				}

				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(isNewRequest, actionReference);

				if (this.WrapperResult == 0 && isNewRequest)
				{
					foreach (LicenseData license in products)
					{
						uint uiSeats = 0;
						uiSeats = (uint)license.UseSeats;

						this.WrapperResult = (int)BrickWrapper.ActCTAddReturnAction(license.FulfillmentId, EnumReturnReasonType.U_ENUMRETURNREASONTYPE_USERREQUEST, uiSeats);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
					if (this.WrapperResult == 0)
					{
						this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
					}
				}
			}

			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}

			return retValue;
		}

		/// <summary>
		/// Sends whichever request was last created or loaded; the callback receives transaction
		/// status while it is processed.
		/// </summary>
		public ErrorState SendAndProcessRequest(ActTransactionStatusHandler callback)
		{
			ErrorState retValue = ErrorState.Success;

			if (BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTSendAndProcessRequest(callback);
				}
			}

			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}

			return retValue;
		}

		/// <summary>
		/// Builds the reference from UpdateId values joined with ";", unlike the "," used
		/// elsewhere, and under the ACTIVATE prefix because the request type is Activate.
		/// Stored-request reuse works as in PrepareReturnRequest, and each action is added with an
		/// unknown activation reason.
		/// </summary>
		public ErrorState PrepareUpdateRequest(LicenseCollection products, string userMail, bool optIn)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;
				bool isNewRequest;

				UtilityTask requestType = UtilityTask.Activate;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;
				isNewRequest = true;

				products.SortByFulfillmentId();

				if (products.Count > 0)
				{
					if (products[0].IsMemberOfStoredRequest)
					{
						actionReference = products[0].StoredReference;
						isNewRequest = false;
					}
					else
					{
						foreach (LicenseData license in products)
						{
							if (isFirst)
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.UpdateId);
								isFirst = false;
							}
							else
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0};{1}", actionReference, license.UpdateId);
							}
						}
					}
				}

				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(isNewRequest, actionReference);

				if (this.WrapperResult == 0 && isNewRequest)
				{
					foreach (LicenseData license in products)
					{
						uint uiSeats = 0;
						EnumActivationReasonType reason = EnumActivationReasonType.U_ENUMACTIVATIONREASON_UNKNOWN;
						uiSeats = (uint)license.UseSeats;

						this.WrapperResult = (int)BrickWrapper.ActCTAddActivateAction(license.UpdateId, 
							BrickUtilities.IsFreeToolId(license.UpdateId) ? userMail :
							UtilityFunctions.Encode(SystemInformation.ComputerName + ":" + SystemInformation.UserName), optIn, reason, uiSeats);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
					if (this.WrapperResult == 0)
					{
						this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
					}
				}
				// Finished successfully
			}

			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}

			return retValue;
		}

		/// <summary>
		/// Always creates a new "REPAIR: f1,f2" request, adds one repair action per fulfillment id
		/// and stores it, stopping at the first failure.
		/// </summary>
		public ErrorState PrepareRepairRequest(LicenseCollection products)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;

				UtilityTask requestType = UtilityTask.Repair;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;

				products.SortByFulfillmentId();

				foreach (LicenseData license in products)
				{
					if (isFirst)
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.FulfillmentId);
						isFirst = false;
					}
					else
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0},{1}", actionReference, license.FulfillmentId);
					}
				}

				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(true, actionReference);

				if (this.WrapperResult == 0)
				{
					foreach (LicenseData license in products)
					{
						this.WrapperResult = (int)BrickWrapper.ActCTAddRepairAction(license.FulfillmentId);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
				}

				// Finished successfully
			}

			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}

			return retValue;
		}

		/// <summary>
		/// Deletes each fulfillment in order and stops at the first failure. When every deletion
		/// succeeds, the first product decides the cleanup: it cancels its stored request if it is
		/// a member, and otherwise removes a pending short-code request.
		/// </summary>
		public ErrorState DeleteFulfillments(LicenseCollection products)
		{
			ErrorState retValue = ErrorState.Success;

			foreach (LicenseData license in products)
			{
				string fulfillmentId = license.FulfillmentId;

				this.WrapperResult = (int)BrickWrapper.ActDeleteFulfillment(fulfillmentId);

				if (this.WrapperResult != 0)
				{
					retValue = ErrorState.BrickFailed;
					break;
				}
			}

			if (this.WrapperResult == 0)
			{
				if (products[0].IsMemberOfStoredRequest)
				{
					retValue = this.CancelStoredRequest(products[0]);
				}
				else
				{
					retValue = ErrorState.Success;

					retValue = DeletePendingRequest(products, retValue);
				}
			}

			return retValue;
		}

		/// <summary>
		/// Acts only when the first product is ShortCode or Undefined, deleting the pending request
		/// kept in its ASR file. A failure is reported as Success for Untrusted licenses; in every
		/// other case the passed-in value is returned unchanged.
		/// </summary>
		public ErrorState DeletePendingRequest(LicenseCollection products, ErrorState retValue)
		{
			if (products.Count > 0)
			{
				if (products[0].FulfillmentType == FulfillmentType.ShortCode || products[0].FulfillmentType == FulfillmentType.Undefined)
				{
					this.WrapperResult = (int)BrickWrapper.ActSCDeletePendingRequest(products[0].AsrFile);
					if (wrapperResult != 0)
					{
						if (products[0].Status == LicenseState.Untrusted)
						{
							retValue = ErrorState.Success;
						}
						else
						{
							retValue = ErrorState.BrickFailed;
						}
					}
				}
			}
			return retValue;
		}

		/// <summary>
		/// Lists the stored requests again, using the same retry, and cancels the first whose
		/// reference matches the license's stored reference without regard to case. If listing
		/// fails or nothing matches, nothing is cancelled and Success is returned.
		/// </summary>
		private ErrorState CancelStoredRequest(LicenseData license)
		{
			ErrorState retValue = ErrorState.Success;

			uint uiArraySize = 10;
			CTStoredRequestInfo[] storedRequestList = new CTStoredRequestInfo[uiArraySize];
			StoredRequestResult = (int)BrickWrapper.ActCTGetStoredRequests(ref storedRequestList, ref uiArraySize);
			if (StoredRequestResult == StoredRequestBufferTooSmallResult)
			{
				storedRequestList = new CTStoredRequestInfo[uiArraySize];
				StoredRequestResult = (int)BrickWrapper.ActCTGetStoredRequests(ref storedRequestList, ref uiArraySize);
			}

			if (StoredRequestResult == 0)
			{
				for (int i = 0; i < uiArraySize; i++)
				{
					CTStoredRequestInfo storedRequest = storedRequestList[i];
					if (storedRequest.RequestReference.Equals(license.StoredReference, StringComparison.OrdinalIgnoreCase))
					{
						WrapperResult = (int)BrickWrapper.ActCTCancelStoredRequest(storedRequest);
						if (WrapperResult == 0)
						{
							break;
						}
						retValue = ErrorState.BrickFailed;
						break;
					}
				}
			}
			return retValue;
		}

		/// <summary>
		/// requestType is fixed to Return, so only the Return branches run: a new "RETURN: id"
		/// request with one return action for this license is created and stored. Unlike the other
		/// request builders, this does not check the wrapper or a prior WrapperResult first.
		/// </summary>
		public ErrorState GetStoredRequest(LicenseData license)
		{

			bool isNewRequest = true;
			ErrorState retValue = ErrorState.Success;
			string requestReference;
			string actionReference;
			UtilityTask requestType = UtilityTask.Return;

			// Common Request Reference
			requestReference = requestType.ToString();

			// Common Action Reference
			actionReference = "";

			switch (requestType)
			{
				case UtilityTask.Activate:
					break;
				case UtilityTask.Detach:
				case UtilityTask.Return:
					actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.FulfillmentId);
					break;
			}

			this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(isNewRequest, actionReference);

			if (this.WrapperResult == 0 && isNewRequest)
			{

				switch (requestType)
				{
					case UtilityTask.Return:
						uint uiSeats = 0;
						uiSeats = (uint)license.UseSeats;
					
						this.WrapperResult = (int)BrickWrapper.ActCTAddReturnAction(license.FulfillmentId,
				 			  EnumReturnReasonType.U_ENUMRETURNREASONTYPE_USERREQUEST, uiSeats);
					   
						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
						}

						break;
					default:
						break;
				}
			}

			if (this.WrapperResult == 0)
			{
				this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
			}

			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}
			return retValue;
		}

		/// <summary>
		/// Follows PrepareActivationRequest, except that every action carries the encoded
		/// "computer:user" string and the stored request is then saved as XML to fileName.
		/// </summary>
		public ErrorState CreateActivationRequestFile(LicenseCollection products, string userMail, bool optIn, EnumActivationReasonType reason, string fileName)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;

				var requestType = UtilityTask.Activate;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;
				products.SortByActivationId();

				foreach (LicenseData license in products)
				{
					if (isFirst)
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.ActivationId);
						isFirst = false;
					}
					else
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0},{1}", actionReference, license.ActivationId);
					}
				}

				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(true, actionReference);

				if (this.WrapperResult == 0)
				{
					foreach (LicenseData license in products)
					{
						uint uiSeats = 0;
						uiSeats = (uint)license.UseSeats;

						this.WrapperResult = (int)BrickWrapper.ActCTAddActivateAction(license.ActivationId, UtilityFunctions.Encode(SystemInformation.ComputerName + ":" + SystemInformation.UserName), optIn, reason, uiSeats);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTSaveRequestToXml(fileName);
				}

				if (this.WrapperResult != 0)
				{
					retValue = ErrorState.BrickFailed;
				}
			}

			return retValue;
		}

		/// <summary>
		/// When the first product already belongs to a stored request, no actions are added and
		/// nothing is stored, but the loaded request is still saved to fileName, so a file can be
		/// made for an existing request.
		/// </summary>
		public ErrorState CreateReturnRequestFile(LicenseCollection products, string fileName)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;
				bool isNewRequest;

				UtilityTask requestType = UtilityTask.Return;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;
				isNewRequest = true;

				products.SortByFulfillmentId();

				if (products.Count > 0)
				{
					if (products[0].IsMemberOfStoredRequest)
					{
						actionReference = products[0].StoredReference;
						isNewRequest = false;
					}
					else
					{
						foreach (LicenseData license in products)
						{
							if (isFirst)
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.FulfillmentId);
								isFirst = false;
							}
							else
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0},{1}", actionReference, license.FulfillmentId);
							}
						}
					}
				}

				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(isNewRequest, actionReference);

				if (this.WrapperResult == 0 && isNewRequest)
				{
					foreach (LicenseData license in products)
					{
						uint uiSeats = 0;
						uiSeats = (uint)license.UseSeats;

						this.WrapperResult = (int)BrickWrapper.ActCTAddReturnAction(license.FulfillmentId, EnumReturnReasonType.U_ENUMRETURNREASONTYPE_USERREQUEST, uiSeats);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
					if (this.WrapperResult == 0)
					{
						this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
					}
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTSaveRequestToXml(fileName);
				}

				if (this.WrapperResult != 0)
				{
					retValue = ErrorState.BrickFailed;
				}
			}

			return retValue;
		}

		/// <summary>
		/// Same reference and action rules as PrepareUpdateRequest, followed by saving the loaded
		/// or newly stored request as XML.
		/// </summary>
		public ErrorState CreateUpdateRequestFile(LicenseCollection products, string userMail, bool optIn, string fileName)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;
				bool isNewRequest;

				var requestType = UtilityTask.Activate;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;
				isNewRequest = true;

				products.SortByFulfillmentId();

				if (products.Count > 0)
				{
					if (products[0].IsMemberOfStoredRequest)
					{
						actionReference = products[0].StoredReference;
						isNewRequest = false;
					}
					else
					{
						foreach (LicenseData license in products)
						{
							if (isFirst)
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.UpdateId);
								isFirst = false;
							}
							else
							{
								actionReference = string.Format(CultureInfo.InvariantCulture, "{0};{1}", actionReference, license.UpdateId);
							}
						}
					}
				}

				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(isNewRequest, actionReference);

				if (this.WrapperResult == 0 && isNewRequest)
				{
					foreach (LicenseData license in products)
					{
						uint uiSeats = 0;
						EnumActivationReasonType reason = EnumActivationReasonType.U_ENUMACTIVATIONREASON_UNKNOWN;

						uiSeats = (uint)license.UseSeats;

						this.WrapperResult = (int)BrickWrapper.ActCTAddActivateAction(license.UpdateId, 
							BrickUtilities.IsFreeToolId(license.UpdateId) ? userMail :
							UtilityFunctions.Encode(SystemInformation.ComputerName + ":" + SystemInformation.UserName), optIn, reason, uiSeats);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
					if (this.WrapperResult == 0)
					{
						this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
					}
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTSaveRequestToXml(fileName);
				}

				if (this.WrapperResult != 0)
				{
					retValue = ErrorState.BrickFailed;
				}
			}

			return retValue;
		}

		/// <summary>
		/// Same steps as PrepareRepairRequest, followed by saving the stored request to fileName.
		/// </summary>
		public ErrorState CreateRepairRequestFile(LicenseCollection products, string fileName)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string requestReference;
				string actionReference;
				bool isFirst;

				UtilityTask requestType = UtilityTask.Repair;

				// Common Request Reference
				requestReference = requestType.ToString();

				// Common Action Reference
				actionReference = "";

				isFirst = true;

				products.SortByFulfillmentId();

				foreach (LicenseData license in products)
				{
					if (isFirst)
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", requestReference.ToUpper(CultureInfo.InvariantCulture), license.FulfillmentId);
						isFirst = false;
					}
					else
					{
						actionReference = string.Format(CultureInfo.InvariantCulture, "{0},{1}", actionReference, license.FulfillmentId);
					}
				}

				this.WrapperResult = (int)BrickWrapper.ActCTCreateOrLoadRequest(true, actionReference);

				if (this.WrapperResult == 0)
				{
					foreach (LicenseData license in products)
					{
						this.WrapperResult = (int)BrickWrapper.ActCTAddRepairAction(license.FulfillmentId);

						if (this.WrapperResult != 0)
						{
							retValue = ErrorState.BrickFailed;
							break;
						}
					}
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTStoreRequest();
				}

				if (this.WrapperResult == 0)
				{
					this.WrapperResult = (int)BrickWrapper.ActCTSaveRequestToXml(fileName);
				}

				if (this.WrapperResult != 0)
				{
					retValue = ErrorState.BrickFailed;
				}
			}

			return retValue;
		}

        public ErrorState ProcessResponseFile(string fileName, ActTransactionStatusHandler callback)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{

				// Processes a response file produced for a request saved earlier; the callback
				// receives status as each action is handled.
				this.WrapperResult = (int)BrickWrapper.ActCTProcessResponseXml(fileName, callback);


			}

			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}
			return retValue;
		}

		public ErrorState CreateShortCodeRequest(LicenseData item, EnumShortCodeActionType reason)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{
				string shortCode = "";
				// On success the generated short code is written onto the item so the caller can
				// show it.
				this.WrapperResult = (int)BrickWrapper.ActSCCreateRequest(reason, item.AsrFile, item.FulfillmentId, ref shortCode);
				if (this.WrapperResult != 0)
				{
					retValue = ErrorState.CreateShortRequestFailed;
				}
				else
				{
					item.ShortCode = shortCode;
				}
			}

			if (this.WrapperResult != 0)
			{
				retValue = ErrorState.BrickFailed;
			}

			return retValue;
		}

		public ErrorState CompleteShortCode(string responseCode)
		{
			ErrorState retValue = ErrorState.Success;

			if (this.BrickWrapper != null
				&& this.WrapperResult == 0)
			{

				// Applies a response code for a short-code request created earlier.
				this.WrapperResult = (int)BrickWrapper.ActSCProcessResponse(responseCode);
				if (this.WrapperResult != 0)
				{
					retValue = ErrorState.BrickFailed;
				}

			}
			return retValue;
		}

		/// <summary>
		/// Reads a pending short-code request from the file. code is changed only on success, and
		/// U_ACT_UNKNOWN is returned when there is no wrapper or the engine leaves the action
		/// unset.
		/// </summary>
		public EnumShortCodeActionType GetPendingRequest(string fileName, ref string code)
		{
			EnumShortCodeActionType scAction = EnumShortCodeActionType.U_ACT_UNKNOWN;

			if (this.BrickWrapper != null)
			{
				string xmlOut = "";
				this.WrapperResult = (int)BrickWrapper.ActSCGetPendingRequest(fileName, ref scAction, ref xmlOut);

				// xmlOut does not contain new response code, if an error was encountered process response failed (E-44458)
				if (wrapperResult == 0)
				{
					code = xmlOut;
				}
			}
			return scAction;
		}

		public ErrorState IsValidActivationId(string userId)
		{
			ErrorState result = ErrorState.InvalidId;
			// idValid returns bit flags with zero meaning invalid; the id counts as valid only
			// when the activation flag is among them.
			int idTest = IDChecker.idValid(userId);
			if (idTest != 0)
			{
				if ((idTest & IDChecker.GetActivation()) != 0) // test as an Activation Id
				{
					result = ErrorState.Success;
				}
			}
			this.WrapperResult = this.WrapperResult;
			return result;
		}

		public void SetLanguage(ToolLanguage toolLang)
		{
			// Set ActBrick Language
			uint lang = 0;
			lang = (uint)TypeDescriptor.GetConverter(lang).ConvertTo(toolLang, lang.GetType());
			// Uses the same enum-to-number conversion as wrapper creation; going through
			// BrickWrapper can create and initialize the wrapper first.
			this.BrickWrapper.ActSetLanguage(lang);
		}

		public string GetErrorText(int number, bool multiline)
		{
			bool result;
			string text = "";
			string name = "";
			string message = "";
			// Fallback order: unknown text with the code in hex, then the message alone, then the
			// fixed stored-request-ignored text, then name and message on one or two lines. For
			// BufferTooSmallResult the hex part reads "0x80000C03", because X8 prints a negative
			// int in two's complement.
			result = this.BrickWrapper.ActGetErrorMessage((uint)number, out name, out message);
			if (string.IsNullOrEmpty(message) || !result)
			{
				text = string.Format(CultureInfo.InvariantCulture, "{0} (0x{1:X8})", Resources.UnknownBrickError, number);
			}
			else if (string.IsNullOrEmpty(name))
			{
				text = message;
			}
			else if (number == StoredRequestIgnoredResult)
			{
				text = Resources.EnterpriseError;
			}
			else if (multiline)
			{
				text = string.Format(CultureInfo.InvariantCulture, "{0}\n{1}", name, message);
			}
			else
			{
				text = string.Format(CultureInfo.InvariantCulture, "{0} {1}", name, message);
			}
			return text;
		}

		public string GetResourceText(int number)
		{
			bool result;
			string text = "";
			result = this.BrickWrapper.ActGetResourceText((uint)number, out text);
			if (string.IsNullOrEmpty(text) || !result)
			{
				// The unknown-resource text is used as a format string, with the number filling
				// its placeholder.
				text = string.Format(CultureInfo.InvariantCulture, Resources.UnknownBrickResource, number);
			}
			return text;
		}

		public string GetTransactionStatusText(EnumActionType action, int resourceId, string names)
		{
			string transactionStatusText = "";
			string statusText = "";
			string actionText = this.GetActionText(action, names);
			// Availability queries read their status from the offset resource range. Sending,
			// receiving and processing show only the action text. Other actions add the status,
			// and a "%s" in the status is replaced by names.
			if (action == EnumActionType.U_ENUMACTIONTYPE_QUERY_AVAILABILITY)
			{
				statusText = this.GetStatusText(resourceId, true);
				transactionStatusText = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", actionText, names, statusText);
			}
			else if (action >= EnumActionType.E_ACTION_SENDING && action <= EnumActionType.E_ACTION_PROCESSING)
			{
				transactionStatusText = actionText;
			}
			else
			{
				if (resourceId != 0)
				{
					statusText = this.GetStatusText(resourceId, false);
					if (string.IsNullOrEmpty(statusText))
					{
						// An empty status text is replaced by the unknown status and the id.
						statusText = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", Resources.UnknownBrickStatus, resourceId);
					}
					if (statusText.Contains("%s"))
					{
						var statusString = statusText.Replace("%s", names);
						transactionStatusText = string.Format(CultureInfo.InvariantCulture, "{0} {1}", actionText, statusString);
					}
					else
					{
						transactionStatusText = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", actionText, statusText, names);
					}
				}
				else
				{
					// With no status id, only the action text and the names are shown.
					transactionStatusText = string.Format(CultureInfo.InvariantCulture, "{0} {1}", actionText, names);
				}
			}
			return transactionStatusText;
		}

		/// <summary>
		/// Looks up the id first and, if that gives nothing, a fixed fallback resource whose "%s"
		/// is replaced by the id. The id is appended in parentheses unless the text already
		/// contains it: with id 123 and fallback "Denied %s", the result is "Denied 123" with
		/// nothing appended.
		/// </summary>
		public string GetDenyReason(int id)
		{
			bool result;
			string unknownString = "";
			string denyReasonText = "";
			uint resourceId = (uint)id;
			result = this.BrickWrapper.ActGetResourceText(resourceId, out unknownString);
			if (string.IsNullOrEmpty(unknownString) || !result)
			{
				result = this.BrickWrapper.ActGetResourceText(36891u, out unknownString);
				if (result && !string.IsNullOrEmpty(unknownString) && unknownString.Contains("%s"))
				{
					unknownString = unknownString.Replace("%s", resourceId.ToString(CultureInfo.InvariantCulture));
				}
			}
			if (string.IsNullOrEmpty(unknownString) || !result)
			{
				denyReasonText = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", Resources.UnknownDenyReason, resourceId);
			}
			else if (unknownString.Contains(resourceId.ToString(CultureInfo.InvariantCulture)))
			{
				denyReasonText = unknownString;
			}
			else
			{
				denyReasonText = string.Format(CultureInfo.InvariantCulture, "{0} ({1})", unknownString, resourceId);
			}
			return denyReasonText;
		}

		private string GetActionText(EnumActionType action, string names)
		{
			bool result;
			string actionText = "";
			uint resourceId = 0u;
			// Action texts sit at a fixed offset from the action's numeric value: an action with
			// value 2 is looked up as resource 37122, and that number also shows in the fallback
			// text.
			resourceId = (uint)action + 37120u;
			result = this.BrickWrapper.ActGetResourceText(resourceId, out actionText);
			if (string.IsNullOrEmpty(actionText) || !result)
			{
				actionText = string.Format(CultureInfo.InvariantCulture, "{0} {1}", Resources.UnknownBrickAction, resourceId);
			}
			else if (actionText.Contains("%s"))
			{
				actionText = actionText.Replace("%s", names);
			}
			return actionText;
		}

		private string GetStatusText(int resourceId, bool addOffset)
		{
			bool result;
			string unknownString = "";
			uint resource = (uint)resourceId;
			if (addOffset)
			{
				// Availability statuses are looked up at a fixed offset: status 5 is read from
				// resource 40965, and a missing text shows as "5+40960" after the unknown-status
				// label.
				resource += 40960u;
			}
			result = this.BrickWrapper.ActGetResourceText(resource, out unknownString);
			if (addOffset)
			{
				if (string.IsNullOrEmpty(unknownString) || !result)
				{
					unknownString = string.Format(CultureInfo.InvariantCulture, "{0} {1}+{2}", Resources.UnknownBrickStatus, resourceId, 40960);
				}
			}
			else if (string.IsNullOrEmpty(unknownString) || !result)
			{
				unknownString = string.Format(CultureInfo.InvariantCulture, "{0} {1}", Resources.UnknownBrickStatus, resourceId);
			}
			return unknownString;
		}
	}
}
