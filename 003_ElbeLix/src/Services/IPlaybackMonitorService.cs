using WallpaperRender.Interface;

namespace ElbeLix.Services;

/// <summary>
/// Watches what the shown wallpapers are doing: image mode, pauses, scene resumes, mute state and
/// other programs that put their own wallpaper on the desktop.
/// </summary>
public interface IPlaybackMonitorService
{
    event EventHandler SceneWallpaperResumed;

    event EventHandler<CompetingWallpaperDetectedEventArgs> CompetingWallpaperDetected;

    void Start();

    void Stop();

    bool CheckWallpaperImageMode(string id);

    void EnginePlaybackReady(int screenIndex);

    void PauseWallpaper(string id);

    Task RefreshMuteStateAsync();
}
