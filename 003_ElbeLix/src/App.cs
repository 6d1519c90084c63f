using System.Diagnostics;
using Common.Helpers;
using Common.Models;
using Common.UI.SingleInstance;
using Common.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace ElbeLix;

/// <summary>
/// The server process's application object: the service container the files call through
/// GetService, the UI-thread dispatcher (the WinForms message loop that Program runs) and the
/// single instance that receives a later launch's command line. It creates one background
/// controller (BackgroundController) and drives it: Initialize then Launch at start,
/// HandleSecondLaunch on a second launch, Shutdown then FinishShutdown at exit.
/// </summary>
public partial class App : ISingleInstance
{
    public static App Current { get; private set; } = null!;

    /// <summary>
    /// Set once shutdown has begun; reports and timers check it to stop sending.
    /// </summary>
    public static bool IsTerminating { get; private set; }

    public IServiceProvider Services => appHost.Services;

    private readonly long _startTimestamp;

    private readonly SynchronizationContext? _uiContext;

    private readonly int _uiThreadId;

    /// <summary>
    /// Ends the message loop Program runs; called on the UI thread.
    /// </summary>
    private readonly Action _exitLoop;

    public App(long startTimestamp, SynchronizationContext? uiContext, Action exitLoop)
    {
        _startTimestamp = startTimestamp;
        _uiContext = uiContext;
        _uiThreadId = Environment.CurrentManagedThreadId;
        _exitLoop = exitLoop;
        Current = this;
    }

    /// <summary>
    /// Runs the controller's start stages (App.Controller.cs).
    /// </summary>
    internal void Start(ServerArgs args)
    {
        RecordStartTime(_startTimestamp);
        StartController(args);
    }

    partial void StartController(ServerArgs args);

    partial void OnSecondLaunch(ServerArgs args);

    partial void RunShutdownSteps();

    /// <summary>
    /// A later launch's command line, handed over by SingleInstance off the UI thread. A restart
    /// request makes this instance exit so the new one takes over; anything else goes to
    /// BackgroundController.HandleSecondLaunch.
    /// </summary>
    public void OnInstanceInvoked(string[] args)
    {
        var serverArgs = ServerArgs.FromCmdArgs(CmdArgs.Parse(args));
        Log.Information("Second launch: {Args}", string.Join(" ", args));
        if (serverArgs.Restart)
        {
            ExitApplication();
            return;
        }
        RunInUIThread(() => OnSecondLaunch(serverArgs));
    }

    public static T GetService<T>() where T : class
    {
        // Both a missing registration and a registration of another type throw
        // ArgumentException instead of returning null.
        if (appHost.Services.GetService(typeof(T)) is not T service)
        {
            throw new ArgumentException($"ElbeLix {typeof(T)}");
        }

        return service;
    }

    public static T GetService<I, T>() where T : class
    {
        if (appHost.Services.GetService(typeof(I)) is not T service)
        {
            throw new ArgumentException($"ElbeLix {typeof(T)}");
        }

        return service;
    }

    public static IEnumerable<T> GetServices<T>()
    {
        return appHost.Services.GetServices<T>();
    }

    /// <summary>
    /// Runs <paramref name="action"/> on the UI thread: at once when already there, else queued.
    /// Without a UI loop (no context) it runs on the calling thread.
    /// </summary>
    public void RunInUIThread(Action action)
    {
        if (_uiContext == null || Environment.CurrentManagedThreadId == _uiThreadId)
        {
            action();
            return;
        }
        _uiContext.Post(_ => action(), null);
    }

    public Task RunInUIThreadAsync(Func<Task> action)
    {
        return RunInUIThreadAsync(async () =>
        {
            await action();
            return true;
        });
    }

    public Task<T> RunInUIThreadAsync<T>(Func<Task<T>> action)
    {
        if (_uiContext == null || Environment.CurrentManagedThreadId == _uiThreadId)
        {
            return action();
        }
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        _uiContext.Post(async _ =>
        {
            try
            {
                tcs.SetResult(await action());
            }
            catch (Exception e)
            {
                tcs.SetException(e);
            }
        }, null);
        return tcs.Task;
    }

    /// <summary>
    /// Orderly exit: the controller's shutdown steps h then j, then the message loop ends. A
    /// second call while terminating does nothing.
    /// </summary>
    public static void ExitApplication()
    {
        if (IsTerminating)
        {
            return;
        }
        IsTerminating = true;
        Log.Information("Exit application");
        try
        {
            Current.RunShutdownSteps();
        }
        catch (Exception e)
        {
            Log.Error(e, "Shutdown steps failed");
        }
        Current.RunInUIThread(Current._exitLoop);
    }

    /// <summary>
    /// Ends the process at once, without the shutdown steps (a duplicate instance).
    /// </summary>
    public static void ExitDirectly()
    {
        Log.Information("Exit directly");
        IsTerminating = true;
        Log.CloseAndFlush();
        Environment.Exit(0);
    }

    /// <summary>
    /// Starts a new instance with the restart flag, then exits this one; the new instance waits
    /// for this one to release the single-instance name.
    /// </summary>
    public static void Reboot()
    {
        Log.Information("Reboot");
        var path = Environment.ProcessPath;
        if (path != null)
        {
            Process.Start(new ProcessStartInfo(path, ServerArgs.ToCommandLineArgs(new ServerArgs { Restart = true }))
            {
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory
            });
        }
        ExitApplication();
    }
}

