using Common.Display;

namespace WallpaperRender.Models;

/// <summary>
/// A wallpaper and the display it is laid out on, kept to restore it later.
/// </summary>
public interface IWallpaperLayoutModel
{
    DisplayMonitor Display { get; set; }
    WallpaperModel Wallpaper { get; set; }
    int RestoreFailCount { get; set; }
    bool PredicateReverting { get; set; }
}

public class WallpaperLayoutModel : IWallpaperLayoutModel
{
    public WallpaperLayoutModel()
    {
    }

    public WallpaperLayoutModel(DisplayMonitor display, WallpaperModel wallpaper)
    {
        Display = display;
        Wallpaper = wallpaper;
    }

    public DisplayMonitor Display { get; set; }
    public WallpaperModel Wallpaper { get; set; }
    public int RestoreFailCount { get; set; }
    public bool PredicateReverting { get; set; }
}

public class RestoreWallpaperResp
{
    public bool Sucecss { get; set; }
    public int ErrCode { get; set; }
    public string ErrMsg { get; set; }
    public List<WallpaperLayoutModel> Wallpapers { get; set; } = new List<WallpaperLayoutModel>();
}
