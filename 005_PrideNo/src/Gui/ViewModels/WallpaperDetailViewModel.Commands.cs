/*
 * Holds the wallpaper detail view model's commands for downloading and applying a wallpaper, and
 * the login and screen-choice checks that come before them. DownloadCurrentWallpaper checks the
 * info and the free disk space, gets a download view model from DownloadManagerViewModel, attaches
 * this view model's progress, finished and error handlers to it, and starts the download.
 * ApplyCurrentWallpaper fetches the wallpaper record from EngineClient, may ask for confirmation
 * after CheckCarouselStatus, applies the wallpaper, and reports the outcome through
 * SensorsReporter and EngineClient. Both PreCheck methods require a login, then either skip the
 * screen-choice dialog or show it before previewing or applying.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml.Controls;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Events;
using Common.Utils;
using PrideNo.Events;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Serilog;
using Common.Extensions;
using Common.Helpers;
using Common.UI.Utils;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Imaging;

namespace PrideNo.Gui.ViewModels
{
    public partial class WallpaperDetailViewModel
    {
        #region command

        /// <summary>
        /// The toolkit generates a DownloadCurrentWallpaperCommand from this method that takes a
        /// WallpaperInfo parameter.
        /// </summary>
        [RelayCommand]
        private async Task DownloadCurrentWallpaper(WallpaperInfo info)
        {
            // 记录开始执行下载壁纸命令
            Log.Information("DownloadCurrentWallpaper - 开始执行下载壁纸命令，下载域名：{Host}",
                Uri.TryCreate(info.FileUrl, UriKind.Absolute, out var fileUri) ? fileUri.Host : string.Empty);
            // A non-null DownloadViewModel means a download has already been set up here, so the
            // command returns at once. The property is assigned below only after both checks pass.
            if (this.DownloadViewModel != null)
            {
                return;
            }

            // The result starts as NoLogin and only the failed checks replace it. After the catch
            // block, it decides whether a client error is posted.
            var result = ApplyResult.MakeInformation(ErrorCode.NoLogin);

            try
            {
                // On invalid info the method shows a toast, records ExtraInvalid and throws. The
                // catch below only logs the exception, so control still reaches the error-post
                // step.
                if (!info.IsDataValid())
                {
                    ToastsHelper.ShowMainError("下载壁纸失败：拓展信息获取失败，请尝试重新下载");
                    result = ApplyResult.MakeInformation(ErrorCode.ExtraInvalid, "下载壁纸失败：拓展信息获取失败，请尝试重新下载");
                    throw new ApplyException(result);
                }

                // Free space in the save directory is compared with info.size. With 100 free and a
                // size of 150, the check fails with the same ExtraInvalid code as the check above.
                if (FileUtils.GetFreeSpace(WallpaperDirHelper.GetWallpaperSaveDir()) < info.size)
                {
                    ToastsHelper.ShowMainError("下载壁纸失败：磁盘剩余空间不足，请清理后重试");
                    result = ApplyResult.MakeInformation(ErrorCode.ExtraInvalid, "下载壁纸失败：磁盘剩余空间不足，请清理后重试");
                    throw new ApplyException(result);
                }

                // Extra carries the info so the download view model keeps the wallpaper it belongs
                // to.
                this.DownloadViewModel = App.GetService<DownloadManagerViewModel>().PrepareDownloadViewModel(this.Id,
                    info.FileUrl);
                this.DownloadViewModel.Extra = info;
                // Each handler is removed before it is added, so a reused instance never has the
                // same handler attached twice. Otherwise each progress update would reach
                // OnDownloadProgress more than once.
                this.DownloadViewModel.ProgressHandler -= this.OnDownloadProgress;
                this.DownloadViewModel.ProgressHandler += this.OnDownloadProgress;
                this.DownloadViewModel.FinishedHandler -= this.OnDownloadFinished;
                this.DownloadViewModel.FinishedHandler += this.OnDownloadFinished;
                this.DownloadViewModel.ErrorHandler -= this.OnError;
                this.DownloadViewModel.ErrorHandler += this.OnError;
                App.GetService<SensorsReporter>().Track("NPX17_InterestDownload",
                    SensorsReportHelper.CreateWallpaperData(info));
                App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(this.Id, DownloadAction.start));
                // The flag is set before the await, so it is already true while the download
                // command runs.
                this.DownloadingOrExtracting = true;
                await this.DownloadViewModel.DownloadCommand.TryExecuteAsync();
            }
            catch (Exception e)
            {
                // Every exception, including the ApplyException thrown above, is logged and
                // swallowed here, so the command does not fault.
                Log.Error(e, "DownloadCurrentWallpaper - 下载壁纸时发生异常");
            }

            if (result != null && result.ErrorType.NeedUIPost())
            {
                var param = new Dictionary<string, object>();
                // The "from" tag separates automatic requests (info.Auto) from manual ones. The
                // posted parameters are an empty dictionary.
                var from = info.Auto ? "RotateReporter" : "DownloadCurrentWallpaper";
                App.GetService<EngineClient>().PostClientErrorAsync((int)result.ErrorType, result.ErrMsg, param.JsonStringify(), $"你当前的操作来自：{from}");
            }
        }

        [RelayCommand]
        private async Task<ApplyResult> PreCheckAndDownloadWallpaper(WallpaperInfo info)
        {
            // A visitor login is tried first. If it fails, a full login is triggered without
            // awaiting it, and UserDenied is returned.
            if (LoginHelper.IsUnlogin() && !await LoginHelper.CheckAndTriggerVisitorLoginAsync())
            {
                LoginHelper.CheckAndTriggerLoginAsync("壁纸预览");
                return ApplyResult.MakeInformation(ErrorCode.UserDenied);
            }

            // The screen-choice dialog is skipped when the multi-display setup has already been
            // changed, or when the info is Auto or FromUU.
            if (App.GetService<IUserBehaviorReader>().HasChangedMultiDisplayConfig || info.Auto || info.FromUU)
            {
                return await this.ShowWallpaperPreviewAsync(info);
            }

            // Only a Primary result goes on to the preview. Any other result returns
            // DownloadCancle.
            var r = await App.GetService<MainWindow>().GetChooseScreenDialog().SafeShowAsync();
            if (r == ContentDialogResult.Primary)
            {
                ToastsHelper.ShowMainSuccess("下载壁纸中，请稍候...");
                return await this.ShowWallpaperPreviewAsync(info);
            }

            return ApplyResult.MakeInformation(ErrorCode.DownloadCancle);
        }

        [RelayCommand]
        private async Task ApplyCurrentWallpaper()
        {
            // Only the last 8 characters of the Id are logged. A 12-character id logs characters 5
            // to 12, and an id of 8 characters or fewer is logged whole.
            Log.Information("ApplyCurrentWallpaper - 开始执行应用壁纸命令，ID尾部：{Id}",
                this.Id.Length > 8 ? this.Id.Substring(this.Id.Length - 8) : this.Id);
            App.GetService<EventBusService>().PostEvent(new ManulWallpaperEvent());
            var response = await App.GetService<EngineClient>().GetWallpaper(this.Id, "detail");
            Log.Information("ApplyCurrentWallpaper - 获取壁纸详情结果：{Success}", response?.IsSuccess);
            // Entrance is cleared once it has been captured for tracking, so a later apply is not
            // credited to the same entrance.
            var trackData = SensorsReportHelper.CreateWallpaperData(response?.Data, null, this.Entrance);
            this.Entrance = string.Empty;
            App.GetService<SensorsReporter>().Track("NPX17_BtnApplyWallpaperClicked", trackData);

            if (await WallpaperDetailViewModel.CheckCarouselStatus())
            {
                // A Secondary dialog result ends the command before anything is applied.
                if (await App.GetService<MainWindow>().ShowMessageDialogAsync("应用轮播中壁纸",
                            "此壁纸是轮播中的壁纸可以点击确定后继续应用。", true, "取消", false, null,
                            "确定", width: 320) == ContentDialogResult.Secondary)
                {
                    return;
                }
            }
            else
            {
                Log.Information("应用壁纸 - 壁纸不是轮播中壁纸");
            }

            if (!this.CanApplyWallpaper(response.Data))
            {
                return;
            }

            App.GetService<SensorsReporter>().Track("NPX17_ApplyWallpaperStart", trackData);
            // The wallpaper is applied only for a successful response with non-null Data.
            // Otherwise the result is WallpaperInfoInvalid.
            var result = response.IsSuccess && response.Data != null
                ? await this.ApplyWallpaperAsync(response.Data)
                : ApplyResult.MakeInformation(ErrorCode.WallpaperInfoInvalid);

            if (result.Success)
            {
                App.GetService<SensorsReporter>().Track("NPX17_ApplyWallpaperSuccess", trackData);
            }
            else if (result.ErrorType != ErrorCode.ApplyCanceled && result.ErrorType != ErrorCode.ApplyIgnored)
            {
                if (result.ErrorType != ErrorCode.NoChooseTargetDisplay && result.ErrorType != ErrorCode.DownloadCancle &&
                    result.ErrorType != ErrorCode.NoTargetDisplay)
                {
                    ToastsHelper.ShowApplyError(result.ErrMsg, (ApplyErrorLevel)result.ErrorLevel);
                }

                trackData["error_type"] = result?.ErrorType.ToString() ?? string.Empty;
                App.GetService<SensorsReporter>().Track("NPX17_ApplyWallpaperFailed", trackData);
            }

            // A DownloadFailed result is tracked a second time under its own event, in addition to
            // the general failure event.
            if (result != null && result.ErrorType == ErrorCode.DownloadFailed)
            {
                trackData["error_type"] = result?.ErrorType.ToString() ?? string.Empty;
                App.GetService<SensorsReporter>().Track("NPX17_DownloadWallpaperFailed", trackData);
            }

            if (result != null && result.ErrorType.NeedUIPost())
            {
                // When the debug setting upload_log_on_error is non-zero, logs are uploaded
                // without awaiting. The range runs from the previous day's midnight to now, so at
                // 14:30 it covers about 38.5 hours.
                if (App.GetService<LogicSettingService>().GetInt("debug", "upload_log_on_error", 0) != 0)
                {
                    Log.Information("应用壁纸失败，开始上传用户日志");
                    var now = DateTime.Now;
                    App.GetService<TraceReportService>().UploadUserLogsAsync(LoginHelper.getUserId(), now.Date.AddDays(-1), now);
                }
                else
                {
                    Log.Information("应用壁纸失败，未开启用户日志上传");
                }

                var param = await SensorsReportHelper.CreateWallpaperDataAsync(response.Data, null, null);
                // The last recorded behavior from the registry is attached to the error report.
                param["behavior"] = RegistryHelper.GetBehaviorRegistryValue("LastBehavior");
                App.GetService<EngineClient>().PostClientErrorAsync((int)result.ErrorType, result.ErrMsg, param.JsonStringify(), "你当前的操作来自：ApplyCurrentWallpaper");
            }
        }
        #endregion

        #region functions

        /// <summary>
        /// Follows the same login and screen-choice steps as PreCheckAndDownloadWallpaper, but
        /// applies through ApplyWallpaperToDisplayAsync. It is a public method rather than a
        /// generated command.
        /// </summary>
        public async Task<ApplyResult> PreCheckAndApplyWallpaper(WallpaperInfo info)
        {
            Log.Information("登录前置检查：《{id}》", this.Id.Length > 8 ? this.Id.Substring(this.Id.Length - 8) : this.Id);

            if (LoginHelper.IsUnlogin() && !await LoginHelper.CheckAndTriggerVisitorLoginAsync())
            {
                LoginHelper.CheckAndTriggerLoginAsync("壁纸详情");
                return ApplyResult.MakeInformation(ErrorCode.UserDenied);
            }

            // The same skip conditions as in the download pre-check send the info directly to the
            // display apply.
            if (App.GetService<IUserBehaviorReader>().HasChangedMultiDisplayConfig || info.Auto || info.FromUU)
            {
                return await this.ApplyWallpaperToDisplayAsync(info);
            }

            // Any dialog result other than Primary cancels the request with DownloadCancle.
            var r = await App.GetService<MainWindow>().GetChooseScreenDialog().SafeShowAsync();
            if (r == ContentDialogResult.Primary)
            {
                ToastsHelper.ShowMainSuccess("下载壁纸中，请稍候...");
                return await this.ApplyWallpaperToDisplayAsync(info);
            }

            return ApplyResult.MakeInformation(ErrorCode.DownloadCancle);
        }
        #endregion
    }
}
