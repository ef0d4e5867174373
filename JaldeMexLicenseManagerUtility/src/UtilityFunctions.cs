#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;
using JaldeMex.LicenseManager.Utility.Properties;

namespace JaldeMex.LicenseManager.Utility
{
    public static class UtilityFunctions
    {
        /// <summary>
        /// This methods returns a Two character "ISO 639-1" language string
        /// </summary>
        /// <param name="lang">Language as enum <type="ToolLanguage"> - (i.e English = 1033) </param>
        /// <returns>Two character language string" i.e 'en' in case of ENGLISH
        /// In case of Russian, Korean and Polish, special cases are handled.</returns>
        public static string GetTwoLetterEquivalentLanguageString(ToolLanguage lang)
        {
            // Falls back to the English LCID so the culture lookup still has a value if no enum
            // converter is returned.
            int cultureLCID = (int)ToolLanguage.English;

            var tcLang = TypeDescriptor.GetConverter(lang);

            if (tcLang != null)
            {
                // The enum converter turns the ToolLanguage member into its integer LCID, e.g.
                // English 1033 gives "en".
                cultureLCID = (int)tcLang.ConvertTo(lang, cultureLCID.GetType());
            }

            // Throws CultureNotFoundException if the enum value is not a known LCID; nothing here
            // catches it.
            CultureInfo ci = new CultureInfo(cultureLCID);
            return ci.TwoLetterISOLanguageName;
        }

        public static string ConvertTextToRtf(string plaintext)
        {
            string result;

            using (RichTextBox rtb = new RichTextBox())
            {
                rtb.Text = plaintext;

                // Skips a fixed 10 characters past the first font-size tag to reach the body text;
                // if the tag is absent IndexOf gives -1, so the start becomes 9.
                int startPos = rtb.Rtf.IndexOf(@"\f0\fs", StringComparison.Ordinal) + 10;
                // Holds a length, not a position: the distance from the start offset to the last
                // paragraph mark.
                int endPos = rtb.Rtf.LastIndexOf(@"\par", StringComparison.Ordinal) - startPos;

                // If no body length is found, the whole RTF document is returned rather than a
                // fragment.
                result = endPos > 0 ? rtb.Rtf.Substring(startPos, endPos).Trim() : rtb.Rtf;
            }

            return result;
        }

        public static string RemoveSubstring(string parent, string substring)
        {
            // Ordinal search, and only the first occurrence is removed.
            int index = parent.IndexOf(substring, StringComparison.Ordinal);

            if (index >= 0)
            {
                return parent.Remove(index, substring.Length);
            }

            return parent;
        }

