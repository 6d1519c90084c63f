using Common.Consts;
using Common.Models;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Utils;
using ElbeLix.Services;
using Serilog;
using WallpaperRender.Interface;
using WallpaperRender.Models;

namespace ElbeLix.Rpc;

/// <summary>
/// The members the parts of WallpaperRpcService call and none declares, and the contract members
/// whose only copy is in the other design (WallpaperRpcService.cs, under WALLPAPER_RPC_FOREIGN_DESIGN):
/// each joins the part that does the work here.
/// </summary>
public partial class WallpaperRpcService : IWallpaperRpcService
{
    private CustomThreadingTimer? _tipsTimer;

    public Task<SetWallpaperResp> SetWallpaperAsync(string id, WallpaperType format, string filePath, string token,
        bool native, Dictionary<string, object>? extArgs)
    {
        // A set passes the same token check as a preview, on the UI thread, and then sets.
        return App.Current.RunInUIThreadAsync(() => SetWallpaperPreview(token, id, format, filePath, 0, extArgs!, native));
    }

    /// <summary>
    /// The token-gated preview of WallpaperRpcService.Preview.cs, with the arguments in contract order.
    /// </summary>
    private Task<SetWallpaperResp> SetWallpaperPreviewInner(string id, WallpaperType type, string data, string source,
        int timestamp, Dictionary<string, object>? exArgs)
    {
        return SetWallpaperPreview(source, id, type, data, timestamp, exArgs!);
    }

    public Task CloseWallpaperAsync(ApplyedInformation applyedWallpaper)
    {
        return CloseWallpaper(applyedWallpaper);
    }

    public async Task CloseAllWallpaperAsync()
    {
        Log.Debug("[Rpc] close all wallpapers");
        await App.GetService<IWallpaperService>().CloseAllWallpapers(true);
    }

    public Task SetScreenSaverAsync(WallpaperType format, string filePath)
    {
        return ConfigureScreenSaverInfo(format, filePath);
    }

    public Task ExitAsync()
    {
        App.Current.RunInUIThread(App.ExitApplication);
        return Task.CompletedTask;
    }

    public Task RebootAsync()
    {
        App.Current.RunInUIThread(App.Reboot);
        return Task.CompletedTask;
    }

    private void EnginePlayerService_EnginePlayerError(object? sender, Exception e)
    {
        HandlerWallpaperExceptionAsync(e);
    }

    private void WallpaperRenderEvents_OnWallpaperError(object? sender, Exception e)
    {
        HandlerWallpaperExceptionAsync(e);
    }

    private static EngineRpcResp Error(string message)
    {
        return new EngineRpcResp { Code = -1, ErrMsg = message };
    }

    /// <summary>
    /// The folder of a wallpaper's resource: the path itself when it is a folder, else the file's
    /// folder.
    /// </summary>
    private static string? GetRootDirFormResourceFilepath(string? filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            return null;
        }

        return Directory.Exists(filePath) ? filePath : Path.GetDirectoryName(filePath);
    }

    /// <summary>
    /// Manifest paths of the saved wallpaper layouts that show <paramref name="wallpaperId"/>.
    /// </summary>
    private static IEnumerable<string> GetWallpaperSourceFolders(string wallpaperId)
    {
        return App.GetService<IUserSettingsService>().WallpaperLayout
            .Where(it => it.Wallpaper?.WallpaperInfo?.Id == wallpaperId)
            .Select(it => GetRootDirFormResourceFilepath(it.Wallpaper.FilePath))
            .Where(it => !string.IsNullOrEmpty(it))
            .Select(it => Path.Combine(it!, Constants.WpEngine.FILENAME_WALLPAPER_MANIFEST))
            .Distinct();
    }

    /// <summary>
    /// The message the interface shows for a wallpaper error code.
    /// </summary>
    private static string TransErrCodeToMsg(int errCode)
    {
        return Enum.IsDefined(typeof(ErrorCode), errCode) ? ((ErrorCode)errCode).ToString() : errCode.ToString();
    }

    /// <summary>
    /// The desktop-window errors (no WorkerW, desktop not ready) whose reports carry the wallpaper
    /// check status.
    /// </summary>
    private static bool ErrCodeNeedChecked(int errCode)
    {
        return errCode is 20118 or 10108;
    }

    private static void AppendWallpaperCheckStatus(Dictionary<string, object> additional)
    {
        var wallpaperService = App.GetService<IWallpaperService>();
        additional[HandlerExceptionAppendArgsKeys.WallpaperCount] = wallpaperService.Wallpapers.Count;
        additional[HandlerExceptionAppendArgsKeys.DesktopWorkerW] = (long)wallpaperService.DesktopWorkerW;
    }

    /// <summary>
    /// 30 seconds after the desktop watcher was reduced: the tips timer stops and the configured
    /// wallpaper is checked again.
    /// </summary>
    private void ReOpenWorkerWTips(object? sender, TimerTickEventArgs e)
    {
        _tipsTimer?.Stop();
        CheckWallpaperRules(false);
    }

    private void RestoreWallpaperTimer_Tick(object? sender, TimerTickEventArgs e)
    {
        CheckWallpaperRules(true);
    }

    /// <summary>
    /// Restores the configured wallpaper when the render service says it is missing.
    /// </summary>
    private void CheckWallpaperRules(bool fromTimer)
    {
        try
        {
            var context = new WallpaperRestoreDiagnosticContext(Guid.NewGuid().ToString("N"), fromTimer ? "rpc_timer" : "rpc_rules", 0);
            if (App.GetService<IWallpaperService>().NeedRestoreWallpaper(out _, context))
            {
                RestoreConfiguredWallpaper();
            }
        }
        catch (Exception e)
        {
            Log.Warning(e, "CheckWallpaperRules failed");
        }
    }

    private void RestoreConfiguredWallpaper()
    {
        var context = new WallpaperRestoreDiagnosticContext(Guid.NewGuid().ToString("N"), "rpc_restore", 0);
        _ = App.GetService<IWallpaperService>().RestoreWallpaperOnceAsync(false, context);
    }

    /// <summary>
    /// Each audio spectrum frame goes to the web wallpapers showing.
    /// </summary>
    private void FFTFrameAvailableCallBack(float[] frame)
    {
        GetWebview2Wallpapers().ForEach(w => w.SendSpectrumFrame(frame));
    }

    /// <summary>
    /// Each media-session event goes to the web wallpapers showing.
    /// </summary>
    private void MediaMonitorCallBack(string eventName, object data)
    {
        GetWebview2Wallpapers().ForEach(w => w.SendMediaEvent(eventName, data));
    }
}
