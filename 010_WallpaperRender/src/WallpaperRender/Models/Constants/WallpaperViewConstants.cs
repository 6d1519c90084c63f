namespace WallpaperRender.Models.Constants;

public static class WallpaperViewConstants
{
    /// <summary>
    /// Classification of a window-event hook set up while no WorkerW was found.
    /// </summary>
    public const string WorkerWDiscoveryUnavailable = "WorkerWDiscoveryUnavailable";
}
