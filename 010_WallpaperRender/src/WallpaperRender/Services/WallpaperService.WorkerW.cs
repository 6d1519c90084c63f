/*
 * Finds the desktop worker window that wallpaper windows are parented to, attaches and positions
 * wallpaper windows inside it, and finds it again after it is destroyed. PlaceWallpaperWindowAsync
 * calls AttachToWorkerWAsync, which reuses the shared _workerW handle while it is live and visible
 * and otherwise runs RediscoverWorkerWAsync. OnWorkerWWindowEvent clears _workerW and runs the
 * same rediscovery when the tracked window is destroyed. Rediscovery waits for the shell window,
 * retries discovery, stores a diagnostic snapshot, raises WorkerWDiscovered and attaches on the UI
 * thread. Placement reports failures as nonzero integer codes, with 0 for success.
 */
using Common.Helpers.Pinvoke;
using Common.Interface;
using Common.Utils;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WinEventHook;
using LogMessages = global::Resources.LogMessages;

namespace WallpaperRender.Services;

public partial class WallpaperService : IWallpaperService, IDisposable
{
    /// <summary>
    /// Runs one full rediscovery pass and leaves its result in _workerW, which is zero if every
    /// attempt failed; callers read _workerW afterwards rather than a return value.
    /// </summary>
    private async Task RediscoverWorkerWAsync(string origin, string sourceEventId)
    {
        var context = new RestoreContext { Owner = this };
        // The fresh GUID string acts as a correlation id that ties together every log line written
        // by this pass.
        context.WallpaperName = Guid.NewGuid().ToString(LogMessages.t());
        var startedUtc = DateTime.UtcNow;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // May be null, so every use below goes through the null-conditional operator.
        var restoreContext = this._restoreDiagnosticContext.Value;
        var attempts = new List<WorkerWDiscoveryAttempt>(5);
        Log.Information(
            LogMessages.lC(),
            context.WallpaperName,
            origin,
            restoreContext?.RestoreAttemptId,
            restoreContext?.Trigger,
            sourceEventId ?? restoreContext?.SourceEventId);

        // Waiting here never fails the pass: after the timeout the method only logs, and discovery
        // is attempted anyway.
        await WaitForWorkerWindowAsync(context.WallpaperName, origin);

        // Allows at most 5 attempts: after a failed attempt 1 the counter drops to 4, and after a
        // failed attempt 5 it reaches 0 and the loop ends, so at most 4 delays of 2 seconds occur.
        var retriesLeft = 5;
        for (var attemptNumber = 1; ; attemptNumber++)
        {
            var discoveryAttempt = DiscoverWorkerW(
                context.WallpaperName,
                origin,
                restoreContext?.RestoreAttemptId,
                attemptNumber,
                clock);
            attempts.Add(discoveryAttempt);
            // Overwritten on every attempt, so the handle always reflects the latest attempt.
            _workerW = new IntPtr(discoveryAttempt.SelectedWorkerWHandle);
            Log.Information(LogMessages.lc(), discoveryAttempt);

            if (_workerW != IntPtr.Zero)
            {
                break;
            }

            if (--retriesLeft == 0)
            {
                break;
            }

            await Task.Delay(2000);
            Log.Information(
                LogMessages.lD(),
                context.WallpaperName,
                origin,
                retriesLeft);
        }

        clock.Stop();
        // Only the last attempt decides the outcome; earlier attempts appear only in the
        // snapshot's attempt list.
        context.Discovery = attempts.LastOrDefault();
        var failureStage = context.Discovery?.FailureStage ?? LogMessages.ld();
        // Sorts the outcome into three cases (valid and visible, created but not both valid and
        // visible, or no handle), which choose the status text and the log level below.
        var workerWCreated = context.Discovery != null && context.Discovery.SelectedWorkerWHandle != 0L;
        var workerWVisible =
            workerWCreated && context.Discovery.SelectedWorkerWValid && context.Discovery.SelectedWorkerWVisible;
        context.ScreenName = workerWVisible ? LogMessages.hN() : workerWCreated ? LogMessages.le() : LogMessages.lE();
        var diagnosticSnapshot = new WorkerWDiagnosticSnapshot(
            context.WallpaperName,
            origin,
            restoreContext,
            startedUtc,
            clock.ElapsedMilliseconds,
            context.ScreenName,
            failureStage,
            sourceEventId,
            context.Discovery?.ProgmanHandle ?? 0L,
            IsExplorerRunning(),
            _commandLine.Value,
            attempts);
        // Volatile.Write publishes the fully built snapshot so that another thread reading
        // _lastWorkerWDiagnosticSnapshot sees either the old object or the complete new one.
        Volatile.Write(ref _lastWorkerWDiagnosticSnapshot, diagnosticSnapshot);

        if (workerWVisible)
        {
            Log.Information(
                LogMessages.lF(),
                context.WallpaperName,
                origin,
                _workerW.ToInt64(),
                attempts.Count,
                clock.ElapsedMilliseconds,
                restoreContext?.RestoreAttemptId,
                sourceEventId ?? restoreContext?.SourceEventId);
        }
        else if (workerWCreated)
        {
            Log.Warning(
                LogMessages.lf(),
                context.WallpaperName,
                origin,
                _workerW.ToInt64(),
                context.Discovery.SelectedWorkerWValid,
                context.Discovery.SelectedWorkerWVisible,
                attempts.Count,
                clock.ElapsedMilliseconds,
                failureStage,
                restoreContext?.RestoreAttemptId,
                sourceEventId ?? restoreContext?.SourceEventId,
                true);
        }
        else
        {
            Log.Warning(
                LogMessages.lG(),
                context.WallpaperName,
                origin,
                attempts.Count,
                clock.ElapsedMilliseconds,
                failureStage,
                restoreContext?.RestoreAttemptId,
                sourceEventId ?? restoreContext?.SourceEventId);
        }

        // Raised whatever the outcome, including failure, and before the wallpapers are attached.
        WorkerWDiscovered?.Invoke(
            this,
            EventArgs.Empty);
        try
        {
            // Attach runs on the UI thread; any exception it throws is caught and logged, so the
            // caller never sees it.
            if (_workerW != IntPtr.Zero)
            {
                WallpaperPlayerHelper.RunInUiThread(
                    context.Attach);
            }
            else
            {
                Log.Warning(
                    LogMessages.lg(),
                    context.WallpaperName);
            }
        }
        catch (Exception exception)
        {
            Log.Error(
                exception,
                LogMessages.lH(),
                context.WallpaperName);
        }
    }

