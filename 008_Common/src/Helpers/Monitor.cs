using System.Drawing;
using System.Runtime.InteropServices;
using Common.Helpers.Pinvoke;

namespace Common.Helpers;

/// <summary>
/// A display monitor (its handle and work area) as the windows place themselves: every attached
/// monitor, or the one showing a window. Two instances of the same monitor compare equal.
/// </summary>
public sealed record Monitor(IntPtr Handle, Rectangle WorkingArea)
{
    public enum MonitorFromWindowFlags : uint
    {
        MONITOR_DEFAULTTONULL = 0,
        MONITOR_DEFAULTTOPRIMARY = 1,
        MONITOR_DEFAULTTONEAREST = 2,
    }

    private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr data);

    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr data);

    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromWindow(IntPtr hwnd, MonitorFromWindowFlags flags);

    public static IEnumerable<Monitor> All
    {
        get
        {
            var monitors = new List<Monitor>();
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (hMonitor, _, _, _) =>
            {
                var monitor = FromHandle(hMonitor);
                if (monitor != null)
                {
                    monitors.Add(monitor);
                }
                return true;
            }, IntPtr.Zero);
            return monitors;
        }
    }

    /// <summary>
    /// The monitor showing the window; null when none does and flags is MONITOR_DEFAULTTONULL.
    /// </summary>
    public static Monitor? FromWindow(IntPtr hwnd, MonitorFromWindowFlags flags = MonitorFromWindowFlags.MONITOR_DEFAULTTONEAREST)
    {
        return FromHandle(MonitorFromWindow(hwnd, flags));
    }

    private static Monitor? FromHandle(IntPtr hMonitor)
    {
        var info = new NativeMethods.MONITORINFOEX { cbSize = Marshal.SizeOf<NativeMethods.MONITORINFOEX>() };
        if (hMonitor == IntPtr.Zero || !NativeMethods.GetMonitorInfo(hMonitor, ref info))
        {
            return null;
        }
        var work = info.rcWork;
        return new Monitor(hMonitor, Rectangle.FromLTRB(work.Left, work.Top, work.Right, work.Bottom));
    }
}
