/*
 * Holds license records and the helpers that read, sort, find and display them. A LicenseData is
 * filled from an XML file: the constructor loads the document and hands the FulfillmentDictionary
 * entries to ProcessFulfillmentNode and ParseXmlChildFeatureNode. Those set the identifiers,
 * product name and version, and expiry. When no expiry date results, the constructor falls back to
 * a publisher-defined duration. ExpirationDate turns the stored date into display text, and the
 * static Aligned* methods read that text back from grid rows so the IComparer classes can sort
 * rows by name, version or expiry. LicenseCollection and LicenseServerCollection add lookups,
 * in-place sorts and filters, and the two TypeConverter classes map LicenseState and LicenseType
 * to and from strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace JaldeMex.LicenseManager.Utility {

    /// <summary>
    /// Contains the information about a license
    /// </summary>
    /// <remarks>
    /// Note: Important changes to the class must be taken into account in the <see cref="Copy"/> member method.
    /// </remarks>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.NetCore.Analyzers", "CA2213:ChangeTheDisposeMethodToCallCloseOrDispose")]
    public class LicenseData {
		#region Fields (13) 

		int _duration;
		string activationCode = "";
        string activationId = "";
		uint _concurrentCount;
		uint _hybridCount;
		/// <summary>
		/// Starts at 1 rather than 0 for a new instance; nothing in this class changes it except
		/// the property setter.
		/// </summary>
		int _SameproductCopyNumber = 1;
		string asrFile = "";
		int seatCount;
        string determinant = "";
		string expirationType = "";
		/// <summary>
		/// Two sentinel values are used: MinValue means no known expiry date and shows as an empty
		/// ExpirationDate, and MaxValue means a permanent license and shows as "permanent".
		/// </summary>
		System.DateTime expiryDate = System.DateTime.MinValue;
		string fulfillmentId = "";
		FulfillmentType fulfillmentType = FulfillmentType.Undefined;
		ActivationMethod method = ActivationMethod.Undefined;
		string originServer = "";
		string partNumber = "";
		string productName = "";
		string productVersion = "";
		/// <summary>
		/// Created lazily by RequestMembers, so it stays null until that property is first read.
		/// </summary>
		System.Collections.ObjectModel.Collection<string> requestMembers;
        string shortCode = "";
        LicenseState status = LicenseState.Undefined;
		string storedReference = "";
		UtilityTask storedTask = UtilityTask.None;
		int untrustedReason = 7; // initial value no trust reason!
		int useSeats;
		string updateId = "";

		#endregion Fields 


		#region Constructors (3) 

        /// <summary>
        /// Construct empty license
        /// </summary>
        public LicenseData() {
        }

        /// <summary>
        /// Construct a license from a file
        /// </summary>
        /// <param name="fileName">The name of the file to load</param>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public LicenseData(string fileName) {
            // Stays true unless the XML cannot be parsed; when false the instance keeps all its
            // field defaults, including an empty AsrFile.
            bool loaded = true;
            // A null XmlResolver on both the document and the reader settings stops external DTDs
            // or entities from being fetched while the file loads.
            XmlDocument doc = new XmlDocument {XmlResolver = null};
            try {
				using StreamReader reader = new StreamReader(fileName);
                XmlReaderSettings settings = new XmlReaderSettings {
                    XmlResolver = null
                };
                using XmlReader xmlReader = XmlReader.Create(reader, settings);
                // Only XmlException is caught below; errors from opening the file, such as a
                // missing path, reach the caller unchanged.
                doc.Load(xmlReader);
            } catch (XmlException) {
				// Corrupted ASR File: Cannot read the asr file if it is not a valid XML file.
				loaded = false;
            }

            if (loaded) {
                XmlElement baseNode = doc.DocumentElement;
                string enabler = "";
                if (baseNode.ChildNodes != null) {
                    // Each lookup below uses UtilityXml.GetChild and checks for null, so a missing
                    // element leaves the matching property at its default instead of failing.
                    XmlNode id = UtilityXml.GetChild(baseNode, "FulfillmentId");
                    if (id != null) {
                        FulfillmentId = id.InnerText;
                    }

                    // The first child of FulfillmentDictionary is treated as the container of
                    // key/Value entries, and all fields except the fallback duration are set from
                    // it.
                    XmlNode fulfillmentNodeDictionary = UtilityXml.GetChild(baseNode, "FulfillmentDictionary");
                    if (fulfillmentNodeDictionary != null) {
                        XmlNode entries = fulfillmentNodeDictionary.FirstChild;
                        // The returned text of the last "features" value is kept in enabler but is
                        // not read again in the constructor.
                        enabler = ProcessFulfillmentNode(enabler, entries);
                    }

                    // ExpirationDate is empty only while expiryDate is still MinValue. That is the
                    // case when no Expiry key was found, or when its value was anything other than
                    // "permanent", so only those licenses fall back to the DataDictionary
                    // duration.
                    if (ExpirationDate == null || ExpirationDate.Length == 0) {
                        XmlNode dataNodeDictionary = UtilityXml.GetChild(baseNode, "DataDictionary");
                        if (dataNodeDictionary != null) {
                            XmlNode entries = dataNodeDictionary.FirstChild;
                            if (entries != null) {
                                for (int i = 0; i < entries.ChildNodes.Count; ++i) {
                                    // Every entry is scanned, so if several carry
                                    // PUBLISHER_DEFINED_DURATION the last one wins.
                                    if (UtilityXml.GetChild(entries.ChildNodes[i], "key") is XmlNode pubDef && pubDef.InnerText == "PUBLISHER_DEFINED_DURATION") {
                                        if (UtilityXml.GetChild(entries.ChildNodes[i], "Value") is XmlNode duration) {
											// The value is read as seconds and turned into whole
											// days by integer division. For example 2592000 gives
											// "30" and 90000 gives "1". This replaces any text the
											// Expiry key put into ExpirationType. Text that is not
											// an integer makes Convert.ToInt32 throw, and that
											// exception is not caught here.
											ExpirationType = (Convert.ToInt32(duration.InnerText, CultureInfo.InvariantCulture) / 86400).ToString(CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The path is stored only after the XML parsed, so a non-empty AsrFile shows
                    // that this instance was loaded from that file.
                    AsrFile = fileName;
                }
            }
        }
		#endregion Constructors 


		#region Properties (43) 

		public string ActivationCode {
			get => activationCode;
			set => activationCode = value;
		}

		public string ActivationId {
            get => activationId;
			// Leading and trailing white space is removed on every assignment, including the SN=
			// token taken from the features text; a null value throws NullReferenceException.
			set => activationId = value.Trim();
		}

		public uint ConcurrentCount {
			get => _concurrentCount;
			set => _concurrentCount = value;
		}

		public string AsrFile {
			get => asrFile;
			set => asrFile = value;
		}

		public uint HybridCount {
			get => _hybridCount;
			set => _hybridCount = value;
		}

		public int Duration {
			get => _duration;
			set => _duration = value;
		}

		public int SameproductCopyNumber {
			get => _SameproductCopyNumber;
			set => _SameproductCopyNumber = value;
		}

		public string UpdateId {
			get => updateId;
			// Trimmed like ActivationId, so null cannot be assigned.
			set => updateId = value.Trim();
		}

		public string Origin {
            get => originServer;
			set => originServer = value;
		}

		public string ServerName {
			get {
                // Splits Origin at its last colon: "host:7000" gives "host". With no colon (index
                // -1) or a leading colon (index 0), the result is empty.
                int pos = originServer.LastIndexOf(":", StringComparison.OrdinalIgnoreCase);
                return pos <= 0 ? string.Empty : originServer.Substring(0, pos);
            }
        }

        public string ServerPort {
			get {
                // Takes the text after the last colon: "host:7000" gives "7000". It is empty in
                // the same cases where ServerName is empty.
                int pos = originServer.LastIndexOf(":", StringComparison.OrdinalIgnoreCase);
                return pos <= 0 ? string.Empty : originServer.Substring(pos + 1);
            }
        }

        /// <summary>
        /// The seatcount.
        /// </summary>
        /// <remarks>
        /// Valid for all license types except for permanent and server license.
        /// </remarks>
        /// <value>Number of seats</value>
        public int SeatCount {
			get => seatCount;
			set => seatCount = value;
		}

		/// <summary>
		/// The number of seats in use.
		/// </summary>
		public int UseSeats {
			get => useSeats;
			set => useSeats = value;
		}

		public string FulfillmentId {
			get => fulfillmentId;
			set => fulfillmentId = value;
		}

		public FulfillmentType FulfillmentType {
			get => fulfillmentType;
			set => fulfillmentType = value;
		}

		public string ShortCode {
			get => shortCode;
			set => shortCode = value;
		}

		public string PartNumber {
			get => partNumber;
			set => partNumber = value;
		}

		public string ProductName {
			get => productName;
			set => productName = value;
		}

		public string ProductVersion {
			get => productVersion;
			set => productVersion = value;
		}

		public string Determinant {
			get => determinant;
			set => determinant = value;
		}

		public LicenseState Status {
			get => status;
			set => status = value;
		}

		public ActivationMethod Method {
			get => method;
			set => method = value;
		}

		public int UntrustedReason {
			get => untrustedReason;
			set => untrustedReason = value;
		}


		public string ExpirationDate {
            get {
                string expiration = "";
                // Empty text for MinValue lets the constructor and Find treat "no date" as an
                // empty string.
                if (expiryDate == System.DateTime.MinValue) {
					expiration = "";
				} else if (expiryDate == System.DateTime.MaxValue) {
					expiration = "permanent";
				} else {
					string currentCulture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                    int currentCultureLCID = CultureInfo.CurrentCulture.LCID;
					// For Spanish or Italian UI cultures the date is formatted under a fixed
					// substitute culture (LCID 1036) on the current thread. AlignedExpirationDate
					// applies the same switch when parsing, so the two stay symmetric.
					if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es" || CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "it") {
						Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(1036);
					}

					// ToShortDateString drops the time of day, so two expiry dates on the same day
					// give equal text.
					expiration = ExpiryDate.ToShortDateString();

					// The saved name is tested instead of CultureInfo.CurrentCulture, because the
					// thread culture now reports the substitute. The original culture is rebuilt
					// from its saved LCID.
					if (currentCulture == "es" || currentCulture == "it") {
						Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(currentCultureLCID);
					}
				}

				return expiration;
			}
        }

		/// <summary>
		/// Expiration date of the license
		/// </summary>
		public System.DateTime ExpiryDate {
			get => expiryDate;
			set => expiryDate = value;
		}

		public string ExpirationType {
			get => expirationType;
			set => expirationType = value;
		}

		public UtilityTask StoredTask {
			get => storedTask;
			set => storedTask = value;
		}

		public string StoredReference {
			get => storedReference;
			set => storedReference = value;
		}

		/// <summary>
		/// Any stored task other than None marks the license as part of a stored request.
		/// </summary>
		public bool IsMemberOfStoredRequest => StoredTask != UtilityTask.None;

		/// <summary>
		/// Allocates the collection on first read, so callers always get a non-null collection.
		/// </summary>
		public Collection<string> RequestMembers => requestMembers ?? (requestMembers = new Collection<string>());

		public bool IsFreeTool => BrickUtilities.IsFreeToolId(ActivationId);

		#endregion Properties 

        #region Methods (4) 

		// Public Methods (4) 

        /// <summary>
        /// Create a copy of the license
        /// </summary>
        /// <returns>A copy of the license</returns>
        /// <remarks>
        /// Note: All members need to be handled
        /// Note: Variables of type reference which need deep copy need explicit handling in this function.
        /// </remarks>
        public LicenseData Copy() {
            // MemberwiseClone copies field values only. If RequestMembers was already read, the
            // copy and the original share the same collection instance; if not, each one creates
            // its own on first access.
            return (LicenseData)MemberwiseClone();
        }

		/// <summary>
		/// Align product version in order to be allowed to compare and sort
		/// </summary>
		/// <param name="row">The row containing the version</param>
		/// <returns>The aligned version</returns>
        public static string AlignedProductVersion(DataGridViewRow row) {
            string version = "";
            string str = "";
            // Every cell is checked, so if several columns are named "ProductVersion" the last one
            // wins. A cell value that is not a string gives null and so an empty result.
            for (int index = 0; index < row.Cells.Count; index++) {
                DataGridViewCell cell = row.Cells[index];
                if (cell.OwningColumn.Name == "ProductVersion") {
                    version = cell.Value as string;
                }
            }

            // Align product version in order to be allowed to compare and sort
            if (version != null) {
                // Each dot-separated part is right-aligned to six characters so that plain string
                // comparison follows numeric order. "2.9" becomes "     2     9" and "2.10"
                // becomes "     2    10", which sorts after it. Parts longer than six characters
                // are not cut.
                string[] parts = version.Split('.');
                foreach (string part in parts) {
                    str += string.Format(CultureInfo.InvariantCulture, "{0,6}", part);
                }
            }

            return str;
        }

		/// <summary>
		/// Align product name in order to be allowed to compare and sort
		/// </summary>
		/// <param name="row">The row containing the name</param>
		/// <returns>The aligned name</returns>
        public static string AlignedProductName(DataGridViewRow row) {
            string name = "";
            for (int index = 0; index < row.Cells.Count; index++) {
                DataGridViewCell cell = row.Cells[index];
                // The null-conditional skips null cells. A name cell whose value is not a string
                // makes the result null rather than empty.
                if (cell?.OwningColumn.Name == "ProductName") {
                    name = cell.Value as string;
                }
            }

            return name;
        }

		/// <summary>
		/// Align expiration date in order to be allowed to compare and sort
		/// </summary>
        public static System.DateTime AlignedExpirationDate(DataGridViewRow row) {
            // Rows without an "ExpirationDate" column keep MinValue, so they sort together with
            // licenses that have no date.
            System.DateTime expiry = System.DateTime.MinValue;
            for (int index = 0; index < row.Cells.Count; index++) {
                DataGridViewCell cell = row.Cells[index];
				if (cell != null) {
					if (cell.OwningColumn.Name == "ExpirationDate") {
						// This reverses ExpirationDate: "permanent" maps back to MaxValue and
						// empty text maps to MinValue, so permanent licenses sort last in
						// ascending order.
						if (cell.Value as string == "permanent") {
							expiry = System.DateTime.MaxValue;
						} else if (string.IsNullOrEmpty(cell.Value as string)) {
							expiry = System.DateTime.MinValue;
						} else {
							string currentCulture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
							int currentCultureLCID = CultureInfo.CurrentCulture.LCID;
							// Switches to the same substitute culture as the ExpirationDate
							// getter, so text formatted there parses with the same day/month order
							// here.
							if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es" || CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "it") {
								Thread.CurrentThread.CurrentCulture = new CultureInfo(1036);
							}

							// CultureInfo.CurrentCulture is read after the switch, so it is the
							// substitute culture for Spanish or Italian. Text that does not parse
							// makes DateTime.Parse throw FormatException, and the thread culture
							// is then not restored here.
							expiry = System.DateTime.Parse(cell.Value as string, CultureInfo.CurrentCulture);
							if (currentCulture == "es" || currentCulture == "it") {
								Thread.CurrentThread.CurrentCulture = new CultureInfo(currentCultureLCID);
							}
						}
					}
				}
			}

            return expiry;
        }

		#endregion Methods 

		#region Methods (4)
        /// <summary>
        /// Walks every child element of every entry and hands each one, with its parent entry, to
        /// ParseXmlChildFeatureNode. The text passed in is threaded through each call and returned,
        /// so the result is the last "features" value seen, or the input unchanged when none
        /// exists.
        /// </summary>
        private string ProcessFulfillmentNode(string increment, XmlNode entries) {
            if (entries != null) {
                for (int i = 0; i < entries.ChildNodes.Count; ++i) {
                    for (int j = 0; j < entries.ChildNodes[i].ChildNodes.Count; ++j) {
                        XmlNode currentNode = entries.ChildNodes[i];
                        XmlNode childNode = entries.ChildNodes[i].ChildNodes[j];
                        increment = ParseXmlChildFeatureNode(increment, entries, currentNode, childNode);
                    }
                }
            }

            return increment;
        }

        /// <summary>
        /// Acts only when childNode is a non-empty "key" element. It then reads the sibling "Value"
        /// of the same entry in currentNode and sets the property named by the key, compared
        /// case-insensitively. Keys it does not know are ignored, and the entries argument is not
        /// used.
        /// </summary>
        private string ParseXmlChildFeatureNode(string increment, XmlNode entries, XmlNode currentNode, XmlNode childNode) {
            if (childNode.Name.Equals("key", System.StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(childNode.InnerText)) {
                if (childNode.InnerText.Equals("features", System.StringComparison.OrdinalIgnoreCase)) {
                    if (UtilityXml.GetChild(currentNode, "Value") is XmlNode feature) {
                        // The raw features text replaces the incoming value even when no SN= or
                        // PN= token is found, and it is what the caller gets back.
                        increment = feature.InnerText;
                        if (!string.IsNullOrEmpty(increment) && increment.Length > 0) {
                            // Tokens are separated by CRLF, tab or space. For example the token
                            // "SN=A1" sets ActivationId to "A1" and "PN=77" sets PartNumber to
                            // "77"; later tokens of the same kind overwrite earlier ones.
                            foreach (string sVal in increment.Split(new[] { "\r\n", "\t", " " }, System.StringSplitOptions.RemoveEmptyEntries)) {
                                if (sVal.StartsWith("SN=", System.StringComparison.OrdinalIgnoreCase)) {
                                    ActivationId = sVal.Substring(3);
                                }

                                if (sVal.StartsWith("PN=", System.StringComparison.OrdinalIgnoreCase)) {
                                    PartNumber = sVal.Substring(3);
                                }
                            }
                        }
                    }
                }

                if (childNode.InnerText.Equals("ShortCode", System.StringComparison.OrdinalIgnoreCase)) {
                    if (UtilityXml.GetChild(currentNode, "Value") is XmlNode value) {
                        ShortCode = value.InnerText;
                    }
                }

                // "permanent" (any case) sets MaxValue and any other non-empty text sets MinValue.
                // Empty text leaves ExpiryDate unchanged, but ExpirationType still receives the
                // raw text, even when it is empty.
                if (childNode.InnerText.Equals("Expiry", System.StringComparison.OrdinalIgnoreCase)) {
                    if (UtilityXml.GetChild(currentNode, "Value") is XmlNode result) {
                        string res = result.InnerText;
                        if (!string.IsNullOrEmpty(res)) {
                            if (res.Equals("permanent", System.StringComparison.OrdinalIgnoreCase)) {
                                ExpiryDate = System.DateTime.MaxValue;
                            } else {
                                ExpiryDate = System.DateTime.MinValue;
                            }
                        }
                        ExpirationType = res;
                    }
                }

                if (childNode.InnerText.Equals("ProductId", System.StringComparison.OrdinalIgnoreCase)) {
                    if (UtilityXml.GetChild(currentNode, "Value") is XmlNode result) {
                        var parts = result.InnerText;
                        if (!string.IsNullOrEmpty(parts)) {
                            // "Name=Tool;Version=2.1" splits into [Name, Tool, Version, 2.1],
                            // giving ProductName "Tool" and ProductVersion "2.1". The (l + 1) < k
                            // bound keeps fields[l + 1] in range when the list has an odd length.
                            string[] fields = parts.Split(new[] { "=", ";" }, System.StringSplitOptions.RemoveEmptyEntries);
                            for (int k = fields.GetLength(0), l = 0; (l + 1) < k; l++) {
                                if (fields[l].Equals("Name", System.StringComparison.OrdinalIgnoreCase)) {
                                    ProductName = fields[l + 1];
                                }

                                if (fields[l].Equals("Version", System.StringComparison.OrdinalIgnoreCase)) {
                                    ProductVersion = fields[l + 1];
                                }
                            }
                        }
                    }
                }

				if (childNode.InnerText.Equals("FulfillmentType", System.StringComparison.OrdinalIgnoreCase)) {
					// Only the exact text "1" sets Trial; any other value leaves FulfillmentType
					// as it was, which is Undefined for a newly loaded license.
					if (UtilityXml.GetChild(currentNode, "Value") is XmlNode value && value.InnerText == "1") {
						FulfillmentType = FulfillmentType.Trial;
					}
				}
			}

            return increment;
        }
		#endregion Methods 
    }


    /// <summary>
    /// Sorts grid rows by product name, then aligned version, in ascending order. Arguments that
    /// are not DataGridViewRow compare as empty strings, so they come first.
    /// </summary>
    public sealed class SortLicensesByNameVersionUp : IComparer {

		int IComparer.Compare(object x, object y) {
            string value1 = string.Empty;
            string value2 = string.Empty;

            DataGridViewRow s1 = x as DataGridViewRow;
            DataGridViewRow s2 = y as DataGridViewRow;

            if (s1 != null) {
                value1 = LicenseData.AlignedProductName(s1) + LicenseData.AlignedProductVersion(s1);
            }

            if (s2 != null) {
                value2 = LicenseData.AlignedProductName(s2) + LicenseData.AlignedProductVersion(s2);
            }

            // CaseInsensitiveComparer ignores letter case under the current culture, so names that
            // differ only in case are ordered by their versions.
            return new CaseInsensitiveComparer(CultureInfo.CurrentCulture).Compare(value1, value2);
        }
    }


    /// <summary>
    /// Same key as SortLicensesByNameVersionUp; the arguments are swapped in the final comparison
    /// to give descending order.
    /// </summary>
    public sealed class SortLicensesByNameVersionDown : IComparer {

		int IComparer.Compare(object x, object y) {
            string value1 = string.Empty;
            string value2 = string.Empty;

            DataGridViewRow s1 = x as DataGridViewRow;
            DataGridViewRow s2 = y as DataGridViewRow;

            if (s1 != null) {
                value1 = LicenseData.AlignedProductName(s1) + LicenseData.AlignedProductVersion(s1);
            }

            if (s2 != null) {
                value2 = LicenseData.AlignedProductName(s2) + LicenseData.AlignedProductVersion(s2);
            }

            return new CaseInsensitiveComparer(CultureInfo.CurrentCulture).Compare(value2, value1);
        }
    }

    /// <summary>
    /// The aligned version comes first in the key, so rows are ordered by version and names only
    /// break ties. Comparison uses the invariant culture.
    /// </summary>
    public sealed class SortLicensesByVersionUp : IComparer {

		int IComparer.Compare(object x, object y) {

            string value1 = string.Empty;
            string value2 = string.Empty;

            DataGridViewRow s1 = x as DataGridViewRow;
            DataGridViewRow s2 = y as DataGridViewRow;

            if (s1 != null) {
                value1 = LicenseData.AlignedProductVersion(s1) + LicenseData.AlignedProductName(s1);
            }

            if (s2 != null) {
                value2 = LicenseData.AlignedProductVersion(s2) + LicenseData.AlignedProductName(s2);
            }

            return new CaseInsensitiveComparer(CultureInfo.InvariantCulture).Compare(value1, value2);
        }
    }

    /// <summary>
    /// Orders rows by the date recovered from the ExpirationDate column, earliest first. Rows with
    /// no date (MinValue) lead and permanent rows (MaxValue) trail.
    /// </summary>
    public sealed class SortLicensesByExpirationDateUp : IComparer {

		int IComparer.Compare(object x, object y) {

            System.DateTime value1 = System.DateTime.MinValue;
            System.DateTime value2 = System.DateTime.MinValue;

            DataGridViewRow s1 = x as DataGridViewRow;
            DataGridViewRow s2 = y as DataGridViewRow;

            if (s1 != null) {
                value1 = LicenseData.AlignedExpirationDate(s1);
            }

            if (s2 != null) {
                value2 = LicenseData.AlignedExpirationDate(s2);
            }

            // Because the values are not strings, CaseInsensitiveComparer falls back to the
            // default comparison, which here is the DateTime ordering.
            return new CaseInsensitiveComparer(CultureInfo.InvariantCulture).Compare(value1, value2);
        }
    }


    /// <summary>
    /// The arguments are swapped in the final comparison, so permanent licenses come first and
    /// undated ones last.
    /// </summary>
    public sealed class SortLicensesByExpirationDateDown : IComparer {

		int IComparer.Compare(object x, object y) {

            System.DateTime value1 = System.DateTime.MinValue;
            System.DateTime value2 = System.DateTime.MinValue;

            DataGridViewRow s1 = x as DataGridViewRow;
            DataGridViewRow s2 = y as DataGridViewRow;

            if (s1 != null) {
                value1 = LicenseData.AlignedExpirationDate(s1);
            }

            if (s2 != null) {
                value2 = LicenseData.AlignedExpirationDate(s2);
            }

            return new CaseInsensitiveComparer(CultureInfo.InvariantCulture).Compare(value2, value1);
        }
    }




    /// <summary>
    /// Descending twin of SortLicensesByVersionUp, with the same version-then-name key.
    /// </summary>
    public sealed class SortLicensesByVersionDown : IComparer {

		int IComparer.Compare(object x, object y) {

            string value1 = string.Empty;
            string value2 = string.Empty;

            DataGridViewRow s1 = x as DataGridViewRow;
            DataGridViewRow s2 = y as DataGridViewRow;

            if (s1 != null) {
                value1 = LicenseData.AlignedProductVersion(s1) + LicenseData.AlignedProductName(s1);
            }

            if (s2 != null) {
                value2 = LicenseData.AlignedProductVersion(s2) + LicenseData.AlignedProductName(s2);
            }

            return new CaseInsensitiveComparer(CultureInfo.InvariantCulture).Compare(value2, value1);
        }
    }


    /// <summary>
    /// Compares ActivationId case-insensitively under the invariant culture. Both items must be
    /// non-null, because their property is read directly.
    /// </summary>
    public sealed class SortLicensesByActivationId : IComparer<LicenseData> {

        int IComparer<LicenseData>.Compare(LicenseData item1, LicenseData item2) {
            return new CaseInsensitiveComparer(CultureInfo.InvariantCulture).Compare(item1.ActivationId, item2.ActivationId);
        }
    }


    /// <summary>
    /// Same as SortLicensesByActivationId but keyed on FulfillmentId.
    /// </summary>
    public sealed class SortLicensesByFulfillmentId : IComparer<LicenseData> {

        int IComparer<LicenseData>.Compare(LicenseData item1, LicenseData item2) {
            return new CaseInsensitiveComparer(CultureInfo.InvariantCulture).Compare(item1.FulfillmentId, item2.FulfillmentId);
        }
    }



    /// <summary>
    /// Keeps LicenseData items in the List created by the parameterless Collection&lt;T&gt;
    /// constructor. The sort and remove methods below cast Items to that List and change the
    /// collection in place.
    /// </summary>
    public class LicenseCollection : Collection<LicenseData> {

		/// <summary>
		/// Construct a new license collection
		/// </summary>
		public LicenseCollection() {
		}

		/// <summary>
		/// Find fulfillment in collection
		/// </summary>
		/// <param name="fulfillment">The fulfillment to search for</param>
		/// <returns>The first license data having the fulfillment</returns>
		public LicenseData FindFulfillment(string fulfillment) {
            // Matching is ordinal and case-sensitive and returns the first hit or null; a null
            // argument throws, because Equals is called on it.
            return this.FirstOrDefault(item => fulfillment.Equals(item.FulfillmentId, System.StringComparison.Ordinal));
        }

		/// <summary>
		/// Find ActivationId in collection
		/// </summary>
		/// <param name="id">The id to search for</param>
		/// <returns>The first license data having the id</returns>
		public LicenseData FindActivationId(string id) {
            // Same rules as FindFulfillment, applied to ActivationId.
            return this.FirstOrDefault(item => id.Equals(item.ActivationId, System.StringComparison.Ordinal));
        }

		/// <summary>
		/// Find item in collection
		/// </summary>
		/// <param name="item">The item to search for</param>
		/// <returns>The first license having the same values as the item specified</returns>
		public LicenseData Find(LicenseData item) {
            // A license matches only when all twelve listed properties are equal. Others such as
            // Status, seat counts or UpdateId are ignored. ExpirationDate is compared as display
            // text, so expiry dates on the same day count as equal.
            foreach (LicenseData license in this) {
                bool found = true;
                if (item.ActivationCode != license.ActivationCode) {
                    found = false;
                }

                if (item.ActivationId != license.ActivationId) {
                    found = false;
                }

                if (item.FulfillmentId != license.FulfillmentId) {
                    found = false;
                }

                if (item.Determinant != license.Determinant) {
                    found = false;
                }

                if (item.ExpirationDate != license.ExpirationDate) {
                    found = false;
                }

                if (item.ExpirationType != license.ExpirationType) {
                    found = false;
                }

                if (item.Method != license.Method) {
                    found = false;
                }

                if (item.PartNumber != license.PartNumber) {
                    found = false;
                }

                if (item.ProductName != license.ProductName) {
                    found = false;
                }

                if (item.ProductVersion != license.ProductVersion) {
                    found = false;
                }

                if (item.AsrFile != license.AsrFile) {
                    found = false;
                }

                if (item.ShortCode != license.ShortCode) {
                    found = false;
                }

                if (found) {
                    return license;
                }
            }

            return null;
        }

		/// <summary>
		/// Sort the collection by activationId
		/// </summary>
		/// <returns>The sorted collection</returns>
		public LicenseCollection SortByActivationId() {
            ((List<LicenseData>)Items).Sort((IComparer<LicenseData>)new SortLicensesByActivationId());
            // List.Sort is not stable, so licenses with equal activation ids may change their
            // relative order. The same instance is returned so calls can be chained.
            return this;
        }

		/// <summary>
		/// Sort the collection by fulfillmentId
		/// </summary>
		/// <returns>The sorted collection</returns>
		public LicenseCollection SortByFulfillmentId() {
            ((List<LicenseData>)Items).Sort((IComparer<LicenseData>)new SortLicensesByFulfillmentId());
            // Same in-place and chaining behaviour as SortByActivationId.
            return this;
        }

		/// <summary>
		/// Removes all items in the collection with empty activation Id
		/// </summary>
		/// <returns>The filtered collection</returns>
		public LicenseCollection RemoveProductsWithEmptyActivationId() {
            // Removes every license whose ActivationId is null or empty directly from the
            // underlying list, then returns this instance.
            _ = ((List<LicenseData>)Items).RemoveAll(x => string.IsNullOrEmpty(x.ActivationId));
            return this;
        }
	}

	public class LicenseServer {

		/// <summary>
		/// Shows just the address when Port is empty; otherwise it shows "address:port", for
		/// example "host:7000".
		/// </summary>
		public string DisplayName => Port.Length == 0 ? AddressName : $"{AddressName}:{Port}";

		/// <summary>
		/// The port used to access the server
		/// </summary>
		public string Port {
			// Each getter turns a null field into an empty string, so Port, Portal and AddressName
			// never return null.
			get { if (serverPort == null) { serverPort = ""; } return serverPort; }
			set => serverPort = value;
		}

		/// <summary>
		/// The portal used for the license server to receive license information
		/// </summary>
		public string Portal {
			get { if (serverPortal == null) { serverPortal = ""; } return serverPortal; }
			set => serverPortal = value;
		}

		/// <summary>
		/// The DNS name or the IP address separated with dots
		/// </summary>
		public string AddressName {
			get { if (serverAddress == null) { serverAddress = ""; } return serverAddress; }
			set => serverAddress = value;
		}

		/// <summary>
		/// Determines if the license server is enabled
		/// </summary>
		public bool IsEnabled { get; set; }

		#region Constructors (1)

        /// <summary>
        /// Constructs an empty license server
        /// </summary>
        public LicenseServer() {
        }

		#endregion Constructors 


		#region Fields (3) 

		private string serverAddress;
        private string serverPort;
        private string serverPortal;

		#endregion Fields 
	}


	/// <summary>
	/// Collection of license servers
	/// </summary>
	public class LicenseServerCollection : Collection<LicenseServer> {

		#region Constructors (1)

        /// <summary>
        /// Construct a new license server collection
        /// </summary>
        public LicenseServerCollection() {
        }

		#endregion Constructors 


		#region Methods (3)

        // Public Methods (3) 

		/// <summary>
		/// Find license server in collection
		/// </summary>
		/// <param name="item">The license server to search for</param>
		/// <returns>The license server found</returns>
		public LicenseServer Find(LicenseServer item) {
            // Equal DisplayName, Port and AddressName are required. Because DisplayName is built
            // from the other two, this amounts to matching address and port. Portal and IsEnabled
            // are not compared.
            foreach (LicenseServer server in this) {
                bool found = true;
                if (item.DisplayName != server.DisplayName) {
                    found = false;
                }

                if (item.Port != server.Port) {
                    found = false;
                }

                if (item.AddressName != server.AddressName) {
                    found = false;
                }

                if (found) {
                    return server;
                }
            }

            return null;
        }


		/// <summary>
		/// Find license server by name
		/// </summary>
		/// <param name="name">The name of the server to find</param>
		/// <returns>The license server found</returns>
		public LicenseServer Find(string name) {
            // Compares with the display form, so a server on a port must be looked up as
            // "address:port". A null name never matches, because DisplayName is never null.
            foreach (LicenseServer server in this) {
                if (name == server.DisplayName) {
                    return server;
                }
            }

            return null;
        }

		/// <summary>
		/// Filter the collection and create a new collection with only enabled services
		/// </summary>
		/// <returns>The new collection</returns>
		/// <remarks>
		/// If the resulting collection is empty an assertion will always fail.
		/// </remarks>
		public LicenseServerCollection Filter() {
            // Refers to this same instance; nothing is copied here.
            LicenseServerCollection copy = this;
            LicenseServerCollection servers = [];
            // For a non-empty collection a new collection is built that holds the same
            // LicenseServer objects that are enabled; it may be empty when none are enabled.
            if ((copy != null) && (copy.Count > 0)) {
                for (int index = 0; index < copy.Count; ++index) {
                    if (copy[index].IsEnabled) {
                        servers.Add(copy[index]);
                    }
                }

                return servers;
            }

            // When the collection is empty, the instance itself is returned rather than a new one.
            return copy;
        }
		#endregion Methods 
    }



    public class LicenseStateConverter : System.ComponentModel.TypeConverter {

		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType) {
            // Reports string and LicenseState as convertible sources; only strings are handled in
            // ConvertFrom, and other values go to the base converter.
            return (sourceType == typeof(LicenseState)) || (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
        }

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {

            // Matches the text case-insensitively against the enum member names. Text that matches
            // none of them gives Undefined, not an exception.
            if (value is string sval) {
                LicenseState status = LicenseState.Undefined;

                if (sval.Equals(LicenseState.Enabled.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                    status = LicenseState.Enabled;
                }

                if (sval.Equals(LicenseState.Disabled.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                    status = LicenseState.Disabled;
                } else if (sval.Equals(LicenseState.Expired.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                    status = LicenseState.Expired;
                } else if (sval.Equals(LicenseState.Untrusted.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                    status = LicenseState.Untrusted;
				} else if (sval.Equals(LicenseState.Borrowed.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
					status = LicenseState.Borrowed;
				}

                return status;
            }

            return base.ConvertFrom(context, culture, value);
        }

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
            if (destinationType == typeof(string)) {
                // The value is cast to LicenseState, so it must be one. Any member without its own
                // arm, including Undefined, becomes "Undefined".
                return ((LicenseState)value) switch {
                    LicenseState.Enabled => "Enabled",
                    LicenseState.Disabled => "Disabled",
                    LicenseState.Expired => "Expired",
                    LicenseState.Untrusted => "Untrusted",
                    LicenseState.Borrowed => "Borrowed",
                    _ => "Undefined",
                };
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public class LicenseTypeConverter : System.ComponentModel.TypeConverter {

		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType) {
            return (sourceType == typeof(LicenseType)) || (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
        }

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {

            if (value is string sval) {
                LicenseType type = LicenseType.Undefined;
                // Case-insensitive match against the enum names; unmatched text gives
                // LicenseType.Undefined.
                if (sval.Equals(LicenseType.Permanent.ToString(), System.StringComparison.OrdinalIgnoreCase) || sval.Equals("Permanent", System.StringComparison.OrdinalIgnoreCase)) {
                    type = LicenseType.Permanent;
                } else if (sval.Equals(LicenseType.Limited.ToString(), System.StringComparison.OrdinalIgnoreCase) || sval.Equals("Limited", System.StringComparison.OrdinalIgnoreCase)) {
                    type = LicenseType.Limited;
                } else if (sval.Equals(LicenseType.NodeLocked.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                    type = LicenseType.NodeLocked;
                } else if (sval.Equals(LicenseType.Server.ToString(), System.StringComparison.OrdinalIgnoreCase)) {
                    type = LicenseType.Server;
                }

                return type;
            }

            return base.ConvertFrom(context, culture, value);
        }

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
            if (destinationType == typeof(string)) {
                // Casts the value to LicenseType, so it must be one. Members not listed map to
                // "Undefined".
                return ((LicenseType)value) switch {
                    LicenseType.Permanent => "Permanent",
                    LicenseType.Limited => "Limited",
                    LicenseType.NodeLocked => LicenseType.NodeLocked.ToString(),
                    LicenseType.Server => LicenseType.Server.ToString(),
                    _ => "Undefined",
                };
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

	public class PhoneActivationInfo {
		public string ProductName { get; set; }
		public string ProductVersion { get; set; }

		public string ActivationId { get; set; }

		public string FulfillmentId { get; set; }

		public string EmailAddress { get; set; }

		public string UserName { get; set; }

		public System.DateTime ActivationDate { get; set; }

        public void Log() {
            _ = ProductName;
        }

		/// <summary>
		/// Create a clone
		/// </summary>
		/// <returns>The clone</returns>
		/// <remark>
		/// Note: Extend function when new member fields are added to the class
		/// </remark>
		public PhoneActivationInfo MakeClone() {
			// Copies all seven properties one by one. The strings are immutable and ActivationDate
			// is a value type, so the clone does not share changeable state with the source.
			PhoneActivationInfo clone = new PhoneActivationInfo {
				ProductName = ProductName,
				ProductVersion = ProductVersion,
				ActivationId = ActivationId,
				FulfillmentId = FulfillmentId,
				EmailAddress = EmailAddress,
				UserName = UserName,
				ActivationDate = ActivationDate
			};

			return clone;
		}
	}
}