    /// <summary>
    /// Returns 0 on success, 20118 when no worker window can be found, 20134 when the wallpaper
    /// window itself no longer exists, and 20119 when parenting fails.
    /// </summary>
    private async Task<int> AttachToWorkerWAsync(nint windowHandle)
    {
        // Version 6.1 is Windows 7; there the wallpaper is parented to the window found by this
        // class name and _workerW is replaced with that handle.
        if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
        {
            var progmanWindow = NativeMethods.FindWindow(
                LogMessages.Cn(),
                null);
            if (!_workerW.Equals(progmanWindow))
            {
                // A show command of 0 hides the worker window, except when it is the same window
                // the wallpaper is about to be parented to.
                NativeMethods.ShowWindow(_workerW, 0);
            }

            if (!SetParentWindow(windowHandle, progmanWindow))
            {
                if (!NativeMethods.IsWindow(windowHandle))
                {
                    Log.Error(LogMessages.LW(), windowHandle);
                    return 20134;
                }

                Log.Error(LogMessages.Lw(), _workerW);
                return 20119;
            }

            _workerW = progmanWindow;
            return 0;
        }

        // Rediscovers when the cached handle is zero, no longer live, or hidden.
        if (!(_workerW != IntPtr.Zero && IsLiveWindow(_workerW) && NativeMethods.IsWindowVisible(_workerW)))
        {
            await RediscoverWorkerWAsync(LogMessages.LX(), null);
        }

        if (_workerW == IntPtr.Zero)
        {
            Log.Warning(
                LogMessages.Lx(),
                LastWorkerWDiagnosticSnapshot?.WorkerWUpdateId);
            return 20118;
        }

        // A show command of 5 shows the worker window, making it visible before the wallpaper is
        // parented to it.
        if (!NativeMethods.IsWindowVisible(_workerW))
        {
            Log.Information(LogMessages.LY(), _workerW);
            NativeMethods.ShowWindow(_workerW, 5);
        }

        Log.Information(LogMessages.Ly());
        if (!SetParentWindow(windowHandle, _workerW))
        {
            // Checks the child first, so a closed wallpaper window is reported with its own code
            // instead of being blamed on the worker.
            if (!NativeMethods.IsWindow(windowHandle))
            {
                Log.Error(LogMessages.LW(), windowHandle);
                return 20134;
            }

            Log.Error(LogMessages.Lw(), _workerW);
            // Clearing the handle makes the next call rediscover instead of reusing a worker
            // window that refused the child.
            _workerW = IntPtr.Zero;
            return 20119;
        }

        return 0;
    }

