using Common.Extensions;
using Common.Helpers;

namespace ElbeLix.Services;

/// <summary>
/// General playback settings the engine start reads; they are kept in the config registry under the
/// property names.
/// </summary>
public class GeneralSettingService
{
    public bool UseMirror => RegistryHelper.GetConfigRegistryValue(nameof(UseMirror)).SafeBool();

    public int LowMemoryModel => RegistryHelper.GetConfigRegistryValue(nameof(LowMemoryModel)).SafeInt();

    public bool EnableSoftwareFpsLimit => RegistryHelper.GetConfigRegistryValue(nameof(EnableSoftwareFpsLimit)).SafeBool();

    public bool CompatibilityPlaybackMode => RegistryHelper.GetConfigRegistryValue(nameof(CompatibilityPlaybackMode)).SafeBool();
}

/// <summary>
/// Screen-saver settings; <see cref="Opacity"/> is sent to the engine as the image quality.
/// </summary>
public class ScreenSaverSettingService
{
    public object Opacity => RegistryHelper.GetConfigRegistryValue("ScreenSaverOpacity") ?? 100;
}

/// <summary>
/// The wallpaper collection's settings: processes whose windows the engine's cursor detection ignores.
/// </summary>
public class WallpaperCollectService
{
    public List<string> GetMouseExclusionList()
    {
        var value = RegistryHelper.GetConfigRegistryValue("MouseExclusionList").SafeString();
        return string.IsNullOrEmpty(value)
            ? new List<string>()
            : value.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    }
}

/// <summary>
/// Watches how scene wallpapers are laid over the monitors: whether one wallpaper spans them all and
/// whether the resend-to-monitor timer runs.
/// </summary>
public class WallpaperEngineMonitorService
{
    private bool _timerRunning;

    public bool CheckFullSpan()
    {
        return App.GetService<WallpaperRender.Interface.IUserSettingsService>().Settings.WallpaperArrangement ==
               Common.Consts.WallpaperArrangement.Expand;
    }

    public bool GetTimerState() => _timerRunning;

    public void SetTimerState(bool running) => _timerRunning = running;
}

/// <summary>
/// The scene wallpaper shown on the lock screen (one at a time).
/// </summary>
public static class LockScreenSceneWallpaperManager
{
    private static System.Diagnostics.Process? _process;

    public static bool HasRunningSceneWallpaper() => _process is { HasExited: false };

    public static void CloseSceneWallpaper()
    {
        try
        {
            _process?.Kill();
        }
        catch (InvalidOperationException)
        {
        }

        _process = null;
    }
}
