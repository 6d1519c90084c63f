using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Wallpapers;

/// <summary>Picture and GIF wallpapers (image renderer; plain stand-in).</summary>
public class ImageWallpaper : WallpaperBase
{
    public ImageWallpaper(string filePath, IWallpaperModel model, IDisplayMonitor display, int startPosition, int scaling, int displayNum)
        : base(filePath, model, display, displayNum)
    {
    }
}
