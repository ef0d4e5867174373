using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;


namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    ///     Encapsulate an access to the LM BRICK
    /// </summary>
    internal static class CommonBrickWrapperInternal
    {
        #region Nested Enums

        /// <summary>
        ///
        ///  Reference NET API.
        ///  Only applies to HKLM
        ///
        /// </summary>
        internal enum RegSam
        {
            QueryValue = 0x0001,

            SetValue = 0x0002,

            CreateSubKey = 0x0004,

            EnumerateSubKeys = 0x0008,

            Notify = 0x0010,

            CreateLink = 0x0020,

            /// <summary>
            /// KEY_WOW64_32KEY: open the 32-bit registry view even from a 64-bit process.
            /// </summary>
            Wow6432Key = 0x0200,

            /// <summary>
            /// KEY_WOW64_64KEY: open the 64-bit registry view.
            /// </summary>
            Wow6464Key = 0x0100,

            /// <summary>
            /// Mask covering both view flags.
            /// </summary>
            Wow64Res = 0x0300,

            Read = 0x00020019,

            Write = 0x00020006,

            /// <summary>
            /// Same value as Read, as in the Windows headers.
            /// </summary>
            Execute = 0x00020019, 

            AllAccess = 0x000f003f
        }

        #endregion

        #region Nested Types

        /// <summary>
        ///     objects
        /// </summary>
        internal static class NativeMethods
        {
            #region Methods

            /// <summary>
            /// Returns a Win32 error code, where 0 means success.
            /// </summary>
            [DllImport("Advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
            internal static extern int RegOpenKeyEx(UIntPtr hKey, string lpSubKey, uint ulOptions,
                                                    int samDesired, out int phkResult);

            [DllImport("Advapi32.dll", EntryPoint = "RegCloseKey", CharSet = CharSet.Unicode)]
            internal static extern int RegCloseKey(int hKey);

            /// <summary>
            /// lpcbData gives the buffer size in bytes on input and the number of bytes written on
            /// output.
            /// </summary>
            [DllImport("Advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Unicode)]
            internal static extern int RegQueryValueEx(int hKey, string lpValueName, int lpReserved,
                                                       ref uint lpType, StringBuilder lpData, ref uint lpcbData);
            #endregion

        }

        #endregion

        #region Constants

        /// <summary>
        /// Predefined HKEY_LOCAL_MACHINE handle value.
        /// </summary>
        internal static UIntPtr HkeyLocalMachine = new UIntPtr(0x80000002u);

        #endregion
        #region Methods

        #region Registry Access
        

        /// <summary>
        /// Optimisation of the function below which finds a string value in the HKEY hive.
        /// </summary>
        /// <param name="registryPath">The registry path in the hive.</param>
        /// <param name="registryField">The registry field to look for.</param>
        /// <param name="registryValue">The value of the registry field.</param>
        /// <param name="regsam">which hive, default to 32-bit</param>
        /// <returns>Whether the registry value exists in the registry</returns>
        internal static bool sGetStringValueFromRegistry(string registryPath, string registryField, 
                                                         out string registryValue, 
                                                         RegSam regsam = RegSam.Wow6432Key)
        {
            // This overload always reads HKEY_LOCAL_MACHINE.
            return sGetStringValueFromRegistry(registryPath, registryField, out registryValue, Registry.LocalMachine, regsam);
        }

        /// <summary>
        ///     This function looks for a string value in the Hkey hive
        /// </summary>
        /// <param name="registryPath">
        ///     The registry path in the hive
        /// </param>
        /// <param name="registryField">
        ///     The registry field to look for
        /// </param>
        /// <param name="registryValue">
        ///     The value of the registry field
        /// </param>
        /// <param name="keyType">User argument to Registry.CurrentUser or Registry.LocalMachine, 
        ///     needed if user passes other types of Registry
        /// </param>
        /// <param name="regsam">which hive, default to 32-bit</param>
        /// <returns>Whether the registry value exists in the registry</returns>
        internal static bool sGetStringValueFromRegistry(string registryPath, string registryField, 
                                                         out string registryValue, 
                                                         RegistryKey keyType, 
                                                         RegSam regsam = RegSam.Wow6432Key)
        {
            var fReturnValue = false;
            // On a miss, the managed path leaves this as "", but the native path sets it to null.
            // Check the return value, not the string.
            registryValue = "";
            // The native call is used only by a 64-bit process asking for the 32-bit HKLM view.
            // Every other case reads the process's own view through RegistryKey, so regsam has no
            // effect there.
            if (IntPtr.Size == 8 && keyType == Registry.LocalMachine && regsam == RegSam.Wow6432Key)
            {
                registryValue = GetHklmRegKey32(registryPath, registryField);
                if (registryValue != null) fReturnValue = true;
            }
            else
            {
                RegistryKey foundKey = keyType.OpenSubKey(registryPath, false);
                if (foundKey != null)
                {
                    object registryValueObj = null;
                    // Values that are not strings are converted with ToString, so a DWORD comes
                    // back as its decimal text.
                    registryValueObj = foundKey.GetValue(registryField);
                    if (registryValueObj != null)
                    {
                        registryValue = registryValueObj.ToString();
                        fReturnValue = true;
                    }
                    foundKey.Dispose();
                }
            }
            return fReturnValue;
        }


        #endregion


        #region Logging

        internal static bool writeWindowsEventLogEntry(string eventLogEntry)
        {
            return writeWindowsEventLogEntry(eventLogEntry, EventLogEntryType.Information);
        }
        internal static bool writeWindowsEventLogEntry(string eventLogEntry, EventLogEntryType eventType)
        {
            var fReturnValue = false;
            var registryValue = "";

            bool fRegRead;
            bool fLogEntryExists;
            // The event log is written only when EventMessageFile can be read from the 32-bit HKLM
            // view. Otherwise the method returns false.
            if (sGetStringValueFromRegistry(@"SYSTEM\CurrentControlSet\services\eventlog\Application\SE_LM_BRICK", "EventMessageFile", out registryValue, RegSam.Wow6432Key))
            {
                fRegRead = true;
            }
            else
            {
                fRegRead = false;
            }

            if (fRegRead)
            {
                try
                {
                    // Entries go to the "FLM_UI" source, which is never created here. SourceExists
                    // can throw SecurityException without sufficient rights. That exception and
                    // the others below make the method return false rather than throw.
                    fLogEntryExists = EventLog.SourceExists("FLM_UI") ;
                    if (fLogEntryExists)
                    {
                        using (EventLog eventLog = new EventLog())
                        {
                            eventLog.Source = "FLM_UI";
                            eventLog.WriteEntry(eventLogEntry, eventType);
                        }
                        fReturnValue = true;
                    }
                }
                catch (System.Security.SecurityException)
                {
                    fReturnValue = false;
                }
                catch (System.ArgumentException)
                {
                    fReturnValue = false;
                }
                catch (System.InvalidOperationException)
                {
                    fReturnValue = false;
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    fReturnValue = false;
                }

            }
            return fReturnValue;
        }


        #endregion

        /// <summary>
        ///     This method reads a string value from the hklm hive 32 bit or 64 bit depending on
        ///     the argument
        /// </summary>
        /// <param name="inKeyName">
        ///     String specifying the full key name
        /// </param>
        /// <param name="inPropertyName">
        ///     Specify the name of the property or value to be read
        /// </param>
        /// <returns>
        ///     The string value of the key property
        /// </returns>
        internal static string GetHklmRegKey32(string inKeyName, string inPropertyName)
        {
            // Always reads the 32-bit HKLM view.
            return GetHklmRegKey64(inKeyName, RegSam.Wow6432Key, inPropertyName);
        }

        /// <summary>
        ///     This method reads the specified key and property from the registry
        /// </summary>
        /// <param name="inKeyName">
        ///     Specifies the key name
        /// </param>
        /// <param name="inPropertyName">
        ///     Specifies the property within the specified key
        /// </param>
        /// <param name="in32Or64Key">
        ///     Whether to read the 32 bit portion of the registry or the 64 bit portion
        /// </param>
        /// <returns>
        ///     String containing the value of the specifed key property
        ///     Null is returned in the case that the value is not found in the key
        /// </returns>
        internal static string GetHklmRegKey64(string inKeyName, RegSam in32Or64Key, string inPropertyName)
        {
            int hHandle = 0;

            var retCode = 0;
            try
            {
                // Requests query rights only, combined with the chosen registry view flag.
                retCode = NativeMethods.RegOpenKeyEx(HkeyLocalMachine, inKeyName, 0, (int) (RegSam.QueryValue | in32Or64Key),
                                              out hHandle);
                if (retCode != 0)//ERROR_SUCCESS
                {
                    return null;
                }

                uint type = 0;
                // The size is in bytes, while the StringBuilder capacity is 1024 chars. Values
                // over 1024 bytes, about 511 characters plus the terminator, make the query fail
                // and return null.
                uint size = 1024;
                var sb = new StringBuilder(1024);

                // The value type is not checked, so the data of any type is read into the builder.
                retCode = NativeMethods.RegQueryValueEx(hHandle, inPropertyName, 0, ref type, sb, ref size);
                if (retCode != 0)//ERROR_SUCCESS
                {
                    return null;
                }

                return sb.ToString();
            }
            finally
            {
                // hHandle stays 0 when the open fails, so only a key that was actually opened is
                // closed.
                if (hHandle != 0)
                {
                    retCode = NativeMethods.RegCloseKey(hHandle);
                }
            }
        }

        #endregion

    }//END CommonBrickWrapperInternal
} //END JaldeMex.LicenseManager.Utility
