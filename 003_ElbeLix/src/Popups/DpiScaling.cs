using System;
using System.Drawing;

namespace ElbeLix.Popups;

/// <summary>
/// DPI scaling of popup sizes by the system DPI: ScalePixels(int) for pixel sizes,
/// ScaleLength(float) for font and line sizes. 96 dpi is scale 1.
/// </summary>
internal static class DpiScaling
{
    private static float? _scale;

    private static float Scale
    {
        get
        {
            if (_scale == null)
            {
                try
                {
                    using var graphics = Graphics.FromHwnd(IntPtr.Zero);
                    _scale = graphics.DpiX / 96f;
                }
                catch (Exception)
                {
                    _scale = 1f;
                }
            }
            return _scale.Value;
        }
    }

    public static int ScalePixels(int value)
    {
        return (int)Math.Round(value * Scale);
    }

    public static float ScaleLength(float value)
    {
        return value * Scale;
    }
}
