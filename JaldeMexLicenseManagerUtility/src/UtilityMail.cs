/*
 * Holds two helpers and an exception type. ShowWebsite hands a string to the Windows shell to open
 * and reports the outcome as an ErrorState. IsValidIpv6Address tells whether a string parses as an
 * IPv6 address. ManagerException carries failures with a message taken from
 * SessionData.GetErrorText.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace JaldeMex.LicenseManager.Utility
{
    public static class UtilityMail
    {
        public static ErrorState ShowWebsite(string website)
        {
            ErrorState status = ErrorState.Success;

            if (string.IsNullOrEmpty(website))
            {
                status = ErrorState.WebLinkEmpty;
                return status;
            }

            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = website;
                    // With shell execute the string opens in its associated handler, so a web
                    // address opens in the default browser; with false, Start would treat it as an
                    // executable path.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.StartInfo.RedirectStandardOutput = false;
                    // Disposing the Process object afterwards only releases this handle; the
                    // started program keeps running.
                    process.Start();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Start failures, e.g. when no program is associated with the string, become a
                // returned status instead of an exception.
                status = ErrorState.WebLinkInvalid;
            }
            catch (InvalidOperationException)
            {
                status = ErrorState.WebLinkInvalid;
            }
            catch (Exception ex)
            {
                status = ErrorState.WebLinkInvalid;
                // Any other exception propagates as ManagerException with the WebLinkInvalid text
                // and the original exception as InnerException.
                throw new ManagerException(SessionData.GetErrorText(ErrorState.WebLinkInvalid), ex);
            }
            return status;
        }

        public static bool IsValidIpv6Address(string inputAddress)
        {
            IPAddress address = null;
            bool isValid = true;
            try
            {
                // Parse also accepts IPv4 text and throws FormatException for unparseable text; a
                // null argument raises ArgumentNullException, which is not caught here, so
                // inputAddress must not be null.
                address = IPAddress.Parse(inputAddress);
            }
            catch (FormatException)
            {
                isValid = false;
            }

            if ((address != null) && isValid)
            {
                isValid = address.AddressFamily == AddressFamily.InterNetworkV6;
            }

            return isValid;
        }
    }

    [Serializable]
    public class ManagerException : Exception
    {
        public ManagerException()
        { }

        public ManagerException(String baseMessage)
            : base(baseMessage)
        {
            baseMessage.GetType();
        }

        public ManagerException(String baseMessage, Exception baseException)
            : base(baseMessage, baseException)
        {
            baseMessage.GetType();
            baseException.GetType();
        }

        protected ManagerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            info.GetType();
            context.GetType();
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
