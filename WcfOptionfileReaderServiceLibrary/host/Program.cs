/*
 * Hosts OptFileReaderService over plain HTTP from the console. Open builds and opens a ServiceHost
 * with one BasicHttpBinding endpoint, and Main keeps that host open until Ctrl+C.
 */
using System;
using System.ServiceModel;
using System.Threading;

namespace WcfOptionfileReaderServiceLibrary
{
    /// <summary>
    /// Hosts OptFileReaderService on the licence server's machine until it is stopped.
    /// Usage: OptFileReaderServiceHost [host] [port]; defaults: every address, port 27012.
    /// </summary>
    public static class Program
    {
        public static ServiceHost Open(string host, int port)
        {
            ServiceHost serviceHost = new ServiceHost(typeof(OptFileReaderService));
            serviceHost.AddServiceEndpoint(typeof(IOptFileReader), new BasicHttpBinding(), "http://" + host + ":" + port + "/OptFileReaderService");
            serviceHost.Open();
            return serviceHost;
        }

        public static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "0.0.0.0";
            // A port argument that is not a number makes int.Parse throw before any host is
            // opened.
            int port = args.Length > 1 ? int.Parse(args[1]) : 27012;
            using (ServiceHost serviceHost = Open(host, port))
            {
                Console.WriteLine("OptFileReaderService listening on http://{0}:{1}/OptFileReaderService", host, port);
                ManualResetEvent stop = new ManualResetEvent(false);
                // Setting e.Cancel stops Ctrl+C from ending the process at once. The wait then
                // ends, and leaving the using block disposes the host, which closes it.
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
