/*
 * Declares the advapi32 registry calls for setting a value, querying a key's counts and sizes, and
 * closing a key, all on a raw UIntPtr key handle. It also declares the return code that their int
 * results are compared against.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace VersaPadSetupCustomAction
{
    /// <summary>
    /// Return codes of the Windows registry functions.
    /// </summary>
    public enum RetCode
    {
        /// <summary>
        /// These registry functions return zero on success and a Win32 error code otherwise.
        /// </summary>
        ERROR_SUCCESS = 0
    }

    /// <summary>
    /// The registry functions of advapi32.
    /// </summary>
    public static class RegistryInterop
    {
        [DllImport("advapi32.dll")]
        public static extern int RegSetValueEx(UIntPtr hKey, string lpValueName, int Reserved, RegistryValueKind dwType, IntPtr lpData, int cbData);

        [DllImport("advapi32.dll")]
        public static extern int RegQueryInfoKey(UIntPtr hKey, out StringBuilder lpClass, ref uint lpcchClass, IntPtr lpReserved, out uint lpcSubKeys, out uint lpcbMaxSubKeyLen, out uint lpcbMaxClassLen, out uint lpcValues, out uint lpcbMaxValueNameLen, out uint lpcbMaxValueLen, out uint lpcbSecurityDescriptor, IntPtr lpftLastWriteTime);

        [DllImport("advapi32.dll")]
        public static extern int RegCloseKey(UIntPtr hKey);
    }
}
