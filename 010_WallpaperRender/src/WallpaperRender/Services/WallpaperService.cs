/*
 * Manages the desktop host window and the list of running wallpapers. It hooks window-destroy
 * events on the host window's thread, checks each wallpaper's authorization, re-shows scene
 * wallpaper windows, waits for the host window to reach full virtual-screen size, and closes or
 * terminates wallpapers. The methods share _workerW, the wallpaper collection and
 * _windowEventHook. Each wallpaper loop that awaits works on a copy of Wallpapers, so changes to
 * the list during an await do not break the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Serilog;
using Common.Models;
using Common.Helpers.Pinvoke;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Models.Constants;
using WinEventHook;

namespace WallpaperRender.Services;

public partial class WallpaperService : IWallpaperService, IDisposable
{
    private void HookWindowEvents(string source, WorkerWDiscoveryAttempt? workerWDiscoveryAttempt, string classification)
    {
        Log.Information("[WallpaperService] Start window event hook ...");
        // Disposing the earlier hook first means repeated calls never leave an older hook alive
        // next to the new one.
        _windowEventHook?.Dispose();
        _windowEventHook = new(WindowEvent.EVENT_OBJECT_DESTROY);
        var workerWHandle = _workerW.ToInt64();
        var processId = 0;
        // GetWindowThreadProcessId returns the window's thread id and writes the owning process
        // id, and it returns 0 when the handle is not a valid window.
        var threadId = NativeMethods.GetWindowThreadProcessId(_workerW, out processId);
        Log.Information(
            "[WallpaperService] Hook target source={Source} discoveredWorkerW={DiscoveredWorkerW} workerW={WorkerW} processId={ProcessId} threadId={ThreadId} classification={Classification} validRect={ValidRect} visible={Visible} fallbackAllowed={FallbackAllowed}",
            source,
            workerWDiscoveryAttempt?.SelectedWorkerWHandle ?? 0,
            workerWHandle,
            processId,
            threadId,
            classification,
            workerWDiscoveryAttempt?.SelectedWorkerWValid ?? false,
            workerWDiscoveryAttempt?.SelectedWorkerWVisible ?? false,
            classification != WallpaperViewConstants.WorkerWDiscoveryUnavailable);
        // A zero thread id is only logged as a warning, and the method goes on to hook thread 0
        // anyway.
        if (threadId == 0)
        {
            Log.Warning(
                "[WallpaperService] Hook target invalid source={Source} workerW={WorkerW} reason={Reason} fallbackAllowed={FallbackAllowed}",
                source,
                workerWHandle,
                "ThreadIdUnavailable",
                true);
        }
        _windowEventHook.HookToThread(threadId);
        // The handler is added to the new hook after it is attached to the thread, so each hook
        // instance gets one subscription.
        _windowEventHook.EventReceived += WindowEventHook_EventReceived;
        Log.Information(
            "[WallpaperService] Window event hook active source={Source} workerW={WorkerW} threadId={ThreadId} scope={Scope}",
            source,
            workerWHandle,
            threadId,
            classification);
    }

    /// <summary>
    /// Returns true when there are no wallpapers. Otherwise it returns false at the first
    /// non-native wallpaper that fails the authorization check, and later wallpapers are not
    /// checked. For example, with three scene wallpapers where the second fails, the result is
    /// false and the third is never asked. An exception is logged, and the last value reached is
    /// returned, which is true if no check had finished.
    /// </summary>
    public async Task<bool> CheckWallpapersFullscreen()
    {
        if (Wallpapers.Count <= 0)
        {
            return true;
        }
        var isAuthorized = true;
        try
        {
            foreach (var wallpaper in new List<IWallpaper>(Wallpapers))
            {
                // Native wallpapers are never sent to the authorization check.
                if (wallpaper.Model.IsNativeWallpaper)
                {
                    Log.Information("[WallpaperService] Skipping fullscreen pause check for native wallpaper.");
                    continue;
                }
                isAuthorized = await WallpaperPlayerHelper.CheckWallpaperAuth(wallpaper.Model.WallpaperInfo.Id);
                if (!isAuthorized)
                {
                    Log.Warning("[WallpaperService] Wallpaper {Id} is not authorized.", wallpaper.Model.WallpaperInfo.Id);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("[WallpaperService] CheckWallpapersFullscreen result: {IsFullScreen}", ex.Message);
        }
        Log.Information("[WallpaperService] CheckWallpapersFullscreen result: {IsFullScreen}", isAuthorized);
        return isAuthorized;
    }

    /// <summary>
    /// Only scene-type wallpapers are shown. Each one is shown when its UI reports ready or when
    /// forceShow is set, and its main window and any mirror windows are shown with SW_SHOW.
    /// </summary>
    public async Task ShowWallpapersByCoverState(bool forceShow)
    {
        foreach (var wallpaper in new List<IWallpaper>(Wallpapers))
        {
            if (Common.Extensions.LangExtensions.IsSceneWallpaperType(wallpaper.Model.WallpaperInfo.Type))
            {
                var isUiReady = await WallpaperPlayerHelper.IsUiReady(wallpaper.Model.WallpaperInfo.Title);
                var shouldResume = isUiReady | forceShow;
                if (!shouldResume)
                {
                    continue;
                }
                Log.Debug("[WallpaperService] ShowWallpapersByCoverState, wallpaperFilePath: {Title}", wallpaper.Model.FilePath);
                // A zero main handle is skipped, but mirror windows are still shown.
                if (wallpaper.Handle != IntPtr.Zero)
                {             
                    NativeMethods.ShowWindow(wallpaper.Handle, NativeMethods.SW_SHOW);
                }
                if (wallpaper.MirrorHandles != null)
                {
                    foreach (var mirrorHandle in wallpaper.MirrorHandles)
                    {
                        NativeMethods.ShowWindow(mirrorHandle, NativeMethods.SW_SHOW);
                    }
                }
                Log.Debug("[WallpaperService] ShowWallpapersByCoverState wallpaper.ShowCoverLayer, wallpaperFilePath: {Title}", wallpaper.Model.FilePath);
            }
        }
    }

    /// <summary>
    /// Polls the host window's size up to 50 times, 100 ms apart (about 5 s), until its width and
    /// height equal the virtual screen bounds. Only the size is compared, not the position. If the
    /// sizes match after at least one retry, it waits another second before returning true. If they
    /// never match, it raises FullScreenCover and returns false.
    /// </summary>
    private async Task<bool> WaitForWorkerWInputSettle()
    {
        var rect = default(NativeMethods.RECT);
        NativeMethods.GetWindowRect(_workerW, out rect);
        Log.Information(
            "[WallpaperService] Active window input scope rect before check left={Left} top={Top} width={Width} height={Height}",
            rect.Left,
            rect.Top,
            rect.Right - rect.Left,
            rect.Bottom - rect.Top);

        var monitorBounds = _displayService.VirtualScreenBounds;
        Log.Information(
            "[WallpaperService] Primary monitor bounds left={Left} top={Top} width={Width} height={Height}",
            monitorBounds.X,
            monitorBounds.Y,
            monitorBounds.Width,
            monitorBounds.Height);

        var coverDetected = false;
        var retryCount = 0;
        const int maxRetry = 50;
        while (retryCount < maxRetry)
        {
            var width = rect.Right - rect.Left;
            var height = rect.Bottom - rect.Top;

            // Example: with 1920x1080 bounds, a 1920x1040 rect fails this test and starts a retry.
            if (width == monitorBounds.Width && height == monitorBounds.Height)
            {
                if (retryCount > 0)
                {
                    await Task.Delay(1000);
                }
                coverDetected = false;
                return true;
            }

            coverDetected = true;
            Log.Information(Resources.LogMessages.Kc());
            await Task.Delay(100);
            NativeMethods.GetWindowRect(_workerW, out rect);
            Log.Information(
                "[WallpaperService] Active window input scope rect after check left={Left} top={Top} width={Width} height={Height}",
                rect.Left,
                rect.Top,
                rect.Right - rect.Left,
                rect.Bottom - rect.Top);
            retryCount++;
        }

        if (coverDetected)
        {
            ReportError?.Invoke(this, ErrorCode.FullScreenCover);
        }
        return false;
    }

    /// <summary>
    /// Shows the wallpapers through the three-argument overload with true and no third value.
    /// </summary>
    public async Task ShowWallpapers(bool ignoreIsUiReady = false)
    {
        await ShowWallpapers(true, ignoreIsUiReady, null);
    }

    /// <summary>
    /// Does nothing when Wallpapers is empty. With terminate set, every wallpaper in _wallpapers is
    /// terminated. Otherwise each one is closed, except a running scene wallpaper whose title
    /// matches staticModel by exact ordinal comparison. That one has its user properties saved
    /// instead.
    /// </summary>
    public async Task CloseWallpapersExceptStatic(bool terminate, IWallpaperModel? staticModel, bool saveSettings)
    {
        if (Wallpapers.Count > 0)
        {
            if (terminate)
            {
                foreach (var wallpaper in _wallpapers)
                {
                    await wallpaper.Terminate();
                }
            }
            else
            {
                foreach (var wallpaper in _wallpapers)
                {
                    if (staticModel != null &&
                        Common.Extensions.LangExtensions.IsSceneWallpaperType(staticModel.WallpaperInfo.Type) &&
                        Common.Extensions.LangExtensions.IsSceneWallpaperType(wallpaper.Model.WallpaperInfo.Type) &&
                        string.Equals(staticModel.WallpaperInfo.Title, wallpaper.Model.WallpaperInfo.Title, StringComparison.Ordinal) &&
                        !wallpaper.IsPausedByImageMode)
                    {
                        await WallpaperPlayerHelper.SaveUserProperties(wallpaper.Model.WallpaperInfo.Title);
                        continue;
                    }
                    await wallpaper.Close();
                }
            }
            // The list is cleared even of the wallpapers that were skipped rather than closed.
            _wallpapers.Clear();
            if (saveSettings)
            {
                // WTerminalHandle is raised only when saveSettings is set and the list was not
                // empty.
                WTerminalHandle?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
