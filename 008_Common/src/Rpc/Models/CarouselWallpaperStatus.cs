namespace Common.Rpc.Models;

/// <summary>
/// Status of one wallpaper in the carousel, as reported to the UI.
/// </summary>
public enum CarouselWallpaperStatus
{
    None,
    Running,
    Playing,
    Failed,
    Damaged,
    Infringed,
    Offline
}
