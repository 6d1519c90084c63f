using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Wallpapers;

/// <summary>Application, Godot, Unity and WPE wallpapers (external program; plain stand-in).</summary>
public class ProgramWallpaper : WallpaperBase
{
    public ProgramWallpaper(string filePath, IWallpaperModel model, IDisplayMonitor display, int waitTime, int displayNum)
        : base(filePath, model, display, displayNum)
    {
    }
}
