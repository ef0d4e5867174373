using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// The layout must match the native WINTRUST_FILE_INFO. Unicode makes the path marshal as a
    /// wide string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WINTRUST_FILE_INFO : IDisposable
    {
        public uint cbStruct;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;

        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            // cbStruct must hold this struct's size, which WinVerifyTrust checks.
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            pcwszFilePath = fileName;

            // Guid.Empty means no known subject, and the subject type is then determined from the
            // file.
            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            }
            else
            {
                pgKnownSubject = IntPtr.Zero;
            }
            hFile = IntPtr.Zero;
        }

        /// <summary>
        /// As a struct, copies share pgKnownSubject, so dispose only one copy.
        /// </summary>
        public void Dispose()
        {
            if (pgKnownSubject != IntPtr.Zero)
            {
                Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
                Marshal.FreeHGlobal(pgKnownSubject);
            }
        }
    }
    /// <summary>
    /// Represents an unmanaged pointer
    /// </summary>
    /// <remarks>This class implements the IDisposable interface, using the
    /// standard dispose pattern</remarks>
    internal sealed class UnmanagedPointer : IDisposable
    {
        private IntPtr m_ptr;
        private AllocMethod m_meth;
        internal UnmanagedPointer(IntPtr ptr, AllocMethod method)
        {
            m_meth = method;
            m_ptr = ptr;
        }
        ~UnmanagedPointer()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            // The free call must match how m_ptr was allocated.
            if (m_ptr != IntPtr.Zero)
            {
                if (m_meth == AllocMethod.HGlobal)
                {
                    Marshal.FreeHGlobal(m_ptr);
                }
                else if (m_meth == AllocMethod.CoTaskMem)
                {
                    Marshal.FreeCoTaskMem(m_ptr);
                }
                // Zeroing the pointer makes a repeated Dispose a no-op.
                m_ptr = IntPtr.Zero;
            }
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The raw pointer stays valid only until this object is disposed.
        /// </summary>
        public static implicit operator IntPtr(UnmanagedPointer ptr)
        {
            return ptr.m_ptr;
        }
    }

    /// <summary>
    /// Verify Signed File
    /// </summary>
    public class VerifySignedFile
    {
        /// <summary>
        /// Verify whether the file signed is valid
        /// </summary>
        /// <param name="fileName">Name of the file</param>
        /// <param name="skipRevokeCheck">Whether to skip certificate Revocation check</param>
        /// <returns>returns error code</returns>
        private static uint WinVerifyTrust(string fileName, bool skipRevokeCheck)
        {
            // WINTRUST_ACTION_GENERIC_VERIFY_V2, the Authenticode verification policy.
            Guid wintrustActionGenericVerifyV2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {
                WINTRUST_DATA data = new WINTRUST_DATA(fileInfo);

                if (skipRevokeCheck == true)
                {
                    data.fdwRevocationChecks = RevocationCheckFlags.None;
                    // Offline mode skips revocation checks and allows URL retrieval from cache
                    // only.
                    data.dwProvFlags |= TrustProviderFlags.CacheOnlyUrlRetrieval;
                }

                IntPtr pGuid = guidPtr;
                IntPtr pData = wvtDataPtr;
                Marshal.StructureToPtr(wintrustActionGenericVerifyV2, pGuid, true);
                // The struct is copied at this point, so all flag changes must be made before this
                // call.
                Marshal.StructureToPtr(data, pData, true);
                // 0 means the file is signed and trusted. Any other value is an error code.
                uint result = NativeMethods.WinVerifyTrust(IntPtr.Zero, pGuid, pData);
                return result;
            }
        }

        /// <summary>
        /// To get the trust result for the module
        /// </summary>
        /// <param name="filename">Full path of the dll/file</param>
        /// <param name="isConnected">true if the module can be connected to network else false"</param>
        /// <returns>returns the TrustResult</returns>
        public static TrustResults GetTrustResult(String filename, Boolean isConnected)
        {
            bool skipCertificateRevocationCheck = !isConnected;
            // Codes not listed in TrustResults become unnamed enum values.
            TrustResults result = (TrustResults)WinVerifyTrust(filename, skipCertificateRevocationCheck);
            return result;
        }

        /// <summary>
        /// To get the X509 Certificate for the given file
        /// </summary>
        /// <param name="filename">Full path of the dll/file</param>
        /// <returns>returns the X509 Certificate</returns>
        public static X509Certificate2 GetX509Certificate(String filename)
        {
            // Throws CryptographicException for an unsigned file. It only reads the signer
            // certificate and checks no trust, so use GetTrustResult for that.
            X509Certificate x509Cert = X509Certificate.CreateFromSignedFile(filename);
            X509Certificate2 x509Cert2 = new X509Certificate2(x509Cert);
            return x509Cert2;
        }
    }
}
