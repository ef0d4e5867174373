/*
 * Puts a copy of an embedded assembly resource into a per-version folder of the common application
 * data area and returns that file path. The resource is extracted only when no file exists at the
 * path. An existing file is returned as it is, whatever its content. After a new copy is written,
 * read access for the world SID is added to the file's access rules.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    public static class ResourceFileHelper
    {
        /// <summary>
        /// Creates and returns resource files in the common application data directory, if the file is not already present there
        /// </summary>
        /// <param name="resourceFileName">Name of the file to copy to the common application data directory</param>
        public static string GetResouceFileLocation(string resourceFileName)
        {
            // The path is the parent of CommonAppDataPath, then ProductVersion, then the file
            // name, so each product version gets its own copy.
            string fileLocation = Path.Combine(Path.GetDirectoryName(Application.CommonAppDataPath), Application.ProductVersion, resourceFileName);

            if (!File.Exists(fileLocation))
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // The resource is found by a suffix match on its manifest name, and the first
                // match wins. For example, "a.json" matches both "X.a.json" and "X.data.json"
                // would not, but "X.b.a.json" would also match if it came first.
                string fileResourceName = assembly.GetManifestResourceNames().FirstOrDefault(t => t.EndsWith(resourceFileName, StringComparison.InvariantCulture));

                using (Stream s = assembly.GetManifestResourceStream(fileResourceName))
                {
                    using (FileStream fs = new FileStream(fileLocation, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {
                        // The new file's current access section is read back and applied to it
                        // before the resource bytes are copied in.
                        fs.SetAccessControl(new FileSecurity(fileLocation, AccessControlSections.Access));
                        s.CopyTo(fs);
                    }
                }

                // A read-allow rule for the world SID is added to the existing rules, so other
                // accounts on the machine can open the extracted file.
                FileSecurity security = System.IO.File.GetAccessControl(fileLocation);
                var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                security.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.Read, AccessControlType.Allow));
                System.IO.File.SetAccessControl(fileLocation, security);
            }

            return fileLocation;
        }
    }
}
