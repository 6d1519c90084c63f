using Serilog;

namespace WallpaperRender.Agent;

/// <summary>
/// Passes on events of the wallpaper timeline. The choose-screen dialog reports here that the
/// display configuration (selected display, arrangement) has changed; listeners subscribe to
/// <see cref="DisplayConfigChanged"/>.
/// </summary>
public static class TimelineEventAgent
{
    public static event EventHandler DisplayConfigChanged;

    public static void OnDisplayConfigChanged()
    {
        Log.Information("[TimelineEventAgent] display configuration changed");
        DisplayConfigChanged?.Invoke(null, EventArgs.Empty);
    }
}
