using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Wallpapers;

/// <summary>Video wallpapers (media player renderer; plain stand-in).</summary>
public class MediaPlayerWallpaper : WallpaperBase
{
    public MediaPlayerWallpaper(string filePath, IWallpaperModel model, IDisplayMonitor display, int startPosition, int scaling, int displayNum, int timeout)
        : base(filePath, model, display, displayNum)
    {
    }
}
