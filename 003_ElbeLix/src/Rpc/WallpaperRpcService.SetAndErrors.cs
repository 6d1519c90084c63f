/*
 * Exposes RPC entry points for applying wallpapers, driving the wallpaper carousel and preparing a
 * publish, and handles exceptions raised while wallpapers play. Set requests are forwarded to the
 * preview path, which runs on the UI thread. Wallpaper exceptions are turned into an error report:
 * the code gathers diagnostic values, flushes and uploads the user log, posts the report to the
 * engine client and may raise the WallpaperError event. A shared timer, created on first use,
 * schedules ReOpenWorkerWTips.
 */
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Helpers.Pinvoke;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Utils;
using ElbeLix.Net;
using ElbeLix.Services;
using Serilog;
using WallpaperRender.Exceptions;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Services;
using WallpaperRender.Wallpapers;

namespace ElbeLix.Rpc;

public partial class WallpaperRpcService : IWallpaperRpcService
{
    /// <summary>
    /// Same as the preview call, with exArgs left null.
    /// </summary>
    public async Task<SetWallpaperResp> SetWallpaperAsync(
        string id,
        WallpaperType type,
        string data,
        string source,
        int timestamp) =>
        await SetWallpaperPreviewAsync(id, type, data, source, timestamp);

    /// <summary>
    /// SetWallpaperPreviewInner is run through App.Current.RunInUIThreadAsync, and its response is
    /// returned to the RPC caller.
    /// </summary>
    public async Task<SetWallpaperResp> SetWallpaperPreviewAsync(
        string id,
        WallpaperType type,
        string data,
        string source,
        int timestamp,
        Dictionary<string, object>? exArgs = null) =>
        await App.Current.RunInUIThreadAsync(() => SetWallpaperPreviewInner(id, type, data, source, timestamp, exArgs));

    /// <summary>
    /// Applies the threshold to each Webview2Wallpaper currently held by WallpaperService, one
    /// after another. Wallpapers of other types are not changed.
    /// </summary>
    private async Task FpsSourceThresholdSet(int threshold)
    {
        Log.Information("Set fps source threshold: {Threshold}", threshold);
        List<Webview2Wallpaper> allWebview2Wallpaper = App.GetService<IWallpaperService, WallpaperService>().Wallpapers.OfType<Webview2Wallpaper>().ToList();
        if (allWebview2Wallpaper.Count == 0)
        {
            return;
        }
        foreach (Webview2Wallpaper wallpaper in allWebview2Wallpaper)
        {
            await wallpaper.SetFpsLimitAsync(threshold);
        }
    }

    /// <summary>
    /// The timer is created once with an argument of 30 * 1000 = 30000, and ReOpenWorkerWTips is
    /// subscribed only at creation, so repeated calls never attach the handler twice.
    /// </summary>
    private async Task CloseReducedWatcher()
    {
        if (_tipsTimer == null)
        {
            _tipsTimer = new CustomThreadingTimer(30 * 1000);
            _tipsTimer.Tick += ReOpenWorkerWTips;
        }
        // Runs on every call, whether the timer was just created or already existed.
        _tipsTimer.Restart();
    }

    /// <summary>
    /// Only scene-type wallpapers get a log flush, and the wait is bounded by a two-second timeout.
    /// Errors are logged and swallowed, so the caller's log upload still runs.
    /// </summary>
    private async Task FlushWallpaperLogAsync(IWallpaperModel? model)
    {
        if (model == null)
        {
            Log.Information("Wallpaper model is null, skip log flush");
            return;
        }
        try
        {
            if (!model.WallpaperInfo.Type.IsSceneWallpaperType())
            {
                return;
            }
            await WallpaperPlayerHelper.LogFlush().WithTimeoutAsync(TimeSpan.FromSeconds(2));
        }
        catch (Exception e)
        {
            Log.Error(e, "Wallpaper log flush failed");
        }
    }