        public static void ShowReminder(SessionData currentSession, IWin32Window parentScreen)
        {
            string messageasperlanguage;
            StringBuilder actidproductname = new StringBuilder(string.Empty);
            // Free tool activation IDs are dropped here, so they appear neither in the reminder
            // text nor in the portal query.
            List<LicenseData> liLicenseData = currentSession.UnregisteredLicenses.Where(element => !BrickUtilities.IsFreeToolId(element.ActivationId)).ToList();

            foreach (var item in liLicenseData)
            {
                // Skips an ID whose text already appears anywhere in the built text, including as
                // part of a longer ID or of a product name.
                if (!actidproductname.ToString().Contains(item.ActivationId))
                {
                    actidproductname.Append(" " + item.ActivationId + " - " + item.ProductName + " " + item.ProductVersion + Environment.NewLine);
                }
            }

            StringBuilder actid = new StringBuilder(string.Empty);

            // Parameters are numbered from 1, e.g. two licences give "&ActID1=A&ActID2=B";
            // duplicate IDs are still sent, since this loop does not skip them.
            for (int i = 1; i <= liLicenseData.Count; i++)
            {
                actid.Append("&ActID" + i.ToString(CultureInfo.InvariantCulture) + "=" + liLicenseData[i - 1].ActivationId);
            }

            // Both portal URIs are built before any dialog opens; if either is malformed the user
            // gets an error and no reminder.
            Uri webPortalUri; //check if it is valid uri
            try
            {
                webPortalUri = new Uri(currentSession.GetWebPortalWithEnumeration(ActBrickDotNetWrapper.EnumSwLicUriType.WEBstoreUriUnknownAddAct));
            }
            catch (UriFormatException)
            {
                string invalidUri = string.Format(CultureInfo.InvariantCulture, ErrorMessage.InvalidUri,
                    currentSession.GetWebPortalWithEnumeration(ActBrickDotNetWrapper.EnumSwLicUriType.WEBstoreUriUnknownAddAct),
                    ActBrickDotNetWrapper.EnumSwLicUriType.WEBstoreUriUnknownAddAct.ToString());

                UtilityMessage.Show(null, invalidUri,  MessageBoxIcon.Error);
                return;
            }

            Uri saledUri; //check if it is valid uri
            try
            {
                // The query starts with "?lang=xx" so every ActID parameter can follow with "&".
                saledUri = new Uri(currentSession.GetWebPortalWithEnumeration(ActBrickDotNetWrapper.EnumSwLicUriType.SALEDActIDsUri) + "?lang=" + GetTwoLetterEquivalentLanguageString(currentSession.Language) + actid);
            }
            catch (UriFormatException)
            {
                string invalidUri = string.Format(CultureInfo.InvariantCulture, ErrorMessage.InvalidUri,
                    currentSession.GetWebPortalWithEnumeration(ActBrickDotNetWrapper.EnumSwLicUriType.SALEDActIDsUri),
                    ActBrickDotNetWrapper.EnumSwLicUriType.SALEDActIDsUri.ToString());

                UtilityMessage.Show(null, invalidUri, MessageBoxIcon.Error);
                return;
            }
            DialogResult dr = DialogResult.No;

            // below condition will help not to open the browser in the event subsequent event AddLicenseDataReadyCallback occurs.
            if (currentSession.UnregisteredLicenses.Count >= 1 && currentSession.Task == UtilityTask.Activate 
                && currentSession.Method == ActivationMethod.ByWeb && currentSession.SessionStatus == ErrorState.Success)
            {
                messageasperlanguage = actidproductname.ToString().TrimEnd(new[] { '\r', '\n' });

                using (var assignLicense = new AssignLicenseDialog(FormType.AssignLicenseReminder))
                {
                    string header = Resources.PLSuccessfulActivation + Environment.NewLine + Resources.PLBenefitsAdditional;

                    assignLicense.AssignLicenseReminder(header, messageasperlanguage, Resources.ButtonProceed, Resources.ButtonClose, webPortalUri, saledUri);

                    assignLicense.Icon = Resources.FloatingLicenseManagerIcon;
                    assignLicense.Text = Resources.ToolNameServer;
                    assignLicense.StartPosition = FormStartPosition.CenterParent;

                    dr = assignLicense.ShowDialog(parentScreen);
                }

                if (dr == DialogResult.Yes)
                {
                    // The browser result overwrites the session status; on failure the error is
                    // shown and the session state is cleared.
                    currentSession.SessionStatus = UtilityMail.ShowWebsite(saledUri.OriginalString);

                    if (currentSession.SessionStatus != ErrorState.Success)
                    {
                        UtilityMessage.Show(parentScreen, currentSession.StatusMessage, MessageBoxIcon.Error);
                        currentSession.ClearSessionState();
                    }
                }
            }
        }

