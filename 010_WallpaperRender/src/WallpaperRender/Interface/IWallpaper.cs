/*
 * Defines the contract that each wallpaper implementation follows, plus the event arguments for
 * reporting another process's window found competing for the wallpaper. The interface covers the
 * wallpaper's lifecycle (show, restart, pause or play, stop, close, terminate), status flags,
 * window and process handles, and audio and playback control. IsPrimaryScreen, ScreenDeviceName
 * and TryLaunchMusicPlayer have default bodies, so implementers may skip them.
 */
using System.Diagnostics;
using Common.Consts;
using Common.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Interface;

public class CompetingWallpaperDetectedEventArgs : EventArgs
{
    public string ProcessName { get; }
    public string WindowTitle { get; }

    public CompetingWallpaperDetectedEventArgs(string processName, string windowTitle)
    {
        // Null arguments become empty strings, so readers of these properties never get null.
        ProcessName = processName ?? string.Empty;
        WindowTitle = windowTitle ?? string.Empty;
    }
}

public interface IWallpaper
{
    event EventHandler<Exception> WallpaperError;
    event EventHandler WallpaperStatusChanged;
    bool IsExited { get; }

    bool IsLoaded { get; }

    bool IsPaused { get; }

    bool IsPausedByImageMode { get; }

    WallpaperType Category { get; }

    IWallpaperModel Model { get; }

    nint Handle { get; }
    
    List<nint> MirrorHandles { get; }

    nint InputHandle { get; }

    Process Proc { get; }

    bool IsRestart { get; set; }

    bool IsSupportQuality { get; }

    long CreateTime { get; set; }

    Task<int> RestartAsync();

    Task<int> ShowAsync(bool silent = true);

    void Pause(bool pauseImageMode = false);
    void Play();

    void Stop();

    Task Close();

    Task Terminate();

    IDisplayMonitor Screen { get; set; }

    /// <summary>
    /// Falls back to false when Model is null, through the null-conditional access.
    /// </summary>
    bool IsPrimaryScreen => Model?.IsPrimaryScreenWallpaper ?? false;

    /// <summary>
    /// Yields null when no Screen is assigned.
    /// </summary>
    string ScreenDeviceName => Screen?.DeviceName;

    void SetVolume(int volume);

    void SetMute(bool mute);

    void SetPlaybackPos(float pos, PlaybackPosType type);

    Task<string> ScreenCapture(string dir);

    /// <summary>
    /// The default body does nothing and returns an already completed task; implementations
    /// override it to launch a player.
    /// </summary>
    Task TryLaunchMusicPlayer(bool setWallpaper = false) => Task.CompletedTask;
}
