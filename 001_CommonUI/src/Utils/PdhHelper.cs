/*
 * Declares the subset of the Windows performance data helper API the monitors call, with pdh.dll
 * status codes, formats and the double-valued result struct. The usual order is open a query, add
 * counters to it (with wildcard paths expanded first), collect, then read formatted values, and
 * close the query at the end. Every function returns a PDH status code, and 0 means success.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.UI.Utils
{
    /// <summary>
    /// pdh.dll (performance data helper) declarations used by the monitors. Windows only.
    /// </summary>
    internal static class PdhHelper
    {
        public const uint PDH_CSTATUS_VALID_DATA = 0x00000000;
        public const uint PDH_CSTATUS_NEW_DATA = 0x00000001;
        /// <summary>
        /// PdhExpandCounterPath returns this when the buffer is too small, after writing the needed
        /// length in characters to pcchPathListLength. A caller can ask once to get the size,
        /// allocate, and then call again.
        /// </summary>
        public const uint PDH_MORE_DATA = 0x800007D2;
        public const uint PDH_FMT_DOUBLE = 0x00000200;

        public enum PdhFmt : uint
        {
            PDH_FMT_LONG = 0x00000100,
            PDH_FMT_DOUBLE = 0x00000200,
            PDH_FMT_LARGE = 0x00000400,
        }

        /// <summary>
        /// Sequential layout places DoubleValue at offset 8, after CStatus and four bytes of
        /// padding. That matches the native status-plus-union layout for a double result.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PDH_FMT_COUNTERVALUE_DOUBLE
        {
            /// <summary>
            /// Holds PDH_CSTATUS_VALID_DATA or PDH_CSTATUS_NEW_DATA when the value can be used.
            /// </summary>
            public uint CStatus;
            public double DoubleValue;
        }

        [DllImport("pdh.dll", EntryPoint = "PdhOpenQueryW", CharSet = CharSet.Unicode)]
        public static extern uint PdhOpenQuery(string szDataSource, IntPtr dwUserData, out IntPtr phQuery);

        [DllImport("pdh.dll", EntryPoint = "PdhAddCounterW", CharSet = CharSet.Unicode)]
        public static extern uint PdhAddCounter(IntPtr hQuery, string szFullCounterPath, IntPtr dwUserData, out IntPtr phCounter);

        [DllImport("pdh.dll")]
        public static extern uint PdhCollectQueryData(IntPtr hQuery);

        /// <summary>
        /// The output is a multi-string: the paths are separated by null characters and the list
        /// ends with an extra null character.
        /// </summary>
        [DllImport("pdh.dll", EntryPoint = "PdhExpandCounterPathW", CharSet = CharSet.Unicode)]
        public static extern uint PdhExpandCounterPath(string szWildCardPath, [Out] char[] mszExpandedPathList, ref uint pcchPathListLength);

        [DllImport("pdh.dll")]
        public static extern uint PdhGetFormattedCounterValue(IntPtr hCounter, uint dwFormat, ref uint lpdwType, out PDH_FMT_COUNTERVALUE_DOUBLE pValue);

        [DllImport("pdh.dll")]
        public static extern uint PdhCloseQuery(IntPtr hQuery);
    }
}
