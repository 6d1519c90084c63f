using System.Drawing;

namespace WallpaperRender.Helpers;

public static class DisplayHelper
{
    /// <summary>
    /// True when a display with this device name and these bounds is attached now.
    /// </summary>
    public static bool IsValidDevice(string deviceName, Rectangle bounds)
    {
        return System.Windows.Forms.Screen.AllScreens.Any(s => s.DeviceName == deviceName && s.Bounds == bounds);
    }
}
