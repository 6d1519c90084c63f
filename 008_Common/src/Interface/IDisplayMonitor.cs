using System.Drawing;

namespace Common.Interface;

/// <summary>
/// One display: identity, bounds and DPI.
/// </summary>
public interface IDisplayMonitor
{
    Rectangle Bounds { get; set; }
    string DeviceId { get; set; }
    string DeviceName { get; set; }
    string DisplayName { get; set; }
    IntPtr HMonitor { get; set; }
    int Index { get; set; }
    bool IsPrimary { get; set; }
    Rectangle WorkingArea { get; set; }
    Size Resolution { get; set; }
    Point Position { get; set; }
    uint DpiX { get; set; }
    uint DpiY { get; set; }
    double ScaleFactor { get; set; }

    /// <summary>
    /// The name the render part reads for IsPrimary.
    /// </summary>
    bool PrimaryScreen => IsPrimary;

    /// <summary>
    /// The name the render part reads for the display's Index.
    /// </summary>
    int WindowNo => Index;
}
