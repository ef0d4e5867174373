using System;
using System.Net.Sockets;
using System.ServiceModel;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Finds a reachable ELS port and reads the option file through its WCF service.
    /// </summary>
    public static class OptionFileReadHelper
    {
        /// <summary>
        /// Ports 27012 to 27016, inclusive, are probed in ascending order. The first one that
        /// accepts a TCP connection is used.
        /// </summary>
        static int initialPort = 27012;
        static int endPort = 27016;

        /// <summary>
        /// Reads the option file content of an ELS at a given Ipaddress
        /// </summary>
        /// <param name="ELSIpAddress">IpAddress of the ELS</param>
        /// <returns>Option file content</returns>
        public static OptionFileReaderResult ReadOptionFileContent(string ELSIpAddress)
        {
            OptionFileReaderResult objOptionFileReaderResult = new OptionFileReaderResult();

            try
            {
                objOptionFileReaderResult.IsOptionFileReadSuccessful = false;

                //Get the port to use from 27012 to 27016
                int port = GetAvailablePort(initialPort, ELSIpAddress);

                // Port 0 means no port in the range connected in time. The result then keeps
                // IsOptionFileReadSuccessful false and OptionFileContent null.
                if (port != 0)
                {
                    //Connect and read the data
                    objOptionFileReaderResult = ProbeOptionFileReaderPort("http://" + ELSIpAddress + ":" + port.ToString() + "/OptFileReaderService");
                }

                return objOptionFileReaderResult;
            }
            catch (Exception) //please do not remove the catch block this is needed to read license reservations without option file behaviour
            {
                objOptionFileReaderResult.IsOptionFileReadSuccessful = false;
                return objOptionFileReaderResult;
            }
        }

        /// <summary>
        /// Get a port to use starting from startingPort to 27016.
        /// </summary>
        /// <param name="startingPort"></param>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "using block is used, Disposing of object will be taken care by .Net Framework")]
        private static int GetAvailablePort(int startingPort, string ipAddress)
        {
            // Each port gets up to one second to connect. With nothing answering, the scan of five
            // ports can take about five seconds.
            uint seconds = 1;

            for (int i = startingPort; i <= endPort; i++)
            {
                using (TcpClient client = new TcpClient())
                {
                    try
                    {
                        client.ReceiveTimeout = (int)(seconds * 1000);
                        client.SendTimeout = (int)(seconds * 1000);

                        // The timed WaitOne bounds the connect attempt; the receive and send
                        // timeouts do not cover connecting.
                        var result = client.BeginConnect(ipAddress, i, null, null);
                        try
                        {
                            if (result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(seconds), false))
                            {
                                // A refused connection completes too; it throws here.
                                client.EndConnect(result);
                                // Any port that accepts a TCP connection is taken as the service
                                // port. The using block then disposes the probe client.
                                return i;
                            }
                        }
                        catch
                        {
                            client.Close();
                        }

                    }
                    catch    //We should ignore exceptions from wcf.
                    {
                        client.Close();
                    }
                }
            }
            // 0 tells the caller that no port in the range was reachable.
            return 0;
        }

        /// <summary>
        /// Connects to the OptionFileReader ELS WCF service at the specified host and gets its content.
        /// </summary>
        /// <param name="ELSUrl">The ELS OptionFileReader WCF service url.</param>
        /// <returns></returns>
        private static OptionFileReaderResult ProbeOptionFileReaderPort(string ELSUrl)
        {
            // Create a HTTP binding and an endpoint address
            ChannelFactory<WcfOptionfileReaderServiceLibrary.IOptFileReader> channelFactory = null;
            EndpointAddress endpointAddress = null;

            // Uses a basic HTTP binding. The factory is disposed when leaving this block, on both
            // the success and the failure path.
            using (channelFactory = new ChannelFactory<WcfOptionfileReaderServiceLibrary.IOptFileReader>(new BasicHttpBinding()))
            {
                OptionFileReaderResult result = new OptionFileReaderResult();
                try
                {
                    endpointAddress = new EndpointAddress(ELSUrl);
                    // One channel is created for a single ReadOptFile call.
                    string content = channelFactory.CreateChannel(endpointAddress).ReadOptFile();

                    channelFactory.Close();
                    result.IsOptionFileReadSuccessful = true;
                    result.OptionFileContent = content;

                    return result;
                }
                catch (Exception)
                {
                    channelFactory.Close();
                    result.IsOptionFileReadSuccessful = false;
                    // On a failed call the content is an empty string, whereas the no-port path
                    // leaves it null.
                    result.OptionFileContent = "";
                    return result;
                }
            }
        }
    }
}
