using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ElbeLix.Popups;

/// <summary>
/// Screen helpers for the popups: PrimaryWorkingArea() is the working area of the primary screen,
/// DpiScaleAt(x, y) the DPI scale (1 = 96 dpi) of the monitor holding a screen point.
/// </summary>
internal static class PopupScreen
{
    private const int MonitorDefaultToNearest = 2;

    private const int MdtEffectiveDpi = 0;

    public static Rectangle PrimaryWorkingArea()
    {
        return Screen.PrimaryScreen?.WorkingArea ?? Rectangle.Empty;
    }

    public static float DpiScaleAt(int x, int y)
    {
        try
        {
            var monitor = MonitorFromPoint(new NativePoint { x = x, y = y }, MonitorDefaultToNearest);
            if (GetDpiForMonitor(monitor, MdtEffectiveDpi, out var dpiX, out _) == 0)
            {
                return dpiX / 96f;
            }
        }
        catch (Exception)
        {
            // shcore.dll is missing before Windows 8.1; the system DPI is used instead.
        }
        return DpiScaling.ScaleLength(1f);
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativePoint
    {
        public int x;
        public int y;
    }

    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromPoint(NativePoint pt, int dwFlags);

    [DllImport("shcore.dll")]
    private static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);
}
