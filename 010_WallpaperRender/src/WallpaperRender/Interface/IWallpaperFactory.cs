using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Interface;

public interface IWallpaperFactory
{
    IWallpaper CreateWallpaper(IWallpaperModel obj, IDisplayMonitor display, IUserSettingsService userSettings, IDisplayService displayService, bool isPreview = false, bool isScreenSaver = false);
}
