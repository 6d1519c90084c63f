using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using global::Common.Consts;
using global::Common.Display;
using global::Common.Interface;
using global::Common.Models;
using global::ElbeLix.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using WallpaperRender.Interface;
using WallpaperRender.Models;

namespace Client.Tests.ElbeLix;

/// <summary>
/// Stands in for 010's Windows-only desktop: the displays (010's DisplayService reads them through
/// WinForms) and a wallpaper window attached to the desktop. The server's and 005's App containers are
/// built once per test process, so the display stand-in is added while each host is being built, through the
/// generic host's own "HostBuilding" diagnostic event (the hook test hosts use); production code is
/// unchanged.
/// </summary>
internal static class WallpaperHostStandIn
{
    [ModuleInitializer]
    internal static void ListenForHostBuilding()
    {
        DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
        {
            if (listener.Name == "Microsoft.Extensions.Hosting")
            {
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "HostBuilding" && e.Value is IHostBuilder builder)
                    {
                        builder.ConfigureServices(services =>
                        {
                            // The server's host (the one that registers the engine player) and 005's
                            // App host (the one that registers EngineClient, which reads the primary
                            // display's size when it is built).
                            if (services.Any(d => d.ServiceType == typeof(WallpaperPlayerService)
                                    || d.ServiceType == typeof(global::PrideNo.Net.EngineClient)))
                            {
                                services.AddSingleton<IDisplayService, DisplayStandIn>();
                            }
                        });
                    }
                }));
            }
        }));
    }

    private sealed class Observer<T>(Action<T> onNext) : IObserver<T>
    {
        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }
}

/// <summary>
/// One primary 1920x1080 display (in both containers, in place of 010's DisplayService); a test can
/// report a display change, as Windows does through DisplayService.
/// </summary>
internal sealed class DisplayStandIn : IDisplayService
{
    public List<IDisplayMonitor> DisplayMonitors { get; } = new()
    {
        new DisplayMonitor("DISPLAY1") { IsPrimary = true, Bounds = new Rectangle(0, 0, 1920, 1080) },
    };
    public IDisplayMonitor PrimaryDisplayMonitor => DisplayMonitors[0];
    public Rectangle VirtualScreenBounds => DisplayMonitors[0].Bounds;
    public event EventHandler<DisplayChangedArgs> DisplayUpdated;
#pragma warning disable CS0067
    public event EventHandler TaskbarUpdated;
#pragma warning restore CS0067
    public void Change(DisplayChangedReason reason) => DisplayUpdated?.Invoke(this, new DisplayChangedArgs(reason));
    public bool IsMultiScreen() => false;
    public IDisplayMonitor GetDisplayMonitorFromPoint(Point point) => PrimaryDisplayMonitor;
    public int GetWindowWidth() => 1920;
    public int GetWindowHeight() => 1080;
}

/// <summary>
/// A wallpaper window as if attached to the desktop: records being terminated.
/// </summary>
internal sealed class WallpaperWindowStandIn(IWallpaperModel model) : IWallpaper
{
    public bool Terminated { get; private set; }
#pragma warning disable CS0067
    public event EventHandler<Exception> WallpaperError;
    public event EventHandler WallpaperStatusChanged;
#pragma warning restore CS0067
    public bool IsExited => Terminated;
    public bool IsLoaded => true;
    public bool IsPaused => false;
    public bool IsPausedByImageMode => false;
    public WallpaperType Category => Model.WallpaperInfo.Type;
    public IWallpaperModel Model { get; } = model;
    public nint Handle => 0;
    public List<nint> MirrorHandles { get; } = new();
    public nint InputHandle => 0;
    public Process Proc => null;
    public bool IsRestart { get; set; }
    public bool IsSupportQuality => false;
    public long CreateTime { get; set; }
    public IDisplayMonitor Screen { get; set; }
    public Task<int> RestartAsync() => Task.FromResult(0);
    public Task<int> ShowAsync(bool silent = true) => Task.FromResult(0);
    public void Pause(bool pauseImageMode = false) { }
    public void Play() { }
    public void Stop() { }
    public Task Close() => Terminate();
    public Task Terminate()
    {
        Terminated = true;
        return Task.CompletedTask;
    }
    public void SetVolume(int volume) { }
    public void SetMute(bool mute) { }
    public void SetPlaybackPos(float pos, PlaybackPosType type) { }
    public Task<string> ScreenCapture(string dir) => Task.FromResult<string>(null);
}
