/*
 * Describes one display's identity, geometry, display mode and DPI. UpdateMonitorInfo first reads
 * the mode by DeviceName, then the DPI by HMonitor, so both must be set beforehand. Each native
 * query that fails or throws leaves its properties at their earlier values, and exceptions are
 * logged rather than rethrown.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using Common.Interface;
using Serilog;
using static Common.Helpers.Pinvoke.NativeMethods;

namespace Common.Display;

public class DisplayMonitor : IDisplayMonitor, IEquatable<IDisplayMonitor>
{
    public Rectangle Bounds { get; set; }
    public string DeviceId { get; set; }
    public string DeviceName { get; set; }
    public string DisplayName { get; set; }
    public IntPtr HMonitor { get; set; }
    public int Index { get; set; }
    public bool IsPrimary { get; set; }
    public Rectangle WorkingArea { get; set; }
    public bool isStale { get; set; }
    public Size Resolution { get; set; }
    public Point Position { get; set; }
    public int ColorDepth { get; set; }
    public int RefreshRate { get; set; }
    public int DisplayOrientation { get; set; }
    public uint DpiX { get; set; }
    public uint DpiY { get; set; }
    public double ScaleFactor { get; set; }

    public DisplayMonitor(string deviceName)
    {
        DeviceName = deviceName;
    }

    public DisplayMonitor()
    {
    }

    public bool Equals(IDisplayMonitor? other)
    {
        // Identity rests on DeviceId alone, so two instances with different bounds or settings but
        // the same DeviceId compare equal.
        return other != null && other.DeviceId == DeviceId;
    }

    public void UpdateMonitorInfo()
    {
        GetMonitorInfoByDevice();
        GetMonitorDpi();
    }

    private void GetMonitorInfoByDevice()
    {
        try
        {
            var currentSetting = new DEVMODE();
            // Win32 reads dmSize to learn which DEVMODE layout it was given, so it must be set
            // before the call.
            currentSetting.dmSize = (short)Marshal.SizeOf(currentSetting);
            // A false return skips every assignment, keeping the earlier mode values.
            if (EnumDisplaySettings(DeviceName, ENUM_CURRENT_SETTINGS, ref currentSetting))
            {
                Resolution = new Size(currentSetting.dmPelsWidth, currentSetting.dmPelsHeight);
                Position = new Point(currentSetting.dmPositionX, currentSetting.dmPositionY);
                ColorDepth = currentSetting.dmBitsPerPel;
                RefreshRate = currentSetting.dmDisplayFrequency;
                DisplayOrientation = currentSetting.dmDisplayOrientation;
            }
        }
        catch (Exception e)
        {
            Log.Error(e, nameof(GetMonitorInfo));
        }
    }

    private void GetMonitorDpi()
    {
        try
        {
            // A zero handle skips the query, so DpiX, DpiY and ScaleFactor keep their earlier
            // values.
            if (HMonitor == IntPtr.Zero) return;
            // A result of 0 (S_OK) means success.
            if (GetDpiForMonitor(HMonitor, MonitorDpiType.EffectiveDpi, out var dpiX, out var dpiY) == 0)
            {
                DpiX = dpiX;
                DpiY = dpiY;
                // 96 DPI counts as 100% scaling, so 144 DPI gives 1.5. Only the horizontal DPI is
                // used.
                ScaleFactor = dpiX / 96.0;
            }
        }
        catch (Exception e)
        {
            Log.Error(e, nameof(GetMonitorDpi));
        }
    }
}