    /// <summary>
    /// Result is always true. For Start, Pause, Stop and GetCurrentStatus, the carousel status is
    /// returned in RespArgs as an int. UpdateList and any unmatched operation leave RespArgs
    /// untouched.
    /// </summary>
    public async Task<WallpaperCarouselResp> WallpaperCarouselAsync(WallpaperCarouselReq req)
    {
        Log.Information("call wallpaperCarousel:{Opration}", req.Opration);
        var result = new WallpaperCarouselResp { Result = true };

        switch (req.Opration)
        {
            case WallpaperCarouselReq.CarouselOperation.Start:
                {
                    var wallpaperService = App.GetService<WallpaperCarouselService>();
                    // The designed start id is optional. A missing ExArgs, a missing key or a null
                    // value passes null.
                    var success = wallpaperService.Start(req.ExArgs != null && req.ExArgs.TryGetValue(WallpaperCarouselService.ARG_KEY_DESIGNED_START_WPID, out var designedStartId) ? designedStartId?.SafeString() : null);
                    // The status is read after Start has run, so it shows the outcome.
                    // ARG_KEY_UNAVAILABLE is the inverse of Start's return value.
                    result.RespArgs[WallpaperCarouselService.ARG_KEY_STATUS] = (int)App.GetService<WallpaperCarouselService>().CurrentStatus();
                    result.RespArgs[WallpaperCarouselService.ARG_KEY_UNAVAILABLE] = !success;
                    break;
                }
            case WallpaperCarouselReq.CarouselOperation.Pause:
                {
                    App.GetService<WallpaperCarouselService>().Pause();
                    result.RespArgs[WallpaperCarouselService.ARG_KEY_STATUS] = (int)App.GetService<WallpaperCarouselService>().CurrentStatus();
                    break;
                }
            case WallpaperCarouselReq.CarouselOperation.Stop:
                {
                    App.GetService<WallpaperCarouselService>().Stop();
                    result.RespArgs[WallpaperCarouselService.ARG_KEY_STATUS] = (int)App.GetService<WallpaperCarouselService>().CurrentStatus();
                    break;
                }
            case WallpaperCarouselReq.CarouselOperation.UpdateList:
                {
                    App.GetService<WallpaperCarouselService>().UpdateCarouselList();
                    break;
                }
            case WallpaperCarouselReq.CarouselOperation.GetCurrentStatus:
                {
                    var status = App.GetService<WallpaperCarouselService>().CurrentStatus();
                    result.RespArgs[WallpaperCarouselService.ARG_KEY_STATUS] = (int)status;
                    break;
                }
        }
        return result;
    }

