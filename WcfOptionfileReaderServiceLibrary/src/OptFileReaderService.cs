/*
 * Implements the contract by reading a fixed options file under ProgramData on the drive holding
 * the entry assembly and returning its whole text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace WcfOptionfileReaderServiceLibrary
{
    public class OptFileReaderService : IOptFileReader
    {
        public string ReadOptFile()
        {
            // GetPathRoot of C:\svc\host.exe gives C:\, so the concatenation yields
            // C:\ProgramData\... without an extra separator.
            using (StreamReader sr = new StreamReader(System.IO.Path.GetPathRoot(Assembly.GetEntryAssembly().Location) + "ProgramData\\JaldeMex\\Floating License Manager\\FLEXnet Publisher License Server Manager\\licenses\\schneide\\schneide.opt"))
            {
                return sr.ReadToEnd();
            }
        }
    }
}
