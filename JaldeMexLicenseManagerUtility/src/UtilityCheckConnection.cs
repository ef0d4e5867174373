/*
 * Tells whether the FNO server named by the brick wrapper answers at all. It reads the address and
 * timeout from a short-lived wrapper, logs the attempt and sends one request. Any HTTP response
 * counts as reachable, including an error status.
 */
using System;
using System.Net;

namespace JaldeMex.LicenseManager.Utility
{
    public static class UtilityCheckConnection
    {
        /// <summary>
        /// True when the brick's FNO server answers HTTP within the connectivity timeout.
        /// </summary>
        public static bool CheckForInternetConnection(bool isFirstRequest)
        {
            string fnoServer;
            int timeout;
            using (BrickWrapperInterface brickWrapper = new BrickWrapperInterface(ToolLanguage.English))
            {
                fnoServer = brickWrapper.FnoServerUri;
                timeout = brickWrapper.CheckConnectivityTimeout;
            }
            Program.CreateProgressLog("Checking connection to " + fnoServer, "INF");
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fnoServer);
                // The wrapper gives seconds and HttpWebRequest takes milliseconds, so a timeout of
                // 10 becomes 10000.
                request.Timeout = timeout * 1000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException exception)
            {
                // An HTTP error status is an answer too.
                return exception.Response != null;
            }
            catch (Exception)
            {
                // Any other failure, such as an address that is not a valid URI, counts as not
                // reachable.
                return false;
            }
        }
    }
}
