using System.Diagnostics;
using Common.Consts;
using Common.Interface;
using WallpaperRender.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Wallpapers;

/// <summary>
/// Plain stand-in for the renderers, whose windows are not in the repository: it keeps the
/// state the wallpaper service reads (loaded, paused, exited, volume) and shows no window.
/// </summary>
public abstract class WallpaperBase : IWallpaper
{
    protected WallpaperBase(string filePath, IWallpaperModel model, IDisplayMonitor display, int displayNum)
    {
        FilePath = filePath;
        Model = model;
        Screen = display;
        DisplayNum = displayNum;
    }

    public event EventHandler<Exception> WallpaperError;
    public event EventHandler WallpaperStatusChanged;

    protected string FilePath { get; }
    protected int DisplayNum { get; }
    protected int Volume { get; private set; }
    protected bool Muted { get; private set; }

    public bool IsExited { get; private set; }
    public bool IsLoaded { get; private set; }
    public bool IsPaused { get; private set; }
    public bool IsPausedByImageMode { get; private set; }
    public WallpaperType Category => Model.WallpaperInfo.Type;
    public IWallpaperModel Model { get; }
    public nint Handle => IntPtr.Zero;
    public List<nint> MirrorHandles { get; } = new List<nint>();
    public nint InputHandle => Handle;
    public Process Proc => null;
    public bool IsRestart { get; set; }
    public virtual bool IsSupportQuality => false;
    public long CreateTime { get; set; }
    public IDisplayMonitor Screen { get; set; }

    public async Task<int> RestartAsync()
    {
        IsRestart = true;
        await Terminate();
        return await ShowAsync();
    }

    public Task<int> ShowAsync(bool silent = true)
    {
        IsExited = false;
        IsLoaded = true;
        CreateTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        WallpaperStatusChanged?.Invoke(this, EventArgs.Empty);
        return Task.FromResult(0);
    }

    public void Pause(bool pauseImageMode = false)
    {
        IsPaused = true;
        IsPausedByImageMode = pauseImageMode;
        WallpaperStatusChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Play()
    {
        IsPaused = false;
        IsPausedByImageMode = false;
        WallpaperStatusChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Stop() => Pause();

    public Task Close() => Terminate();

    public Task Terminate()
    {
        IsLoaded = false;
        IsExited = true;
        WallpaperStatusChanged?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    public void SetVolume(int volume) => Volume = volume;

    public void SetMute(bool mute) => Muted = mute;

    public void SetPlaybackPos(float pos, PlaybackPosType type)
    {
    }

    /// <summary>There is no rendered frame to capture, so no file is written.</summary>
    public Task<string> ScreenCapture(string dir) => Task.FromResult<string>(null);

    protected void RaiseError(Exception e) => WallpaperError?.Invoke(this, e);
}
