namespace Common.Rpc.Models;

/// <summary>
/// Whether a shown wallpaper is paused, and whether image mode paused it.
/// </summary>
public class WallpaperPausedStatus
{
    /// <summary>
    /// Not paused.
    /// </summary>
    public static WallpaperPausedStatus None => new();

    public bool IsPaused { get; set; }

    public bool IsPausedByImageMode { get; set; }
}
