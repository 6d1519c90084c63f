using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Wallpapers;

/// <summary>Web and URL wallpapers (WebView2 renderer; plain stand-in).</summary>
public class Webview2Wallpaper : WallpaperBase
{
    public Webview2Wallpaper(string filePath, IWallpaperModel model, IDisplayMonitor display, int displayNum, int fps)
        : base(filePath, model, display, displayNum)
    {
        FpsLimit = fps;
    }

    public int FpsLimit { get; private set; }

    public Task SetFpsLimitAsync(int fps)
    {
        FpsLimit = fps;
        return Task.CompletedTask;
    }
}
