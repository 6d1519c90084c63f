using System;
using System.Threading.Tasks;
using Common.Models;
using Common.Utils;
using PrideNo.Services;
using Serilog;

namespace PrideNo.Lifecycle;

/// <summary>
/// App's side of the start and the end: runs the steps of <see cref="AppLifeCycle"/> (App.LifeCycle.cs)
/// in order and keeps the times App asks for.
/// </summary>
internal class AppLifecycleController
{
    private readonly AppLifeCycle _lifeCycle;

    private long _startTime;
    private long _activatedTime;

    public AppLifecycleController()
    {
        _lifeCycle = new AppLifeCycle();
    }

    public void RecordStart()
    {
        _startTime = TimeUtils.TimeStamp();
    }

    public void Log()
    {
        Serilog.Log.Information("App created {Span} ms after start", TimeUtils.GetSpan(_startTime));
    }

    /// <summary>
    /// First launch: logger and remote settings, then the UI thread's dispatcher, Sentry and the
    /// services, then the shell (single instance, the UI's own RPC server, the link to the server
    /// process); then <see cref="LauncherInitFinishedEvent"/> tells the main window the launch is done.
    /// </summary>
    public void HandleAppArgs(AppArgs appArgs)
    {
        _ = LaunchAsync(appArgs);
    }

    private async Task LaunchAsync(AppArgs appArgs)
    {
        try
        {
            await _lifeCycle.OnLaunched();
            await _lifeCycle.OnLaunchedBeforeUi();
            await _lifeCycle.OnShellLaunched(appArgs);
            App.GetService<EventBusService>().PostEvent(LauncherInitFinishedEvent.LauncherInitStatus.Finished);
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "launch failed");
        }
    }

    public void OnAppActivated()
    {
        _activatedTime = TimeUtils.TimeStamp();
        _ = _lifeCycle.OnLaunchedAfterUi();
    }

    /// <summary>
    /// The time of the first activation; 0 while the window was never activated.
    /// </summary>
    public long HasActivatedTime()
    {
        return _activatedTime;
    }

    public bool IsMobile()
    {
        return PackageUtils.IsLaptop();
    }

    /// <summary>
    /// A later launch handed over to this instance: its deep link is opened here.
    /// </summary>
    public void OnRedirected(AppArgs appArgs)
    {
        _lifeCycle.OnOpenUI(appArgs);
    }

    /// <summary>
    /// The dispatcher is shutting down: usage is reported and the log is closed.
    /// </summary>
    public void OnLastWindowClosed()
    {
        _lifeCycle.OnQuit();
    }

    /// <summary>
    /// Before the application exits: the RPC server, the instance key and the single-instance name
    /// are released.
    /// </summary>
    public static void OnMainWindowClosed()
    {
        AppLifeCycle.OnExit();
    }
}
