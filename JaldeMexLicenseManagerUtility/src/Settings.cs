using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
	/// <summary>
	/// User settings class
	/// </summary>
	internal static class Settings
	{
		/// <summary>
		/// General settings
		/// </summary>
		internal static class General
		{
			/// <summary>
			/// Gets or sets the session.
			/// </summary>
			/// <value>
			/// The session.
			/// </value>
			public static SessionData session { get; set; }

			/// <summary>
			/// Gets the server URL.
			/// </summary>
			public static string FnoServerUri
			{
				get
				{
					string value = string.Empty;
					// Without a session no brick access is attempted and the server address is
					// empty.
					if (session != null)
					{
#pragma warning disable CA2000 // No IDisposable rule applicable here. False positive.
						using (BrickWrapperInterface brickAccess = new BrickWrapperInterface(session.Language))
						{
							// A server address beginning with this vendor prefix is treated as not
							// configured and reported as an empty string.
							value = (brickAccess.FnoServerUri.StartsWith("https://www.vendor.example".TrimStart(new char[] { })))
								? string.Empty
								: brickAccess.FnoServerUri;
						}
#pragma warning restore CA2000
					}

					return value;
				}
			}

			/// <summary>
			/// Gets the server host.
			/// </summary>
			public static string FnoServerHost
			{
				get
				{
					string serverHost = string.Empty;

					try
					{
						string serverUri = Settings.General.FnoServerUri;
						if (!string.IsNullOrEmpty(serverUri))
						{
							// A malformed address raises UriFormatException, which is turned into
							// an empty host instead of propagating.
							Uri uri = new Uri(serverUri);
							serverHost = uri.Host;
						}
					}
					catch (UriFormatException)
					{
						serverHost = string.Empty;
					}

					return serverHost;
				}
			}
			/// <summary>
			/// Gets the FlexAdmin URL
			/// </summary>
			[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
			public static string FlexAdmin
			{
				get
				{
#pragma warning disable CA2000 // Dispose objects before losing scope
					string value = string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}/dashboard?licenseTab=floating&vendor=mvsn&admin=systeminfo&selected=", "localhost", UtilityLiterals.DefaultServerPortal);

					// The fixed ProgramData location is tried first; the registry "config" value
					// is only a fallback when that file is absent.
					string pathConfigFile = Path.Combine(Settings.Tool.AdminRootPath, "FLEXnet Publisher License Server Manager\\conf\\server.xml");
					if (File.Exists(pathConfigFile) == false)
					{
						pathConfigFile = GetFlexNetEntry("config");
					}

					if (string.IsNullOrEmpty(pathConfigFile) == false && File.Exists(pathConfigFile))
					{
						XmlDocument confXml = new XmlDocument { XmlResolver = null };

						XmlElement documentElement = null;
						if (File.Exists(pathConfigFile))
						{
							int sleepTime = 100;
							bool retry = false;
							// Up to five read attempts; after each IOException or
							// UnauthorizedAccessException the wait doubles: 100, 200, 400, 800 and
							// 1600 ms, so about 3.1 seconds in all before giving up.
							for (int i = 0; i < 5; i++)
							{
								try
								{
									retry = false;
									using (StreamReader sr = File.OpenText(pathConfigFile))
									{
										using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings() { XmlResolver = null }))
										{
											confXml.Load(reader);
										}
									}
								}
								catch (IOException)
								{
									Thread.Sleep(sleepTime);
									sleepTime = sleepTime * 2;
									retry = true;
								}
								catch (UnauthorizedAccessException)
								{
									Thread.Sleep(sleepTime);
									sleepTime = sleepTime * 2;
									retry = true;
								}

								if (retry == false)
								{
									break;
								}
							}
						}

						// A config file that stayed locked after all five tries leaves the
						// document empty, so DocumentElement is null and the default port 8090 URL
						// is returned.
						documentElement = confXml.DocumentElement;
						if (documentElement != null)
						{
							string port = UtilityLiterals.DefaultServerPortal;
							XmlNode xmlNode = UtilityXml.GetChild(documentElement, "webServer");

							if (xmlNode != null && xmlNode.Attributes != null)
							{
								foreach (XmlAttribute attribute in xmlNode.Attributes)
								{
									if (attribute.Name == "port")
									{
										if (attribute.Value != null)
										{
											port = attribute.Value;
										}
										else
										{
											port = UtilityLiterals.DefaultServerPortal;
										}
									}
								}
							}

							// The document loaded, so the URL is rebuilt; port 8090 stays when no
							// port was found.
							value = string.Format(CultureInfo.InvariantCulture, "http://{0}:{1}/dashboard?licenseTab=floating&vendor=mvsn&admin=systeminfo&selected=", "localhost", port);
						}
					}

					return value;
				}
			}

			/// <summary>
			/// Check the existing daemon
			/// </summary>
			[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
			public static ErrorState ConfiguredDaemons()
			{
				ErrorState state = ErrorState.Success;
				bool zallanexDaemon = false;
				bool otherDaemon = false;

#pragma warning disable CA2000 // Dispose objects before losing scope
				string pathConfigFile = Path.Combine(Settings.Tool.AdminRootPath, "FLEXnet Publisher License Server Manager\\conf\\server.xml");
				if (File.Exists(pathConfigFile) == false)
				{
					pathConfigFile = GetFlexNetEntry("config");
				}

				if (string.IsNullOrEmpty(pathConfigFile) == false && File.Exists(pathConfigFile))
				{
					XmlDocument confXml = new XmlDocument { XmlResolver = null };

					XmlElement documentElement = null;
					if (File.Exists(pathConfigFile))
					{
						int sleepTime = 100;
						bool retry = false;
						// Same retry scheme as FlexAdmin: five attempts with waits of 100, 200,
						// 400, 800 and 1600 ms, after which an unreadable file counts as having no
						// daemons.
						for (int i = 0; i < 5; i++)
						{
							try
							{
								retry = false;
								using (StreamReader sr = File.OpenText(pathConfigFile))
								{
									using (XmlReader reader = XmlReader.Create(sr, new XmlReaderSettings() { XmlResolver = null }))
									{
										confXml.Load(reader);
									}
								}
							}
							catch (IOException)
							{
								Thread.Sleep(sleepTime);
								sleepTime = sleepTime * 2;
								retry = true;
							}
							catch (UnauthorizedAccessException)
							{
								Thread.Sleep(sleepTime);
								sleepTime = sleepTime * 2;
								retry = true;
							}

							if (retry == false)
							{
								break;
							}
						}
					}

					documentElement = confXml.DocumentElement;
					if (documentElement != null)
					{
						XmlNode xmlNode = UtilityXml.GetChild(documentElement, "vendorDaemons");

						// Only the first "vendorDaemons" child is examined; children without a
						// "name" attribute are ignored.
						if (xmlNode != null && xmlNode.Attributes != null)
						{
							foreach (XmlNode childnode in xmlNode.ChildNodes)
							{
								XmlAttribute attribute = childnode.Attributes?["name"];
								if (attribute != null && attribute.Value != null)
								{
									// The daemon name match ignores case; every other named child
									// counts as a foreign daemon.
									if (attribute.Value.Equals("schneide", StringComparison.OrdinalIgnoreCase))
									{
										zallanexDaemon = true;
									}
									else
									{
										otherDaemon = true;
									}
								}
							}
						}
					}
				}
#pragma warning restore CA2000

				// Result table: "schneide" alone gives Success, "schneide" with any other named
				// daemon gives OtherDaemon, and no "schneide" entry (including a missing or
				// unreadable config) gives DaemonMissing.
				if (zallanexDaemon)
				{
					if (otherDaemon)
					{
						state = ErrorState.OtherDaemon;
					}
				}
				else
				{
					state = ErrorState.DaemonMissing;
				}

				return state;
			}

			/// <summary>
			/// Gets the Server Settings
			/// </summary>
			public static LicenseServerCollection GetServerSettings()
			{
				string[] licenseEntries = null;
				string[] portalEntries = null;
				LicenseServerCollection licenseServers = new LicenseServerCollection();
				var serverEntry = GetRegistrationEntry("LicenseServers");
				if (serverEntry != null)
				{
					licenseEntries = serverEntry.Split(new char[] { ';' });
				}

				var portalEntry = GetRegistrationEntry("LicensePortals");
				if (portalEntry != null)
				{
					portalEntries = portalEntry.Split(new char[] { ';' });
				}

				if (licenseEntries != null)
				{
					foreach (string line in licenseEntries)
					{
						LicenseServer server = new LicenseServer();
						// Entries without '@' are skipped. Anything after a second '@' is dropped,
						// since only tmp[0] and tmp[1] are used.
						if (line.Contains("@"))
						{
							string[] tmp = line.Split(new char[] { '@' });
							if (tmp[0] != null && tmp[0].Length > 0)
							{
								int portValue;
								// A non-numeric port falls back to 27010 rather than rejecting the
								// whole entry.
								if (!int.TryParse(tmp[0], out portValue))
								{
									// bad registry entry
									tmp[0] = UtilityLiterals.DefaultServerPort;
								}
								server.Port = tmp[0];
							}
							else
							{
								server.Port = UtilityLiterals.DefaultServerPort;
							}

							server.AddressName = tmp[1];
							server.Portal = UtilityLiterals.DefaultServerPortal;
							licenseServers.Add(server);
						}
					}
				}

				// Portal entries only update servers already read from LicenseServers, matched by
				// host name ignoring case; the first match wins.
				if (portalEntries != null)
				{
					string serverName = string.Empty;
					string portal = string.Empty;
					foreach (string line in portalEntries)
					{
						portal = UtilityLiterals.DefaultServerPortal;
						LicenseServer foundServer = null;
						if (line.Contains("@"))
						{
							string[] tmp = line.Split(new char[] { '@' });
							if (tmp[0] != null && tmp.Length != 0)
							{
								serverName = tmp[1];
								portal = tmp[0];
								foreach (LicenseServer server in licenseServers)
								{
									if (server.AddressName.Equals(serverName, StringComparison.OrdinalIgnoreCase))
									{
										// set portal
										int portValue;
										if (!int.TryParse(portal, out portValue))
										{
											// bad registry entry
											portal = UtilityLiterals.DefaultServerPortal;
										}
										server.Portal = portal;
										foundServer = server;
										break;
									}
								}

								// A portal entry for an unknown host builds a server object that
								// is never added, so such hosts do not appear in the result.
								if (foundServer == null)
								{
									foundServer = new LicenseServer();
									foundServer.AddressName = serverName;
									foundServer.Port = UtilityLiterals.DefaultServerPort;
									foundServer.Portal = UtilityLiterals.DefaultServerPortal;
								}
							}
						}
					}
				}

				return licenseServers;
			}

			/// <summary>
			/// Saves the server settings.
			/// </summary>
			/// <param name="servers">The servers.</param>
			public static void SaveServerSettings(LicenseServerCollection servers)
			{
				string entry = string.Empty;

				bool first = true;

				foreach (LicenseServer server in servers)
				{
					if (first)
					{
						entry = string.Format(CultureInfo.InvariantCulture, "{0}@{1}", server.Port, server.AddressName);
						first = false;
					}
					else
					{
						entry = string.Format(CultureInfo.InvariantCulture, "{0};{1}@{2}", entry, server.Port, server.AddressName);
					}
				}

				SetRegistrationEntry("LicenseServers", entry);

				first = true;

				entry = string.Empty;

				foreach (LicenseServer server in servers)
				{
					if (first)
					{
						entry = string.Format(CultureInfo.InvariantCulture, "{0}@{1}", server.Portal, server.AddressName);
						first = false;
					}
					else
					{
						entry = string.Format(CultureInfo.InvariantCulture, "{0};{1}@{2}", entry, server.Portal, server.AddressName);
					}
				}

				SetRegistrationEntry("LicensePortals", entry);
			}

			/// <summary>
			/// Gets the flex net entry.
			/// </summary>
			/// <param name="setting">The setting.</param>
			/// <returns>String with the configuration file path.</returns>
			private static string GetFlexNetEntry(string setting)
			{
				string value = null;

				const string Path = "Software\\FNPlm\\License Server\\lmadminZallanex";

				RegistryKey key = Registry.LocalMachine.OpenSubKey(Path, false);

				if (key != null)
				{
					value = (string)key.GetValue(setting);
					key.Dispose();
				}

				return value;
			}

			/// <summary>
			/// Gets the registration entry.
			/// </summary>
			/// <param name="setting">The setting.</param>
			/// <returns>Registration entry</returns>
			private static string GetRegistrationEntry(string setting)
			{
				string value = null;

				const string Path = "Software\\JaldeMex\\Common\\License";

				RegistryKey key = Registry.LocalMachine.OpenSubKey(Path, false);

				if (key != null)
				{
					value = key.GetValue(setting) as string;
					key.Dispose();
				}

				return value;
			}

			/// <summary>
			/// Sets the registration entry.
			/// </summary>
			/// <param name="setting">The setting.</param>
			/// <param name="value">Value of the entry.</param>
			private static void SetRegistrationEntry(string setting, string value)
			{
				const string Path = "Software\\JaldeMex\\Common\\License";

				// The key is opened under HKLM for writing; if it does not exist nothing is
				// created and the value is silently not saved.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(Path, true);
				if (key != null && value != null)
				{
					key.SetValue(setting, value, RegistryValueKind.String);
				}
				key?.Dispose();
			}
		}

		/// <summary>
		/// Underlying tool settings
		/// </summary>
		internal static class Tool
		{
			/// <summary>
			/// Gets the path to the utility files
			/// </summary>
			public static string UtilityPath
			{
				get
				{
					string path = null;
					string utilityRegistryPath = string.Format(CultureInfo.InvariantCulture, "Software\\JaldeMex\\{0}\\{1}\\Install", "Floating License Manager", "02.09");

#pragma warning disable CA2000 // Objects should be disposed upon exiting the scope.
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(utilityRegistryPath, false);
#pragma warning restore CA2000

					if (registryKey != null)
					{
						path = registryKey.GetValue("Path") as string;
					}

					// A missing registry value or a path that no longer exists falls back to the
					// process working directory.
					if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
					{
						path = Directory.GetCurrentDirectory();
					}

					return path;
				}
			}

			/// <summary>
			/// Gets the admin root path.
			/// </summary>
			public static string AdminRootPath
			{
				get
				{
					return @"C:\ProgramData\JaldeMex\Floating License Manager\";
				}
			}

			/// <summary>
			/// Gets the help file.
			/// </summary>
			/// <value>
			/// The help file path.
			/// </value>
			public static string HelpFile
			{
				get
				{
					string dir = Path.Combine(UtilityPath, "Help");

					// Help folder naming: Chinese cultures use the parent IETF tag, for example
					// "zh-Hans"; Portuguese uses the full culture name, for example "pt-BR"; all
					// others use the two-letter code, for example "de".
					if (CultureInfo.CurrentUICulture.EnglishName.Contains(ToolLanguage.Chinese.ToString()))
					{
						dir = Path.Combine(dir, CultureInfo.CurrentUICulture.Parent.IetfLanguageTag);
					}
					else if (CultureInfo.CurrentUICulture.EnglishName.Contains(ToolLanguage.Portuguese.ToString()))
					{
						dir = Path.Combine(dir, CultureInfo.CurrentUICulture.Name);
					}
					else
					{
						dir = Path.Combine(dir, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
					}

					return Path.Combine(dir, "FloatingLicenseManager.chm");
				}
			}

			/// <summary>
			/// Gets the rtf resource file.
			/// </summary>
			/// <param name="fileName">Name of the file.</param>
			/// <returns>RTF File as a string</returns>
			public static string GetRTFFile(string fileName)
			{
				string value = string.Empty;
				string dir = Path.Combine(UtilityPath, "MUI");
				try
				{
					if (CultureInfo.CurrentUICulture.EnglishName.Contains(ToolLanguage.Chinese.ToString()))
					{
						dir = Path.Combine(dir, CultureInfo.CurrentUICulture.Parent.IetfLanguageTag);
					}
					else if (CultureInfo.CurrentUICulture.EnglishName.Contains(ToolLanguage.Portuguese.ToString()))
					{
						dir = Path.Combine(dir, CultureInfo.CurrentUICulture.Name);
					}
					else
					{
						dir = Path.Combine(dir, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
					}

					// The file is loaded through a RichTextBox so the result is always RTF; a
					// missing file yields the RTF of an empty box, and load errors yield an error
					// message as RTF text.
					using (RichTextBox rt = new RichTextBox())
					{
						try
						{
							if (System.IO.File.Exists(Path.Combine(dir, fileName)))
							{
								rt.LoadFile(Path.Combine(dir, fileName));
							}
						}
						catch (IOException)
						{
							rt.Text = string.Format(CultureInfo.InvariantCulture, ErrorMessage.RtfFileNotFound, Path.Combine(dir, fileName));
						}
						catch (ArgumentException)
						{
							rt.Text = string.Format(CultureInfo.InvariantCulture, ErrorMessage.InvalidRtffile, Path.Combine(dir, fileName));
						}
						value = rt.Rtf;
					}
				}
				catch (Exception)
				{
					value = string.Format(CultureInfo.InvariantCulture, ErrorMessage.InvalidRtffile, Path.Combine(dir, fileName));
				}

				return value;
			}

			/// <summary>
			/// Get the asr files for specified product(current product only).
			/// </summary>
			/// <param name="product">The product.</param>
			/// <param name="determinant">The determinant.</param>
			/// <returns>string array of files which contains the product version.</returns>
			public static string[] GetProductAsrFiles(string product, string determinant)
			{
				string asrFolderPath = string.Empty;
				string[] asrFiles = null;
				bool valid = true;
				// Null product or determinant returns null. Empty strings search the whole "JaldeMex
				// Shared" folder recursively instead of one product's subfolder.
				if (product == null || determinant == null)
				{
					asrFiles = null;
					valid = false;
				}

				if (valid)
				{
					try
					{
						string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
						specialFolder = Path.Combine(specialFolder, "JaldeMex Shared");
						if (!string.IsNullOrEmpty(product) && !string.IsNullOrEmpty(determinant))
						{
							specialFolder = Path.Combine(specialFolder, product);
							asrFolderPath = Path.Combine(specialFolder, determinant);
						}
						else
						{
							asrFolderPath = specialFolder;
						}

						if (Directory.Exists(asrFolderPath) == true)
						{
							// Matches only files named "SC_*.asr" in all subfolders. The result
							// stays null when the folder does not exist or access is denied.
							asrFiles = Directory.GetFiles(asrFolderPath, "SC_*.asr", SearchOption.AllDirectories);
						}
					}
					catch (UnauthorizedAccessException ex)
					{
						Program.CreateProgressLog("Access to the path is denied. " + ex.Message, "INF");
					}
				}

				return asrFiles;
			}

			/// <summary>
			/// Gets the version.
			/// </summary>
			/// <param name="product">The product.</param>
			/// <param name="determinant">The determinant.</param>
			/// <returns>Product version</returns>
			public static string GetVersion(string product, string determinant)
			{
				string value = string.Empty;
				string vlistErrorMessage = string.Empty;

				// Returns an empty string when either argument is null, the key or "Version" value
				// is missing, or the registry denies access.
				if (product != null && determinant != null)
				{
					string fullyQualifiedEntry = string.Format(CultureInfo.InvariantCulture, "Software\\JaldeMex\\{0}\\{1}", product, determinant);
					try
					{
						RegistryKey key = Registry.LocalMachine.OpenSubKey(fullyQualifiedEntry, false);
						if (key != null)
						{
							object storedValue = key.GetValue("Version");
							if (storedValue != null)
							{
								value = storedValue.ToString();
							}
						}
					}
					catch (UnauthorizedAccessException ex)
					{
						if (ex != null)
						{
							vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, fullyQualifiedEntry);
						}
					}
					catch (SecurityException ex)
					{
						if (ex != null)
						{
							vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, fullyQualifiedEntry);
						}
					}
				}

				return value;
			}
		}

		/// <summary>
		/// User specific settings
		/// </summary>
		internal static class User
		{
			/// <summary>
			/// Whether offline methods are forced
			/// </summary>
			private static bool forceOfflineMethods;

			/// <summary>
			/// Gets or sets the language.
			/// </summary>
			/// <value>
			/// The language.
			/// </value>
			public static ToolLanguage Language
			{
				get
				{   // The Floating License Manager has taken over the language management
					// from the brick - that's why this code does not simply call BrickNameUi.Language.
					string productName = "Floating License Manager";
					string version = "02.09";

					string path = string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\{1}\Language\Preferred", productName, version);

					return GetRegistryLanguage(path, "LCID");
				}

				// Writes the preference for this tool first, then, if a "determinant" value exists
				// under the License Manager HKLM key, also under that product with the determinant
				// used as the version.
				set
				{
					string productName = "Floating License Manager";
					string version = "02.09";
					// get current language to be able to store a change after about box
					string path = string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\{1}\Language\Preferred", productName, version);

					SetRegistryLanguage(path, "LCID", value);

					// if we have a standard 'determinant' code it should be stored for License Manager as well
					productName = @"License Manager";
					path = string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}", productName);
					RegistryKey key = Registry.LocalMachine.OpenSubKey(path, false);
					if (key != null)
					{
						object storedValue = key.GetValue("determinant");
						if (storedValue != null)
						{
							version = storedValue.ToString();
							path = string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\{1}\Language\Preferred", productName, version);

							SetRegistryLanguage(path, "LCID", value);
						}
						key.Dispose();
					}
				}
			}

			/// <summary>
			/// Gets or sets a value indicating whether [force offline methods].
			/// </summary>
			/// <value>
			///   <c>true</c> if [force offline methods]; otherwise, <c>false</c>.
			/// </value>
			public static bool ForceOfflineMethods
			{
				get
				{
					return forceOfflineMethods;
				}

				set
				{
					forceOfflineMethods = value;
				}
			}

			/// <summary>
			/// Gets or sets the mail address.
			/// </summary>
			/// <value>
			/// The mail address.
			/// </value>
			public static string MailAddress
			{
				get
				{
					// set default if not set
					string default_mail = GetRegistrationEntry(@"Software\JaldeMex\Common\InstallRoot", "Email");
					if (default_mail == null)
						default_mail = string.Empty;
					return default_mail;
				}

				set
				{
					string asciiString = value;

					// remove all accented character from the email address before saving it
					asciiString = Regex.Replace(asciiString, @"[^\u0000-\u007F]+", string.Empty);
					SetRegistrationEntry(@"Software\JaldeMex\Common\InstallRoot", "Email", asciiString);
				}
			}

			/// <summary>
			/// Gets or sets the request XML path.
			/// </summary>
			/// <value>
			/// The request XML path.
			/// </value>
			public static string RequestXmlPath
			{
				get
				{
					string value = GetRegistrationEntry(string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\Settings", "Floating License Manager"), "RequestXmlPath");

					if (value == null || value.Length == 0)
					{
						value = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					}

					return value;
				}

				set
				{
					SetRegistrationEntry(string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\Settings", "Floating License Manager"), "RequestXmlPath", value);
				}
			}

			/// <summary>
			/// Gets or sets the response XML path.
			/// </summary>
			/// <value>
			/// The response XML path.
			/// </value>
			public static string ResponseXmlPath
			{
				get
				{
					string value = GetRegistrationEntry(string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\Settings", "Floating License Manager"), "ResponseXmlPath");

					if (value == null || value.Length == 0)
					{
						// With no stored response path, this falls back to the request path, which
						// itself falls back to the user's documents folder.
						value = RequestXmlPath;
					}

					return value;
				}

				set
				{
					SetRegistrationEntry(string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\Settings", "Floating License Manager"), "ResponseXmlPath", value);
				}
			}

			/// <summary>
			/// Updates the key entry.
			/// </summary>
			/// <param name="value">CheckState value</param>
			/// <param name="key">Settings Key</param>
			/// <param name="entry">The entry.</param>
			private static void UpdateKeyEntry(CheckState value, out string key, out string entry)
			{
				key = string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\Settings", "Floating License Manager");

				entry = "0";

				if (value == CheckState.Checked)
				{
					entry = "1";
				}
			}

			/// <summary>
			/// Gets or sets a value indicating whether to hide invalidated servers.
			/// </summary>
			/// <value>
			/// The CheckState.
			/// </value>
			public static CheckState HideInvalid
			{
				get
				{
					return GetRegistryValue("HideInvalid");
				}

				set
				{
					string key;
					string entry;

					UpdateKeyEntry(value, out key, out entry);
					SetRegistrationEntry(key, "HideInvalid", entry);
				}
			}

			/// <summary>
			/// Reads a check state from the user settings
			/// </summary>
			/// <param name="valueToBeRead">The value to be read</param>
			/// <returns>CheckState value to display</returns>
			private static CheckState GetRegistryValue(string valueToBeRead)
			{
				string path = string.Format(CultureInfo.InvariantCulture, @"Software\JaldeMex\{0}\Settings", "Floating License Manager");
				CheckState state = CheckState.Unchecked;

				string readValue = GetRegistrationEntry(path, valueToBeRead);
				// Any stored value other than "0" or empty reads as Checked, so the writer only
				// ever stores "0" or "1".
				if (!string.IsNullOrEmpty(readValue) && readValue != "0")
				{
					state = CheckState.Checked;
				}

				return state;
			}

			/// <summary>
			/// Gets a value indicating whether user is an powerfull and acts as such.
			/// </summary>
			/// <value><l>true</l> if user is power user.</value>
			public static bool UserHasAccess
			{
				get
				{
					// True only when the process runs with the Administrator role; under UAC a
					// non-elevated admin token is not in that role.
					return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
				}
			}

			/// <summary>
			/// Gets the registration entry.
			/// </summary>
			/// <param name="path">The registry path</param>
			/// <param name="setting">The setting.</param>
			/// <returns>string value of entry</returns>
			private static string GetRegistrationEntry(string path, string setting)
			{
				string value = null;

#pragma warning disable CA2000 // Objects should be disposed upon exiting the scope.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(path, false);
#pragma warning restore CA2000

				if (key != null)
				{
					value = key.GetValue(setting) as string;
				}

				return value;
			}

			/// <summary>
			/// Sets the registration entry.
			/// </summary>
			/// <param name="path">The registry path</param>
			/// <param name="setting">The setting.</param>
			/// <param name="value">Value of the entry.</param>
			private static void SetRegistrationEntry(string path, string setting, string value)
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true);
				if (key == null)
				{
					string vlistErrorMessage = string.Empty;
					try
					{
						// The key is created on first write; if creation is denied nothing is
						// written and no error is raised.
						key = Registry.CurrentUser.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree);
					}
					catch (UnauthorizedAccessException ex)
					{
						if (ex != null)
						{
							vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, path);
						}
					}
					catch (SecurityException ex)
					{
						if (ex != null)
						{
							vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, path);
						}
					}
				}

				if (key != null && value != null)
				{
					key.SetValue(setting, value, RegistryValueKind.String);
				}
				key?.Dispose();
			}

			/// <summary>
			/// Gets the registry language.
			/// </summary>
			/// <param name="path">The path.</param>
			/// <param name="setting">The setting.</param>
			/// <returns>Tool language as Enum value<see cref="ToolLanguage" /></returns>
			private static ToolLanguage GetRegistryLanguage(string path, string setting)
			{
				ToolLanguage lang = ToolLanguage.English;

				string vlistErrorMessage = string.Empty;
				try
				{
#pragma warning disable CA2000 // Objects should be disposed upon exiting the scope.
					RegistryKey key = Registry.CurrentUser.OpenSubKey(path, false);
#pragma warning restore CA2000
					if (key != null)
					{
						object storedValue = key.GetValue(setting);
						if (storedValue != null)
						{
							string stringVal = storedValue.ToString();

							// The ToolLanguage type converter turns the stored LCID string back
							// into the enum; an unknown string can throw from ConvertFromString,
							// which is not caught here.
							TypeConverter ctvc = TypeDescriptor.GetConverter(lang);
							if (ctvc != null)
							{
								lang = (ToolLanguage)ctvc.ConvertFromString(stringVal);
							}
						}
					}
				}
				catch (UnauthorizedAccessException ex)
				{
					if (ex != null)
					{
						vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, path);
					}
				}
				catch (SecurityException ex)
				{
					if (ex != null)
					{
						vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, path);
					}
				}

				return lang;
			}

			/// <summary>
			/// Sets the registry language.
			/// </summary>
			/// <param name="path">The path.</param>
			/// <param name="setting">The setting.</param>
			/// <param name="value">The value.</param>
			private static void SetRegistryLanguage(string path, string setting, ToolLanguage value)
			{
				RegistryKey key = null;
				string vlistErrorMessage = string.Empty;
				try
				{
					key = Registry.CurrentUser.OpenSubKey(path, true);
					if (key == null)
					{
						key = Registry.CurrentUser.CreateSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree);
					}
				}
				catch (UnauthorizedAccessException ex)
				{
					if (ex != null)
					{
						vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, path);
					}
				}
				catch (SecurityException ex)
				{
					if (ex != null)
					{
						vlistErrorMessage = string.Format(CultureInfo.InvariantCulture, "{0} {1}", ErrorMessage.UnauthorizedAccess, path);
					}
				}

				// A ToolLanguage whose value is 0 is never written. Otherwise the converter maps
				// the enum to an LCID integer, which is stored as a DWORD.
				if (key != null && value != 0)
				{
					// map 'native' values to LCID hex codes
					int lang = 0;
					TypeConverter ctvc = TypeDescriptor.GetConverter(value);
					if (ctvc != null)
					{
						lang = (int)ctvc.ConvertTo(value, lang.GetType());
					}
					key.SetValue(setting, lang, RegistryValueKind.DWord);
				}
				key?.Dispose();
			}
		}
	}
}
