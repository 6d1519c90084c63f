using System.Runtime.InteropServices;

namespace Common.Helpers.Pinvoke;

/// <summary>
/// Win32 declarations shared by every part; this file holds the thread calls the log enricher
/// uses, kept apart so that a part linking the log helper needs no other declaration.
/// </summary>
public static partial class NativeMethods
{
    [DllImport("kernel32.dll")]
    public static extern uint GetCurrentThreadId();
}
