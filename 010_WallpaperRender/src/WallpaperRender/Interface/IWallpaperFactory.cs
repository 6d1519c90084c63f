using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Interface;

/// <summary>
/// Creates the renderer for a wallpaper on a display.
/// </summary>
public interface IWallpaperFactory
{
    IWallpaper CreateWallpaper(IWallpaperModel obj, IDisplayMonitor display, IUserSettingsService userSettings, IDisplayService displayService, bool isPreview = false, bool isScreenSaver = false);
}
