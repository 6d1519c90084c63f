/*
 * P/Invoke binding to the WindowsAppRuntime_EnsureIsLoaded export that returns its int result
 * unchanged; ExactSpelling stops the runtime from probing A- or W-suffixed names.
 */
using System.Runtime.InteropServices;

namespace Interop
{
    internal static class WindowsAppRuntime
    {
        [DllImport("Microsoft.WindowsAppRuntime.dll", EntryPoint = "WindowsAppRuntime_EnsureIsLoaded", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int EnsureIsLoaded();
    }
}