        /// <summary>
        /// This function translates the 'Method' and 'Purpose' (enumerations from ActBrick) to a three letter activation shortcode string as provided by Web Portal.
        /// </summary>
        /// <param name="utilityTaskTask">Current Task</param>
        /// <param name="actionType">Action Type.</param>
        /// <returns>Returns a three letter string describing ActBrick Method/Purpose.</returns>
        public static string GetThreeLetterEquivalentActivationMethodString(UtilityTask utilityTaskTask, ActBrickDotNetWrapper.EnumShortCodeActionType actionType)
        {
            // Any task not listed below yields an empty string.
            string result = string.Empty;

            switch (utilityTaskTask)
            {
                case UtilityTask.Activate:
                    result = "ACT";
                    break;

                case UtilityTask.Return:
                    result = "RET";
                    break;

                case UtilityTask.Repair:
                    result = "REP";
                    break;

                case UtilityTask.Update:
                    // An update that activates a new accumulated server licence is reported as an
                    // activation, not an upgrade.
                    result = actionType == ActBrickDotNetWrapper.EnumShortCodeActionType.ActivateNewAccumulatdServLicense ? "ACT" : "UPG";
                    break;

                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Encode a plain string, encoding is ascii7 or utf-8
        /// </summary>
        /// <param name="plainValue">plain text to encode</param>
        /// <returns>Encoded string (max 128 characters)</returns>
        public static string Encode(string plainValue)
        {
            StringBuilder builder = new StringBuilder();

            foreach (char c in plainValue)
            {
                // Characters above 127, and "+" itself, become "+" and five lower-case hex digits,
                // e.g. 'é' (233) becomes "+000e9".
                if (c > 127 || c == '+')
                {
                    string hexValue = "+" + ((int)c).ToString("x5", CultureInfo.InvariantCulture);
                    builder.Append(hexValue);
                }
                else
                {
                    builder.Append(c);
                }
            }

            string returnValue = builder.ToString();

            // Longer results are cut to 127 characters and ended with ";", giving 128 characters;
            // the cut can split a "+xxxxx" group.
            if (returnValue.Length > 128)
            {
                returnValue = returnValue.Substring(0, 127) + ";";
            }

            return returnValue;
        }

        /// <summary>
        /// Decode an encoded string
        /// </summary>
        /// <param name="encodedValue">encoded text to encode</param>
        /// <returns>decoded string</returns>
        public static string Decode(string encodedValue)
        {
            // Turns "+" and five hex digits back into a character; letters outside a-f match the
            // pattern but make int.Parse throw.
            return Regex.Replace(
                encodedValue,
                @"\+(?<Value>[a-zA-Z0-9]{5})",
                m => ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture)).ToString(
                    CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Read reread time from vendor daemon log file
        /// </summary>
        /// <returns>last DateTime reread</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public static DateTime ReadVendorDaemonLogForLastReread()
        {
            string vendorLogfilePath = Path.Combine(
                                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                @"JaldeMex\Floating License Manager",
                                                @"FLEXnet Publisher License Server Manager\logs",
                                                "schneide.log");

            // Stays MinValue when the file is missing, unreadable or has no reread entry.
            DateTime lastReread = DateTime.MinValue;

            try
            {
                // ReadWrite sharing lets the log be read while the license server still holds it
                // open for writing.
                using (FileStream filestream = File.Open(vendorLogfilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader streamreader = new StreamReader(filestream))
                    {
                        // Pulls only the date part, dropping the weekday; "H:m:s" takes the one- or
                        // two-digit time parts the pattern accepts.
                        Regex dateRegex = new Regex(@"[a-zA-Z]{3} [0-9]{2} [0-9]{4} [0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}");

                        List<DateTime> rereadDateTimes = Regex.Matches(streamreader.ReadToEnd(), @"Reread time: [a-zA-Z]{3} [a-zA-Z]{3} [0-9]{2} [0-9]{4} [0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}").Cast<Match>().Select(match => match.Value).ToList().Select(item => DateTime.ParseExact(dateRegex.Match(item).Value, "MMM dd yyyy H:m:s", CultureInfo.InvariantCulture)).ToList();

                        if (rereadDateTimes.Count > 0)
                        {
                            // Takes the latest timestamp, not the last one in the file.
                            lastReread = rereadDateTimes.Max();
                        }
                    }
                }
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (OutOfMemoryException)
            {
            }

            return lastReread;
        }

        /// <summary>
        /// Logic used to create a test file in option folder
        /// </summary>
        /// <param name="fileName">file name</param>
        /// <returns>Date time of writing</returns>
        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        public static DateTime WriteOptionFile(string fileName)
        {
            string testingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"JaldeMex\Floating License Manager", @"FLEXnet Publisher License Server Manager\licenses\schneide", "schneide.opt");

            DateTime writeTime = DateTime.MinValue;

            try
            {
                // Check if that file is free to read
                using (FileStream filestream = File.OpenWrite(testingPath))
                {
                    // Locks and unlocks bytes 0-100 of the options file; the write below goes to
                    // fileName, not to that file.
                    filestream.Lock(0, 100);
                    filestream.Unlock(0, 100); // unlocking to force Flex to check new modification

                    using (StreamWriter sw = new StreamWriter(fileName))
                    {
                        sw.Write("Test");
                    }
                    writeTime = File.GetLastWriteTime(fileName);
                }
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (OutOfMemoryException)
            {
            }

            // MinValue when the test file was not written.
            return writeTime;
        }

        /// <summary>
        /// Check the string  whether is in Ascii format.
        /// </summary>
        /// <param name="value">contain the string value</param>
        /// <returns>If the string is in Ascii format return true otherwise return false.</returns>
        public static bool IsAscii(string value)
        {
            // True only when every character takes one UTF-8 byte, that is, code points 0-127.
            return Encoding.UTF8.GetByteCount(value) == value.Length;
        }

        /// <summary>
        /// To show the Time warning message to user.
        /// </summary>
        public static void ShowWarningMessage()
        {
            ShowWarningMessage(false);
        }

        /// <summary>
        /// To show the Time warning message to user.
        /// </summary>
        /// <param name="showInTaskbar">show in task bar</param>
        public static void ShowWarningMessage(bool showInTaskbar)
        {
            using (TimeNonSyncDialog objTimeNonSyncDialog = new TimeNonSyncDialog())
            {
                objTimeNonSyncDialog.StartPosition = FormStartPosition.CenterParent;
                objTimeNonSyncDialog.FormBorderStyle = FormBorderStyle.FixedDialog;

                objTimeNonSyncDialog.Icon = Resources.FloatingLicenseManagerIcon;
                objTimeNonSyncDialog.Text = Resources.ToolNameServer;
                objTimeNonSyncDialog.ShowInTaskbar = showInTaskbar;

                if (objTimeNonSyncDialog.ShowDialog() == DialogResult.OK)
                {
                    // Opens the Windows Date and Time control panel when the user confirms.
                    Process.Start("rundll32.exe", "shell32.dll,Control_RunDLL TimeDate.cpl");
                }
            }
        }

        /// <summary>
        /// Rename old file name to the date and time as new_file_name
        /// </summary>
        /// <param name="filePath">old filePath</param>
        /// <param name="fileSize">file Size</param>
        public static void RenameFileBySize(string filePath, int fileSize)
        {
            // filePath is a format string: "{0}" is replaced with nothing for the current file and
            // with a number for the renamed copy.
            if (File.Exists(string.Format(CultureInfo.InvariantCulture, filePath, string.Empty)))
            {
                // Files are renamed only once they reach fileSize bytes.
                if (new FileInfo(string.Format(CultureInfo.InvariantCulture, filePath, string.Empty)).Length >= fileSize)
                {
                    int i = GenerateUniqueFileNumber(filePath);
                    string destPath = string.Format(CultureInfo.InvariantCulture, filePath, i);

                    try
                    {
                        File.Move(string.Format(CultureInfo.InvariantCulture, filePath, string.Empty), destPath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// To Generate unique file number.
        /// </summary>
        /// <param name="filePath">File Path.</param>
        /// <returns>Generates Uniquw File Number</returns>
        public static int GenerateUniqueFileNumber(string filePath)
        {
            // Returns the first free number starting at 1; if a check throws, the count reached so
            // far is returned.
            int uniqueCount = 1;
            try
            {
                bool isFree = false;
                do
                {
                    if (File.Exists(string.Format(CultureInfo.InvariantCulture, filePath, uniqueCount)))
                    {
                        uniqueCount++;
                    }
                    else
                    {
                        isFree = true;
                    }
                }
                while (!isFree);
            }
            catch (Exception)
            {
            }

            return uniqueCount;
        }

        /// <summary>
        /// Compare the List items
        /// </summary>
        /// <param name="list1">List 1</param>
        /// <param name="list2">List 2</param>
        /// <returns>True if items are equal</returns>
        public static bool AreListsEqual(List<LicenseData> list1, List<LicenseData> list2)
        {
            LicenseComparer comparer = new LicenseComparer();
            // Equality is decided by LicenseComparer and ignores order and count.
            List<LicenseData> onlyInList1 = list1.Except(list2, comparer).ToList();
            List<LicenseData> onlyInList2 = list2.Except(list1, comparer).ToList();
            return (!onlyInList1.Any()) && (!onlyInList2.Any());
        }

        /// <summary>
        /// To print the session txt file.
        /// </summary>
        /// <param name="rtb">Richtextbox control.</param>
        public static void DoPrint(RichTextBox rtb)
        {
            using (UtilityPrinter streamToPrint = new UtilityPrinter(rtb))
            {
                streamToPrint.StartPrint();
            }
        }
    }
}
