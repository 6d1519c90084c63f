using WallpaperRender.Interface;

namespace WallpaperRender.Helpers;

/// <summary>
/// Static entry to the host's <see cref="IWallpaperPlayerDelegate"/>. Until the host registers
/// one, checks answer no (not authorised, no key, not ready) and actions do nothing.
/// </summary>
public static class WallpaperPlayerHelper
{
    private static IWallpaperPlayerDelegate? _delegate;

    public static void RegisterDelegate(IWallpaperPlayerDelegate playerDelegate)
    {
        _delegate = playerDelegate;
    }

    public static Task<bool> CheckWallpaperAuth(string id) =>
        _delegate?.CheckWallpaperAuth(id) ?? Task.FromResult(false);

    public static Task<bool> IsUiReady(string window) =>
        _delegate?.IsUiReady(window) ?? Task.FromResult(false);

    public static Task<bool> SaveUserProperties(string window) =>
        _delegate?.SaveUserProperties(window) ?? Task.FromResult(false);

    public static Task<string> GetSetWallpaperEncryptKey(string id) =>
        _delegate?.GetSetWallpaperEncryptKey(id) ?? Task.FromResult<string>(null!);

    public static void SetLockScreenImage(string path) => _delegate?.SetLockScreenImage(path);

    public static void RunInUiThread(Action action) => _delegate?.RunInUiThread(action);

    public static Task<bool> CheckNetworkAvailable() =>
        _delegate?.CheckNetworkAvailable() ?? Task.FromResult(false);

    public static void PauseWallpaper(string id) => _delegate?.PauseWallpaper(id);

    public static Task LogFlush() => _delegate?.LogFlush() ?? Task.CompletedTask;
}
