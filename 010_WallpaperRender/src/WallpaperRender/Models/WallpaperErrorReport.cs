using Common.Models;

namespace WallpaperRender.Models;

/// <summary>
/// An error of a wallpaper, reported with its message to the server.
/// </summary>
public class WallpaperErrorReport
{
    public IWallpaperModel Model { get; set; }
    public bool Retry { get; set; }
    public int FailErrorCode { get; set; }
    public string Message { get; set; }
    public ErrorCode Code { get; set; }
}
