using Common.Interface;
using Serilog;
using WallpaperRender.Agent;
using WallpaperRender.Interface;
using Windows.Storage;
using Windows.System.UserProfile;

namespace WallpaperRender.Services;

/// <summary>
/// Keeps the lock screen on the wallpaper's picture while LockScreenAutoWallpaper is on.
/// </summary>
public class LockscreenService : ILockscreenService
{
    private readonly IUserSettingsService _userSettingsService;

    public LockscreenService(IUserSettingsService userSettingsService)
    {
        _userSettingsService = userSettingsService;
    }

    /// <summary>
    /// Shows the first laid-out wallpaper's cached picture of this size (ConfigService) on the lock
    /// screen. Without the setting, a laid-out wallpaper or a cached picture of this size it does nothing.
    /// </summary>
    public async Task RefreshLockscreen(int width, int height)
    {
        if (!_userSettingsService.Settings.LockScreenAutoWallpaper)
            return;
        var image = _userSettingsService.WallpaperLayout.Select(l => l.ToUnifiedFormat()).FirstOrDefault(p => p != null);
        if (image == null)
            return;
        var cached = ConfigService.GetThumbnailPath(image, width, height);
        if (!File.Exists(cached))
            return;
        try
        {
            await LockScreen.SetImageFileAsync(await StorageFile.GetFileFromPathAsync(cached));
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "[LockscreenService] setting the lock-screen picture failed");
        }
    }
}