    /// <summary>
    /// 处理客户端异常、上报异常
    /// </summary>
    /// <param name="ex"></param>
    private async void HandlerWallpaperExceptionAsync(Exception ex)
    {
        // 应用都退出来了，不处理
        if (App.IsTerminating)
        {
            Log.Information("App is terminating, no handle exception");
            return;
        }
        // Only WallpaperException goes through the full report path. EnginePlayerException only
        // raises WallpaperError with its own message, and any other exception type is ignored.
        if (ex is WallpaperException wallpaperException)
        {
            var screenMessage = "";
            var vaild = false;

            // For this code, a failed WorkerW window lookup sets the screen message. Separately,
            // vaild becomes true when the WpChangeErrorRet registry value equals 2.
            if (wallpaperException.ErrCode == 20118)
            {
                var workerW = NativeMethods.FindWindow("WorkerW", null);
                if (workerW.Equals(IntPtr.Zero))
                {
                    Log.Warning("WPEngineHasNoWorkerWHandle,code:{Code}", wallpaperException.ErrCode);
                    screenMessage = "WorkerWDestoryedError";
                }
                if (RegistryHelper.GetBehaviorRegistryValue(RegistryKeyDefinitions.WpChangeErrorRet).SafeInt() == 2)
                {
                    vaild = true;
                }
            }
            // This code uses the same registry rule for vaild, but without the WorkerW lookup.
            if (wallpaperException.ErrCode == 10108 && RegistryHelper.GetBehaviorRegistryValue(RegistryKeyDefinitions.WpChangeErrorRet).SafeInt() == 2)
            {
                vaild = true;
            }
            // These values are serialized to JSON and sent as the report's extra data.
            var additional = new Dictionary<string, object>();
            // If a lookup throws, the keys filled before the failure are kept and the report is
            // still sent.
            try
            {
                additional[HandlerExceptionAppendArgsKeys.DaemonPlayerArgs] = RegistryHelper.GetBehaviorRegistryValue(RegistryKeyDefinitions.SessionChangeReason);
                additional[HandlerExceptionAppendArgsKeys.Message] = screenMessage;
                additional[HandlerExceptionAppendArgsKeys.Vaild] = vaild;
                additional[HandlerExceptionAppendArgsKeys.WallpaperInfo] = wallpaperException.Model;
                // A null Model yields false.
                additional[HandlerExceptionAppendArgsKeys.NeedReset] = wallpaperException.Model?.WallpaperInfo.Retry??false;
                additional[HandlerExceptionAppendArgsKeys.SystemMetrics_4096] = NativeMethods.GetSystemMetrics(4096);
                if (wallpaperException.ErrCode == 20118)
                {
                    // The WorkerW diagnostic snapshot is attached only for code 20118.
                    additional[HandlerExceptionAppendArgsKeys.WorkWDiagnosticSnapshot] = App.GetService<IWallpaperService>().LastWorkerWDiagnosticSnapshot;
                }

                if (wallpaperException.InnerException != null)
                {
                    additional[HandlerExceptionAppendArgsKeys.InnerExceptionMessage] = wallpaperException.InnerException.Message;
                }

                // Check status is appended only when ErrCodeNeedChecked accepts the error code.
                if (ErrCodeNeedChecked(wallpaperException.ErrCode)) AppendWallpaperCheckStatus(additional);

            }
            catch (Exception e)
            {
                Log.Error("HandlerExceptionAppendArgs Error: {Error}", e.ToString());
            }

            // Stays null if the upload fails, and the report then carries an empty string.
            string? userLogUrl = null;
            try
            {
                // FlushWallpaperLogAsync catches its own errors, so a failed flush does not
                // prevent the upload attempt.
                await FlushWallpaperLogAsync(wallpaperException.Model);
                userLogUrl = await App.GetService<WallpaperPlayerService>().UploadUserLogAsync();
            }
            catch (Exception)
            {
                Log.Error("UploadUserLogFail");
            }

            // A restore-once model suppresses the report unless the error is a runtime crash. For
            // example, IsRestoreOnce true with IsRuntimeCrash false only logs, while
            // IsRuntimeCrash true still reports. A null Model always reports.
            if ((wallpaperException.Model?.IsRestoreOnce ?? false) && !wallpaperException.IsRuntimeCrash)
            {
                Log.Information("Wallpaper restore once, no report, code:{Code}", wallpaperException.ErrCode);
            }
            else
            {
                App.GetService<EngineClient>().PostClientErrorAsync(wallpaperException.ErrCode, wallpaperException.Message, additional.JsonStringify(), userLogUrl ?? "", "wallpaper");
            }

            // The user-facing event is independent of the report. It is skipped for
            // WorkerWDestoryedException, WallpaperRestoreException and code 10111, and whenever
            // the carousel status is anything other than None.
            if (ex is not WorkerWDestoryedException && ex is not WallpaperRestoreException && wallpaperException.ErrCode != 10111 && App.GetService<WallpaperCarouselService>().CurrentStatus() == CarouselStatus.None)
            {
                // The error code, not the exception message, is translated into the text shown to
                // the user.
                WallpaperError?.Invoke(this, new ApplyWallpaperError { Message = TransErrCodeToMsg(wallpaperException.ErrCode) });
            }
        }
        else if (ex is EnginePlayerException enginePlayerException)
        {
            WallpaperError?.Invoke(this, new ApplyWallpaperError { Message = enginePlayerException.Message });
        }
    }

    /// <summary>
    /// Delegates directly to WallpaperPlayerService and returns its result unchanged.
    /// </summary>
    public async Task<bool> WorkBeforePublish(string data, Dictionary<string,object>? exArgs)
    {
        return await App.GetService<WallpaperPlayerService>().WorkBeforePublish(data, exArgs);
    }
}
