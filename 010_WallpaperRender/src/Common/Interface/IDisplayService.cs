using System.Drawing;
using Common.Models;

namespace Common.Interface;

/// <summary>
/// The displays of this machine and their changes.
/// </summary>
public interface IDisplayService
{
    List<IDisplayMonitor> DisplayMonitors { get; }

    IDisplayMonitor PrimaryDisplayMonitor { get; }

    /// <summary>Bounds of the whole virtual screen (all displays).</summary>
    Rectangle VirtualScreenBounds { get; }

    event EventHandler<DisplayChangedArgs> DisplayUpdated;

    event EventHandler TaskbarUpdated;

    bool IsMultiScreen();

    IDisplayMonitor GetDisplayMonitorFromPoint(Point point);

    int GetWindowWidth();

    int GetWindowHeight();
}
