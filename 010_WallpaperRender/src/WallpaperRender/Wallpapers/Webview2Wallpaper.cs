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

    /// <summary>The last audio spectrum frame handed to the page.</summary>
    public float[] SpectrumFrame { get; private set; }

    public void SendSpectrumFrame(float[] frame) => SpectrumFrame = frame;

    /// <summary>A media-session event (name, data) for the page; the stand-in has no page.</summary>
    public void SendMediaEvent(string name, object data) { }

    public Task SetFpsLimitAsync(int fps)
    {
        FpsLimit = fps;
        return Task.CompletedTask;
    }
}
