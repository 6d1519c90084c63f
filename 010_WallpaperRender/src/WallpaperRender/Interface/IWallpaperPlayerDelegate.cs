namespace WallpaperRender.Interface;

/// <summary>
/// What the renderer library asks of the host process (the server's WallpaperPlayerService):
/// authorisation, keys, UI-thread access and the engine player's state.
/// </summary>
public interface IWallpaperPlayerDelegate
{
    Task<bool> CheckWallpaperAuth(string id);

    Task<bool> IsUiReady(string window);

    Task<bool> SaveUserProperties(string window);

    Task<string> GetSetWallpaperEncryptKey(string id);

    void SetLockScreenImage(string path);

    void RunInUiThread(Action action);

    Task<bool> CheckNetworkAvailable();

    void PauseWallpaper(string id);

    Task LogFlush();
}