    private static async Task WaitForWorkerWindowAsync(
        string restoreId,
        string sourceId)
    {
        // Polls every 500 ms, up to 120 times; waitedMs counts only the delays, not the time the
        // lookups take.
        for (var waitedMs = 0; waitedMs < 60000; waitedMs += 500)
        {
            var window = NativeMethods.FindWindow(
                LogMessages.Go(),
                null);
            if (window != IntPtr.Zero)
            {
                Log.Information(
                    LogMessages.lh(),
                    restoreId,
                    sourceId,
                    window.ToInt64(),
                    waitedMs);
                return;
            }

            await Task.Delay(500);
        }

        Log.Warning(
            LogMessages.lI(),
            restoreId,
            sourceId,
            60000);
    }

    private async void OnWorkerWWindowEvent(
        object sender,
        WinEventHookEventArgs e)
    {
        Log.Debug(
            LogMessages.li(),
            e.WindowHandle,
            e.EventType,
            _workerW);
        // Continues only for a destroy event where either the destroyed window is the tracked
        // worker, or the tracked handle is nonzero and no longer a window; every other event
        // returns here.
        if ((_workerW != e.WindowHandle && (_workerW == IntPtr.Zero || NativeMethods.IsWindow(_workerW))) ||
            e.EventType != WindowEvent.EVENT_OBJECT_DESTROY)
        {
            return;
        }

        // Records whether the window held in _progman has also gone.
        _isProgmanKilled = !NativeMethods.IsWindow(_progman);
        var correlationId = Guid.NewGuid().ToString(LogMessages.t());
        var shellWindow = NativeMethods.FindWindow(
            LogMessages.Go(),
            null);
        var progmanWindow = NativeMethods.FindWindow(
            LogMessages.Cn(),
            null);
        GetWindowProcessAndThread(shellWindow, out var shellProcessId, out var shellThreadId);
        GetWindowProcessAndThread(progmanWindow, out var progmanProcessId, out var progmanThreadId);
        Log.Warning(
            LogMessages.lJ(),
            correlationId,
            e.WindowHandle.ToInt64(),
            _workerW.ToInt64(),
            shellWindow.ToInt64(),
            shellProcessId,
            shellThreadId,
            progmanWindow.ToInt64(),
            progmanProcessId,
            progmanThreadId);

        // Read before _workerW is cleared, so the final log line can report whether wallpapers
        // existed when the worker was lost.
        var hadWallpapers = Wallpapers.Count > 0;
        Log.Information(
            LogMessages.lj(),
            correlationId,
            hadWallpapers,
            hadWallpapers ? null : LogMessages.lK());
        // Cleared before rediscovery so that the restore status reflects a fresh search and not
        // the destroyed handle.
        _workerW = IntPtr.Zero;

        await RediscoverWorkerWAsync(LogMessages.lk(), correlationId);

        Log.Information(
            LogMessages.lL(),
            correlationId,
            _workerW == IntPtr.Zero ? LogMessages.lm() : hadWallpapers ? LogMessages.lM() : LogMessages.ll(),
            _workerW.ToInt64());
    }

