/*
 * Starts the option file reader service host as a separate mono process on a loopback port and
 * writes a known options file at the path the host reads. It then calls the service through a WCF
 * basic HTTP channel and expects the exact file text back. After deleting the file, it expects the
 * next call on the same channel to fault. The host process lives only for the using block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using WcfOptionfileReaderServiceLibrary;
using Xunit;

namespace LicenseManager.Tests
{
    /// <summary>
    /// Runs the option file service host as its own process, as on the licence server's machine.
    /// </summary>
    public sealed class OptionFileHost : IDisposable
    {
        /// <summary>The options file the service reads under Mono with MONO_IOMAP=all.</summary>
        public static readonly string OptionsFile = "/ProgramData/JaldeMex/Floating License Manager/FLEXnet Publisher License Server Manager/licenses/schneide/schneide.opt";

        private readonly Process process;

        public OptionFileHost(int port)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "OptFileReaderServiceHost.exe 127.0.0.1 " + port) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            process = Process.Start(start);
            // Blocks until the host prints its first line, so the first call does not reach the
            // port before the host is listening.
            process.StandardOutput.ReadLine(); // "listening on ..."
        }

        public void Dispose()
        {
            // Waiting for exit after the kill means the process has ended before the next test
            // starts a host on the same port.
            process.Kill();
            process.WaitForExit();
        }
    }

    public class OptionFileServiceTests
    {
        [Fact]
        public void ServiceReturnsTheWholeOptionsFileAndFaultsWhenItIsMissing()
        {
            // Creates the whole folder chain first, since WriteAllText does not create missing
            // folders.
            Directory.CreateDirectory(Path.GetDirectoryName(OptionFileHost.OptionsFile));
            File.WriteAllText(OptionFileHost.OptionsFile, "INCLUDE feature1 USER alice\nMAX 2 feature2 USER bob\n");
            using (new OptionFileHost(27101))
            using (ChannelFactory<IOptFileReader> factory = new ChannelFactory<IOptFileReader>(new BasicHttpBinding()))
            {
                // The port must match the one passed to OptionFileHost.
                IOptFileReader reader = factory.CreateChannel(new EndpointAddress("http://127.0.0.1:27101/OptFileReaderService"));
                Assert.Equal("INCLUDE feature1 USER alice\nMAX 2 feature2 USER bob\n", reader.ReadOptFile());

                // The same channel is reused, so the fault can only come from the service failing
                // to read the now-missing file on this second call.
                File.Delete(OptionFileHost.OptionsFile);
                Assert.Throws<FaultException>(() => reader.ReadOptFile());
            }
        }
    }
}
