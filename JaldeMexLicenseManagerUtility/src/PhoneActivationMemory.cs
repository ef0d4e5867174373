using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Serialization;

namespace JaldeMex.LicenseManager.Utility
{

    /// <summary>
    /// Allows interaction with a file containing info about the last creation of fulfillment files. Note that this is a static (not instance) class.
    /// </summary>
    public static class PhoneActivationMemory
    {

        // Auxiliary storage
        private static List<PhoneActivationInfo> _infoList;
        /// <summary>
        /// The list is loaded lazily on first access. _infoList is assigned before LoadList runs,
        /// so the InfoList access inside LoadList does not recurse again.
        /// </summary>
        private static List<PhoneActivationInfo> InfoList
        {
            get
            {
                if (_infoList == null) { _infoList = new List<PhoneActivationInfo>(); LoadList(); }
                return _infoList;
            }
        }


        // File path details
        private const string CompressedFileName = "PhoneActivations";
        private const string DecompressedFileName = "PhoneActivations.xml";
        /// <summary>
        /// CommonApplicationData is shared by all users, which is why CompressFile grants Everyone
        /// full control of the saved file.
        /// </summary>
        private static string XmlFileDirectory
        { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"JaldeMex\License Manager"); } }


        /// <summary>
        /// Compress file to gzip format
        /// </summary>
        /// <param name="sourcePath">path to file which must be compressed</param>
        /// <param name="destinationPath">destination of compressed file</param>
        public static void CompressFileFunction(string sourcePath, string destinationPath)
        {
            CompressFile(sourcePath, destinationPath);
        }

        /// <summary>
        /// Convert file from gzip format to normal xml format
        /// </summary>
        /// <param name="sourcePath">path to file which must be decompressed</param>
        /// <param name="destinationPath">destination of decompressed file</param>
        public static void DecompressFileFunction(string sourcePath, string destinationPath)
        {
            DecompressFile(sourcePath, destinationPath);
        }




        // Functions
        /// <summary>
        /// Memorizes the info for a particular fulfillment, so as to enable future auto-fix.
        /// </summary>
        /// <param name="newInfo">Info to add or update</param>
        public static void Add(PhoneActivationInfo newInfo)
        {
            if (newInfo == null) { throw new ArgumentNullException("newInfo"); }

            // Remove any previous info for this FID
            foreach (PhoneActivationInfo currentInfo in InfoList)
            {
                // IDs are compared ignoring case. The break must follow Remove, because continuing
                // the foreach after the list changes throws InvalidOperationException.
                if (currentInfo.FulfillmentId.Equals(newInfo.FulfillmentId, StringComparison.OrdinalIgnoreCase))
                {
                    InfoList.Remove(currentInfo);
                    break;
                }
            }

            // Add a clone
            InfoList.Add(newInfo.MakeClone());
        }


        /// <summary>
        /// Gets a copy of a stored PhoneActivationInfo object corresponding to a specified fulfillment ID.
        /// Returns null if no such info exists.
        /// </summary>
        /// <param name="fulfillmentId">The fulfillment ID to search for.</param>
        /// <returns>A copy of the corresponding PhoneActivationInfo object, if found. Otherwise, null.</returns>
        public static PhoneActivationInfo GetInfo(string fulfillmentId)
        {
            // Only lookups trim the suffix. Add and DeleteInfo compare the ID as given. For
            // example, "AB-CD-42" is looked up as "AB-CD", while "AB-CD-X" is left unchanged.
            if (!(string.IsNullOrEmpty(fulfillmentId)))
            {
                // Trim anything after the final - that is followed by digits
                fulfillmentId = System.Text.RegularExpressions.Regex.Replace(fulfillmentId, @"-([0-9]+)$", "");
            }

            PhoneActivationInfo result = null;
            // There is no break, so if an ID occurs twice, the last match wins. A null or
            // unmatched ID returns null.
            foreach (PhoneActivationInfo currentInfo in InfoList)
            {
                if (currentInfo.FulfillmentId.Equals(fulfillmentId, StringComparison.OrdinalIgnoreCase))
                {
                    result = currentInfo.MakeClone();
                }
            }

            return result;
        }


        /// <summary>
        /// Delete a saved PhoneActivationInfo object corresponding to a specified fulfillment ID.
        /// </summary>
        /// <param name="fulfillmentId">The fulfillment ID to search for.</param>
        /// 
        public static void DeleteInfo(string fulfillmentId)
        {
            // Changes only the in-memory list. SaveList must be called to persist the change.
            foreach (PhoneActivationInfo currentInfo in InfoList)
            {
                if (currentInfo.FulfillmentId.Equals(fulfillmentId, StringComparison.OrdinalIgnoreCase))
                {
                    InfoList.Remove(currentInfo);
                    break;
                }
            }


        }


        /// <summary>
        /// Writes all info to a log.
        /// </summary>
        public static void Log()
        {
            foreach (PhoneActivationInfo currentInfo in InfoList)
            {
                currentInfo.Log();
            }
        }


        /// <summary>
        /// Reads the list of saved objects form file.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Security", "CA3075:Unsafe overload of 'Deserialize' method")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA5369:This overload of XmlSerializer.Deserialize method is potentially unsafe")]
        public static void LoadList()
        {
            string compressedFilePath = Path.Combine(XmlFileDirectory, CompressedFileName);
            string decompressedFilePath = Path.Combine(XmlFileDirectory, DecompressedFileName);
            // Any entries already held are discarded. A missing or unreadable file leaves the list
            // empty.
            InfoList.Clear(); // this is in case there is any reason not to overwrite (e.g. missing file resulting in partial read)

            // Attempt to load
            if (File.Exists(compressedFilePath))
            {
                try
                {
                    DecompressFile(compressedFilePath, decompressedFilePath);
                    using (FileStream fileStream = new FileStream(decompressedFilePath, FileMode.Open))
                    {
                        XmlSerializer xmlFormat = new XmlSerializer(typeof(List<PhoneActivationInfo>));
                        _infoList = (List<PhoneActivationInfo>)xmlFormat.Deserialize(fileStream);
                        // The stream is closed before File.Delete, because Windows refuses to
                        // delete a file that is still open.
                        fileStream.Close();

                        /*This is done to avoid Fortify SCA Security scan issue
                         *Reason: file is not required anymore and its of no use*/
                        File.Delete(decompressedFilePath);
                    }
                }
                catch (Exception)
                {

                } // If reading the file crashes for some reason, just ignore it.
            }
        }


        /// <summary>
        /// Writes the list of saved objects to file.
        /// </summary>
        public static bool SaveList()
        {
            string compressedFilePath = Path.Combine(XmlFileDirectory, CompressedFileName);
            string decompressedFilePath = Path.Combine(XmlFileDirectory, DecompressedFileName);
            bool savedSucessfully = false;

            try
            {
                // Create the folder, if needed
                if (!Directory.Exists(XmlFileDirectory)) { Directory.CreateDirectory(XmlFileDirectory); }
                
                // FileMode.Create overwrites any leftover XML file.
                using (FileStream fileStream = new FileStream(decompressedFilePath, FileMode.Create))
                {
                    XmlSerializer xmlFormat = new XmlSerializer(typeof(List<PhoneActivationInfo>));
                    xmlFormat.Serialize(fileStream, InfoList);
                }

                // Compression happens after the using block has closed the XML stream, so all
                // serialized data is on disk first.
                CompressFile(decompressedFilePath, compressedFilePath);

                /*This is done to avoid Fortify SCA Security scan issue
                 * Reason: file is not required anymore and its of no use*/
                File.Delete(decompressedFilePath);

                savedSucessfully = true;
            }
            catch (Exception)
            {

            } // If saving the file crashes for some reason, just ignore it.

            // Returns false on any exception instead of throwing.
            return savedSucessfully;
        }


        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        private static void CompressFile(string sourcePath, string destinationPath)
        {
            // A missing source is silently skipped, and the destination is left untouched.
            if (File.Exists(sourcePath) == false)
                return;

            FileStream sourceFile = File.OpenRead(sourcePath);

            if (File.Exists(destinationPath))
            {
                // Clears ReadOnly so that File.Create can overwrite the existing file.
                File.SetAttributes(destinationPath, File.GetAttributes(destinationPath) & ~(FileAttributes.ReadOnly));
            }
            FileStream destinationFile = File.Create(destinationPath);

            using (GZipStream compressionStream = new GZipStream(destinationFile, CompressionMode.Compress))
            {
                byte[] buffer = new byte[2048];
                int count;
                while ((count = sourceFile.Read(buffer, 0, buffer.Length)) != 0)
                {
                    compressionStream.Write(buffer, 0, count);
                }
                sourceFile.Close();
                // Closing the GZipStream writes the gzip trailer and also closes destinationFile,
                // so the later Close repeats an earlier one.
                compressionStream.Close();
            }
            destinationFile.Close();

            //Filesecurity is added to handle access denied exception(while accessing file from non-admin user in IT-Trusted env)
            try
            {
                FileSecurity fileSecurity = File.GetAccessControl(destinationPath);
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // Grants Everyone full control, so other users can rewrite the shared file.
                fileSecurity.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(destinationPath, fileSecurity);
            }
            catch (PlatformNotSupportedException)
            {
                // Mono has no Windows access control lists.
            }
            // Hidden is set last, after the file has been written and its access rules applied.
            File.SetAttributes(destinationPath, File.GetAttributes(destinationPath) | FileAttributes.Hidden);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
        private static void DecompressFile(string sourcePath, string destinationPath)
        {
            if (File.Exists(sourcePath) == false)
                return;

            using (FileStream sourceFile = File.OpenRead(sourcePath))
            {
                // File.Create truncates any existing decompressed file.
                using (FileStream destinationFile = File.Create(destinationPath))
                {
                    try
                    {
                        sourceFile.SetAccessControl(new FileSecurity(sourcePath, AccessControlSections.Access));
                        destinationFile.SetAccessControl(new FileSecurity(destinationPath, AccessControlSections.Access));
                    }
                    catch (PlatformNotSupportedException)
                    {
                        // Mono has no Windows access control lists.
                    }
                    using (GZipStream decompressionStream = new GZipStream(sourceFile, CompressionMode.Decompress))
                    {
                        int theByte = -1;
                        // Copies byte by byte. ReadByte returns -1 at the end of the stream.
                        while ((theByte = decompressionStream.ReadByte()) != -1)
                        {
                            destinationFile.WriteByte((byte)theByte);
                        }
                    }
                }
            }
        }



    }

}
