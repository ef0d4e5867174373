/*
 * Declares what managed code needs to call WinVerifyTrust on a single file: the result codes, the
 * provider and revocation flags, the WINTRUST_DATA layout and the P/Invoke entry point. The
 * WINTRUST_DATA constructor copies a WINTRUST_FILE_INFO into unmanaged memory and points pFile at
 * it. That block must be freed with Marshal.FreeHGlobal once the call is done.
 */
using System;
using System.Runtime.InteropServices;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// The documented results of WinVerifyTrust.
    /// </summary>
    public enum TrustResults : uint
    {
        Success = 0,
        ProviderUnknown = 0x800B0001,
        ActionUnknown = 0x800B0002,
        SubjectFormUnknown = 0x800B0003,
        SubjectNotTrusted = 0x800B0004,
        NoSignature = 0x800B0100,
        SubjectExplicitlyDistrusted = 0x800B0111,
        BadDigest = 0x80096010,
        CertificateExpired = 0x800B0101,
        CertificateRevoked = 0x800B010C
    }

    /// <summary>
    /// Values combine bitwise; for example, RevocationCheckChain | CacheOnlyUrlRetrieval gives
    /// 0x1040.
    /// </summary>
    [Flags]
    internal enum TrustProviderFlags : uint
    {
        None = 0,
        RevocationCheckChain = 0x40,
        CacheOnlyUrlRetrieval = 0x1000
    }

    internal enum RevocationCheckFlags : uint
    {
        None = 0,
        WholeChain = 1
    }

    /// <summary>
    /// Sequential layout keeps the fields in the order declared here, and that order must match the
    /// native WINTRUST_DATA field for field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WINTRUST_DATA
    {
        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public RevocationCheckFlags fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public TrustProviderFlags dwProvFlags;
        public uint dwUIContext;

        /// <summary>
        /// Verifies one file without user interface, checking the whole chain for revocation.
        /// </summary>
        public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
        {
            // cbStruct carries the marshalled size of this struct, not its managed size.
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            pPolicyCallbackData = IntPtr.Zero;
            pSIPClientData = IntPtr.Zero;
            dwUIChoice = 2; // no user interface
            fdwRevocationChecks = RevocationCheckFlags.WholeChain;
            dwUnionChoice = 1; // a file
            pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            // fDeleteOld is false because pFile was just allocated and holds no earlier structure
            // to release.
            Marshal.StructureToPtr(fileInfo, pFile, false);
            dwStateAction = 0;
            hWVTStateData = IntPtr.Zero;
            pwszURLReference = IntPtr.Zero;
            dwProvFlags = TrustProviderFlags.RevocationCheckChain;
            dwUIContext = 0;
        }
    }

    internal static class NativeMethods
    {
        /// <summary>
        /// The result comes back directly as the return value rather than through the last Win32
        /// error, so SetLastError is off. Compare it with TrustResults, where 0 is Success.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        internal static extern uint WinVerifyTrust(IntPtr hwnd, IntPtr pgActionID, IntPtr pWVTData);
    }
}
