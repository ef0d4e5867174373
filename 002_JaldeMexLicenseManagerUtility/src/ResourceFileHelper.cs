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
            string FileLocation = Path.Combine(Path.GetDirectoryName(Application.CommonAppDataPath), Application.ProductVersion, resourceFileName);

            if (!File.Exists(FileLocation))
            {
                Assembly ass = Assembly.GetExecutingAssembly();
                string fileResourceName = ass.GetManifestResourceNames().FirstOrDefault(t => t.EndsWith(resourceFileName, StringComparison.InvariantCulture));

                using (Stream s = ass.GetManifestResourceStream(fileResourceName))
                {
                    using (FileStream fs = new FileStream(FileLocation, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {
                        fs.SetAccessControl(new FileSecurity(FileLocation, AccessControlSections.Access));
                        s.CopyTo(fs);
                    }
                }

                FileSecurity security = System.IO.File.GetAccessControl(FileLocation);
                var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                security.AddAccessRule(new FileSystemAccessRule(sid, FileSystemRights.Read, AccessControlType.Allow));
                System.IO.File.SetAccessControl(FileLocation, security);
            }

            return FileLocation;
        }
    }
}
