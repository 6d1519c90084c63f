using Common.Utils;
using Serilog;
using WallpaperRender.Interface;

namespace ElbeLix.Services;

/// <summary>
/// Watches the shown wallpapers every few seconds: a scene wallpaper that plays again after a pause
/// raises <see cref="SceneWallpaperResumed"/>; the mute setting is applied to every wallpaper.
/// Other programs' desktop wallpapers are not looked for (CompetingWallpaperDetected is not raised).
/// </summary>
public class PlaybackMonitorService : IPlaybackMonitorService
{
    private readonly CustomThreadingTimer _timer = new(5000);
    private readonly HashSet<string> _pausedScenes = new();

    public event EventHandler? SceneWallpaperResumed;

    public event EventHandler<CompetingWallpaperDetectedEventArgs>? CompetingWallpaperDetected;

    public PlaybackMonitorService()
    {
        _timer.Tick += (_, _) => Poll();
    }

    public void Start() => _timer.Start();

    public void Stop() => _timer.Stop();

    public bool CheckWallpaperImageMode(string id)
    {
        return Find(id)?.IsPausedByImageMode ?? false;
    }

    public void EnginePlaybackReady(int screenIndex)
    {
        Log.Information("Engine playback ready on screen {index}", screenIndex);
        Poll();
    }

    public void PauseWallpaper(string id)
    {
        Find(id)?.Pause();
    }

    public Task RefreshMuteStateAsync()
    {
        var mute = App.GetService<IUserSettingsService>().Settings.AudioSilent;
        foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers.ToList())
        {
            wallpaper.SetMute(mute);
        }

        return Task.CompletedTask;
    }

    private static IWallpaper? Find(string id)
    {
        return App.GetService<IWallpaperService>().Wallpapers.FirstOrDefault(it => it.Model?.WallpaperInfo?.Id == id);
    }

    private void Poll()
    {
        var resumed = false;
        foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers.ToList())
        {
            if (!Common.Extensions.LangExtensions.IsSceneWallpaperType(wallpaper.Category))
            {
                continue;
            }

            var id = wallpaper.Model?.WallpaperInfo?.Id ?? string.Empty;
            if (wallpaper.IsPaused)
            {
                _pausedScenes.Add(id);
            }
            else if (_pausedScenes.Remove(id))
            {
                resumed = true;
            }
        }

        if (resumed)
        {
            SceneWallpaperResumed?.Invoke(this, EventArgs.Empty);
        }
    }
}
