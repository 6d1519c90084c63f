using Common.Interface;
using WallpaperRender.Agent;
using WallpaperRender.Interface;
using Windows.Graphics;

namespace WallpaperRender.Services;

/// <summary>
/// Keeps the screen-saver wallpaper's picture in step with the desktop size while
/// ScreenSaverAutoWallpaper is on.
/// </summary>
public class ScreenSaverService : IScreenSaverService
{
    private readonly IUserSettingsService _userSettingsService;
    private readonly IConfigService _configService;

    public ScreenSaverService(IUserSettingsService userSettingsService, IConfigService configService)
    {
        _userSettingsService = userSettingsService;
        _configService = configService;
    }

    /// <summary>
    /// Caches the screen-saver wallpaper's picture (Settings.ScreensaverWallpaperLayout) at this size.
    /// Without the setting or a screen-saver wallpaper it does nothing.
    /// </summary>
    public async Task RefreshScreenSaver(int width, int height)
    {
        if (!_userSettingsService.Settings.ScreenSaverAutoWallpaper)
            return;
        var image = _userSettingsService.Settings.ScreensaverWallpaperLayout?.ToUnifiedFormat();
        if (image == null)
            return;
        await _configService.CacheWallpaperThumbnail(image, new RectInt32 { X = 0, Y = 0, Width = width, Height = height });
    }
}
