/*
 * A timer tick and every engine ready report run the same poll. The poll snapshots the wallpaper
 * list and remembers, between polls, which scene wallpapers were paused. It then checks the
 * process list against the two logic settings, which it reads again on each poll, so a settings
 * sync takes effect on the next pass. Lookups for image mode and for pausing match wallpapers by
 * their info id. The mute setting is read and applied only when RefreshMuteStateAsync is called.
 */
using System.Diagnostics;
using Common.Utils;
using Serilog;
using WallpaperRender.Interface;

namespace ElbeLix.Services;

/// <summary>
/// Watches the shown wallpapers every few seconds: a scene wallpaper that plays again after a pause
/// raises <see cref="SceneWallpaperResumed"/>; the mute setting is applied to every wallpaper.
/// A running program named in the competing_products logic setting (and not in
/// competing_process_whitelist) raises CompetingWallpaperDetected once while it runs.
/// </summary>
public class PlaybackMonitorService : IPlaybackMonitorService
{
    private readonly CustomThreadingTimer _timer = new(5000);
    /// <summary>
    /// Ids of scene wallpapers that a previous poll saw paused. Wallpapers without an id all share
    /// the empty-string entry.
    /// </summary>
    private readonly HashSet<string> _pausedScenes = new();
    /// <summary>
    /// Reduced to the still-running names after each check, so a program that exits and starts
    /// again is reported again.
    /// </summary>
    private readonly HashSet<string> _reportedCompeting = new(StringComparer.OrdinalIgnoreCase);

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
        // An unknown id, or a wallpaper without a model, answers false.
        return Find(id)?.IsPausedByImageMode ?? false;
    }

    public void EnginePlaybackReady(int screenIndex)
    {
        Log.Information("Engine playback ready on screen {index}", screenIndex);
        // Polls at once instead of waiting for the next timer tick.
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
        // The first match wins. A wallpaper whose model or info is null never matches an id that
        // is not null.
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
                // Remove returns true only for an id that an earlier poll saw paused, so a
                // wallpaper that was never paused does not count as resumed.
                resumed = true;
            }
        }

        if (resumed)
        {
            // Raised once per poll, however many scene wallpapers resumed.
            SceneWallpaperResumed?.Invoke(this, EventArgs.Empty);
        }
        DetectCompetingWallpapers();
    }

    private void DetectCompetingWallpapers()
    {
        var settings = App.GetService<LogicSettingService>();
        var products = ProcessNames(settings.GetString(LogicSettings.Group.WALLPAPER_COMPETITIVE, LogicSettings.Key.COMPETING_PRODUCTS));
        // Example: products "a.exe,b" and whitelist "B" leave {"a"}.
        products.ExceptWith(ProcessNames(settings.GetString(LogicSettings.Group.WALLPAPER_COMPETITIVE, LogicSettings.Key.COMPETING_PROCESS_WHITELIST)));
        var running = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // When the list is empty the process table is not enumerated.
        foreach (var process in products.Count == 0 ? Array.Empty<Process>() : Process.GetProcesses())
        {
            // Every Process object is disposed, including those that do not match.
            using (process)
            {
                if (!products.Contains(process.ProcessName))
                {
                    continue;
                }
                running.Add(process.ProcessName);
                try
                {
                    // Add returns false for a name reported earlier, which keeps to one event per
                    // run of the program.
                    if (_reportedCompeting.Add(process.ProcessName))
                    {
                        CompetingWallpaperDetected?.Invoke(this, new CompetingWallpaperDetectedEventArgs(process.ProcessName, process.MainWindowTitle));
                    }
                }
                catch (InvalidOperationException e)
                {
                    Log.Warning(e, "Competing program {Name} exited while checked", process.ProcessName);
                }
            }
        }
        // Example: reported {a, b} with only a running leaves {a}, so b is reported again if it
        // starts again.
        _reportedCompeting.IntersectWith(running);
    }

    /// <summary>
    /// A comma-separated list of programs ("a.exe,b") as process names.
    /// </summary>
    private static HashSet<string> ProcessNames(string? list)
    {
        // GetFileNameWithoutExtension turns "a.exe" into "a", the form that ProcessName uses.
        // OfType drops null results.
        return new HashSet<string>((list ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(Path.GetFileNameWithoutExtension).OfType<string>(), StringComparer.OrdinalIgnoreCase);
    }
}
