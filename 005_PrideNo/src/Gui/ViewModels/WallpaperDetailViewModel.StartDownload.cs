/*
 * Starts and cancels a wallpaper download from the detail page. StartDownload fetches the
 * wallpaper's info, returns early if the download manager reports it already downloaded for this
 * id and MD5 or a download or extraction is under way, and otherwise runs StartDownloadCommand.
 * StartCancelDownload posts an error download event, cancels, switches off auto mode for auto
 * items, and reports the cancellation to analytics and to the engine client.
 */
using System;
using System.Collections.Generic;
using Common.Extensions;
using Common.Models;
using Common.UI.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Models;
using Serilog;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// 壁纸详情页 ViewModel
/// </summary>
public partial class WallpaperDetailViewModel
{
    private async void StartDownload()
    {
        var engineClient = App.GetService<PrideNo.Net.EngineClient>();
        var res = await engineClient.GetWallpaper(Id);
        WallpaperInfo? wallpaperInfo = null;
        // If the fetch fails, the method ends without logging or downloading anything.
        if (res.IsSuccess)
        {
            wallpaperInfo = res.Data;
            var downLoadurl = wallpaperInfo.FileUrl;
            string serverMd5 = wallpaperInfo.FileMD5;
            string fileFormat = wallpaperInfo.Format.ToString();

            var downloadManger = App.GetService<DownloadManagerViewModel>();
            var exist = downloadManger.CheckWallpaperDownload(Id, serverMd5, out string errPath);
            if (exist)
            {
                Log.Information("Wallpaper[{WallPaperId}] exist ignore download it.", Id);
                return;
            }
            // This busy check runs only after the existence check, so an already downloaded
            // wallpaper logs "exist" even while busy.
            if (DownloadingOrExtracting)
            {
                Log.Information("Wallpaper[{WallPaperId}] 正在下载中...", Id);
                return;
            }

            await StartDownloadCommand.TryExecuteAsync(wallpaperInfo);
        }
    }

    private async void StartCancelDownload(object downloadItem, string wallpaperId)
    {
        App.GetService<PrideNo.Services.EventBusService>().PostEvent(new PrideNo.Events.DownloadActionEvent(Id, PrideNo.Events.DownloadAction.error));
        await StartCancelDownloadAsync(false);
        var extra = new Dictionary<string, object>();
        // Stays false unless the item is a DownloadItemViewModel whose Extra is a WallpaperInfo,
        // and it selects the reported event name below.
        bool auto = false;
        if (downloadItem is DownloadItemViewModel item)
        {
            if (item.Extra is WallpaperInfo wallpaperInfo)
            {
                auto = wallpaperInfo.Auto;
                // 取消自动
                if (wallpaperInfo.Auto)
                    App.GetService<PrideNo.Services.EventBusService>().PostEvent(new Common.UI.Events.AutoWallpaperEvent(false));

                extra = await PrideNo.Helpers.SensorsReportHelper.CreateWallpaperDataAsync(wallpaperInfo);
            }
        }
        var reason = ErrorCode.VIDEO_WALLPAPERENGINE_DOWNLOAD_CANCEL.ToString();
        extra["reason"] = reason;
        {
            // 私域新版事件
            App.GetService<Common.Services.SensorsReporter>().Track(PrideNo.Helpers.SensorsEvent.Wallpaper_Download_fail, extra);
        }
        {
            var applyResult = Common.Models.ApplyResult.MakeInformation(ErrorCode.VIDEO_WALLPAPERENGINE_DOWNLOAD_CANCEL, wallpaperId);
            var eventApply = auto == true ? Common.Rpc.ErrorReportEvent.AutoWallpaperApply : Common.Rpc.ErrorReportEvent.HandleWallpaperApply;
            // The event name is the player version string with the auto or manual event appended;
            // the post is not awaited.
            App.GetService<PrideNo.Net.EngineClient>().PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg, extra.JsonStringify(), Common.Utils.PackageUtils.GetEnginePlayerVersion() + eventApply);
        }
    }
}