    /// <summary>
    /// Attaches the wallpaper window and then sizes it to the monitor bounds; SetWindowPos failures
    /// are only logged and still return 0, while any exception becomes 20120.
    /// </summary>
    private async Task<int> PlaceWallpaperWindowAsync(
        IDisplayMonitor monitor,
        nint windowHandle)
    {
        var windowRect = default(NativeMethods.RECT);
        Log.Information(
            $"{LogMessages.LZ()}{monitor.DeviceName}{LogMessages.gD()}{monitor.Bounds}");
        var result = 0;
        try
        {
            result = await AttachToWorkerWAsync(windowHandle);
            if (result == 0)
            {
                // With no worker handle, the window is placed directly at the monitor's screen
                // coordinates.
                if (_workerW == IntPtr.Zero)
                {
                    Log.Information(LogMessages.Lz());
                    // Flag 16 is SWP_NOACTIVATE, so the wallpaper window is moved and sized
                    // without being activated.
                    var windowPositionResult = NativeMethods.SetWindowPos(
                        windowHandle,
                        0,
                        monitor.Bounds.X,
                        monitor.Bounds.Y,
                        monitor.Bounds.Width,
                        monitor.Bounds.Height,
                        16);
                    if (!windowPositionResult)
                    {
                        Log.Error(LogMessages.lA());
                    }
                }
                else
                {
                    await WaitForWorkerWInputSettle();
                    // Maps the worker's client origin into screen coordinates; only Left and Top
                    // of the converted rectangle are used afterwards.
                    NativeMethods.MapWindowPoints(
                        _workerW,
                        IntPtr.Zero,
                        ref windowRect,
                        2);
                    Log.Information(
                        $"{LogMessages.la()}{windowRect.Left}{LogMessages.dZ()}{windowRect.Top}{LogMessages.dZ()}{windowRect.Right - windowRect.Left}{LogMessages.dZ()}{windowRect.Bottom - windowRect.Top}{LogMessages.aB()}");
                    // Child coordinates are relative to the worker, so the worker's screen origin
                    // is subtracted: with the worker at (-1920, 0) and the monitor at (0, 0), the
                    // window goes to (1920, 0).
                    windowRect.Left = monitor.Bounds.X -
                                      windowRect.Left;
                    windowRect.Top = monitor.Bounds.Y -
                                     windowRect.Top;
                    Log.Information(
                        $"{LogMessages.fO()}{windowRect.Left}{LogMessages.dZ()}{windowRect.Top}{LogMessages.dZ()}{monitor.Bounds.Width}{LogMessages.dZ()}{monitor.Bounds.Height}{LogMessages.aB()}");
                    var chosenWindowPositionFound = NativeMethods.SetWindowPos(
                        windowHandle,
                        0,
                        windowRect.Left,
                        windowRect.Top,
                        monitor.Bounds.Width,
                        monitor.Bounds.Height,
                        16);
                    if (!chosenWindowPositionFound)
                    {
                        Log.Error(LogMessages.lB());
                    }
                }

                // LWA_ALPHA (2) with alpha 255 makes the layered window fully opaque.
                NativeMethods.SetLayeredWindowAttributes(
                    windowHandle,
                    0,
                    255,
                    2);
                DesktopUtil.RefreshDesktop();
            }
        }
        catch (Exception ex)
        {
            // Logs only the message text and turns the failure into code 20120 instead of
            // rethrowing.
            Log.Error(
                LogMessages.lb() +
                ex.Message);
            result = 20120;
        }

        return result;
    }
}
