using WallpaperRender.Models;

namespace WallpaperRender.Agent;

public static class WallpaperLayoutExtensions
{
    /// <summary>
    /// The picture that stands for a laid-out wallpaper, as one full path: its thumbnail when that
    /// file exists, else its own file. Null when the layout has neither.
    /// </summary>
    public static string ToUnifiedFormat(this IWallpaperLayoutModel layout)
    {
        var wallpaper = layout?.Wallpaper;
        var path = File.Exists(wallpaper?.ThumbnailPath) ? wallpaper.ThumbnailPath : wallpaper?.FilePath;
        return string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path);
    }
}
