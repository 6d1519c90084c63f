/*
 * Declares the user32 and kernel32 P/Invoke signatures used for finding, enumerating, messaging,
 * showing and reparenting windows and for session checks, together with the callback delegate,
 * rectangle layout and constants they take. SessionOf wraps the process-to-session lookup in a
 * single value.
 */
using System.Runtime.InteropServices;

namespace WallpaperRender.Services;

/// <summary>
/// user32/kernel32 calls of the WorkerW discovery that NativeMethods does not carry.
/// </summary>
internal static class WorkerWNative
{
    /// <summary>
    /// Callback for EnumWindows; returning false stops the enumeration early.
    /// </summary>
    public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    /// <summary>
    /// Sequential layout keeps the four ints in the Left, Top, Right, Bottom order that
    /// GetWindowRect fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public const uint SMTO_NORMAL = 0x0000;
    public const int SM_REMOTESESSION = 0x1000;
    public const int SW_SHOW = 5;

    /// <summary>
    /// SetLastError lets callers read the Win32 error code after a zero handle is returned.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern IntPtr FindWindow(string className, string windowName);

    /// <summary>
    /// The timeout is in milliseconds; a zero return means the message failed or timed out.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, uint flags, uint timeout, out IntPtr result);

    [DllImport("user32.dll")]
    public static extern bool EnumWindows(EnumWindowsProc callback, IntPtr lParam);

    [DllImport("user32.dll")]
    public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int processId);

    [DllImport("kernel32.dll")]
    public static extern bool ProcessIdToSessionId(int processId, out int sessionId);

    [DllImport("user32.dll")]
    public static extern bool IsWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern bool IsWindowVisible(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

    [DllImport("user32.dll", SetLastError = true)]
    public static extern IntPtr SetParent(IntPtr child, IntPtr parent);

    [DllImport("user32.dll")]
    public static extern int GetSystemMetrics(int index);

    [DllImport("user32.dll")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    public static extern bool ShowWindow(IntPtr hWnd, int cmd);

    /// <summary>
    /// Returns -1 when the lookup fails, so a failure is not mistaken for session 0.
    /// </summary>
    public static int SessionOf(int processId) => ProcessIdToSessionId(processId, out var session) ? session : -1;
}
