/*
 * Starts wallpaper downloads for the detail view, handles download failures, and runs the preview
 * and rotate-to-next-wallpaper flows, each reporting outcomes to analytics and to the engine
 * client. Download does not return the download outcome; it wires handlers onto the shared
 * DownloadViewModel, and failures surface later through OnError. A non-null DownloadViewModel acts
 * as the busy marker that turns a second Download call into a no-op. Preview and NextWallpaper
 * follow one pattern: fetch the record for Id, track entry events, run the action, branch on the
 * ApplyResult, then upload logs and post the error when NeedUIPost asks for it.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Net;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Events;
using Common.UI.Utils;
using PrideNo.Events;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using Microsoft.UI.Dispatching;
using Serilog;

namespace PrideNo.Gui.ViewModels
{
    public partial class WallpaperDetailViewModel
    {
        /// <summary>
        /// Error handler for the download view model, declared async void because it is attached as
        /// an event handler. Wallpaper details are available only when the sender is a
        /// DownloadItemViewModel whose Extra holds a WallpaperInfo. Otherwise info stays empty and
        /// autoWP stays false, so the report still goes out with just the error code.
        /// </summary>
        private async void OnError(object? sender, string message)
        {
            App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(Id, DownloadAction.error));
            await StartCancelCarouselDownloadAsync(false);
            var info = new Dictionary<string, object>();
            var autoWP = false;
            // Extra was set to the WallpaperInfo in Download, which is how the wallpaper comes
            // back to this handler.
            if (sender is DownloadItemViewModel { Extra: WallpaperInfo wpInfo })
            {
                autoWP = wpInfo.Auto;
                if (wpInfo.Auto)
                {
                    App.GetService<EventBusService>().PostEvent(new AutoWallpaperEvent(false));
                }

                // This replaces the dictionary, which is why the error code is written only after
                // this step.
                info = await SensorsReportHelper.CreateWallpaperDataAsync(wpInfo);
            }

            info[LangExtensions.StrSwitch("data_err_code")] = ErrorCode.DownloadError.ToString();
            App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("download_fail"), info);
            App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("desktop_local_download_fail"), info);
            var applyResult = ApplyResult.MakeInformation(ErrorCode.DownloadError, message, null);
            // Picks the function-type suffix. For example, a WallpaperInfo with Auto true gets the
            // rotate type, and every other case gets the local-wallpaper type.
            var autoWpS = autoWP
                ? LangExtensions.StrSwitch("rotate_wallpaper_type")
                : LangExtensions.StrSwitch("desktop_local_wallpaper_type");
            App.GetService<EngineClient>().PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg,
                $"{info.JsonStringify()}",
                LangExtensions.StrSwitch("function_type") + autoWpS);
        }

        /// <summary>
        /// The initial Success result changes only when the data check fails. Any exception,
        /// including the one thrown on purpose below, is logged and swallowed, so the final post
        /// block always runs with whatever applyResult holds.
        /// </summary>
        public async Task Download(WallpaperInfo wallpaperInfo)
        {
            // Returns at once while an earlier download's view model is still set.
            if (DownloadViewModel is not null)
                return;
            var applyResult = ApplyResult.MakeInformation(ErrorCode.Success);
            try
            {
                // On invalid data it shows a toast and throws into the catch. The DownloadError
                // result assigned first survives for the post at the end.
                if (!wallpaperInfo.IsDataValid())
                {
                    ToastsHelper.ShowMainError(LangExtensions.StrSwitch("wallpaper_data_invalid"));
                    applyResult = ApplyResult.MakeInformation(ErrorCode.DownloadError,
                        LangExtensions.StrSwitch("wallpaper_data_invalid"), null);
                    throw new ApplyException(applyResult);
                }

                // The view model is keyed by Id and the file URL.
                DownloadViewModel = App.GetService<DownloadManagerViewModel>()
                    .PrepareDownloadViewModel(Id, wallpaperInfo.FileUrl);
                DownloadViewModel.Extra = wallpaperInfo;
                // Removing each handler before adding it keeps this instance subscribed at most
                // once, even if the same view model is handed back again.
                DownloadViewModel.ProgressHandler -= OnDownloadProgress;
                DownloadViewModel.ProgressHandler += OnDownloadProgress;
                DownloadViewModel.FinishedHandler -= OnDownloadFinished;
                DownloadViewModel.FinishedHandler += OnDownloadFinished;
                DownloadViewModel.ErrorHandler -= OnError;
                DownloadViewModel.ErrorHandler += OnError;
                App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("start_download"),
                    SensorsReportHelper.CreateWallpaperData(wallpaperInfo));
                App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(Id, DownloadAction.start));
                // Set before awaiting, so the UI shows progress while the command runs.
                DownloadingOrExtracting = true;
                // The result of the download arrives through OnDownloadProgress, OnDownloadFinished and
                // OnError, not through this await.
                await DownloadViewModel.DownloadCommand.TryExecuteAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex, LangExtensions.StrSwitch(""));
            }

            // NeedUIPost decides whether the Success result or the DownloadError result gets
            // posted. The dictionary is empty here, so the posted JSON carries no wallpaper data.
            if (applyResult is not null && applyResult.ErrorType.NeedUIPost())
            {
                var info = new Dictionary<string, object>();
                App.GetService<EngineClient>().PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg,
                    $"{info.JsonStringify()}",
                    LangExtensions.StrSwitch("desktop_local_wallpaper_type"));
            }
        }

        /// <summary>
        /// Calls StartCancelDownloadAsync without awaiting it, so the returned task completes right
        /// away.
        /// </summary>
        public async Task CancelDownload()
        {
            StartCancelDownloadAsync(true);
        }

        /// <summary>
        /// 壁纸预览
        /// </summary>
        [RelayCommand]
        public async Task Preview()
        {
            // Fetches the wallpaper record for this view model's Id from the engine.
            var resp = await App.GetService<EngineClient>().GetWallpaper(Id);
            var record = resp.Data;
            // record is used before resp.IsSuccess is checked, so it is only marked when Data is
            // present.
            if (record != null)
                record.Auto = true;
            var info = SensorsReportHelper.CreateWallpaperData(record);
            App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("enter_desktop_preview"), info);
            App.GetService<SensorsReporter>()
                .Track(LangExtensions.StrSwitch("desktop_local_wallpaper_preview_view_exposure"), info);
            ApplyResult applyResult;
            // The preview runs only when the response succeeded and carries data. Any other
            // response becomes an Unknown result.
            if (resp.IsSuccess && resp.Data != null)
                applyResult = await StartWallpaperPreview(resp.Data);
            else
                applyResult = ApplyResult.MakeInformation(ErrorCode.Unknown);
            // Only Success is tracked as success. UnExpectedException gets neither a toast nor a
            // fail event. CaptorArgMsg is tracked as a failure but shows no toast.
            if (applyResult.Success)
            {
                App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("desktop_preview_success"), info);
            }
            else if (applyResult.ErrorType != ErrorCode.UnExpectedException)
            {
                if (applyResult.ErrorType != ErrorCode.CaptorArgMsg)
                    ToastsHelper.ShowApplyError(applyResult.ErrMsg, (ApplyErrorLevel)applyResult.ErrorLevel);
                info[LangExtensions.StrSwitch("data_err_code")] = $"{applyResult?.ErrorType}";
                App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("desktop_preview_fail"), info);
            }

            // UserIntercept is also a failure, so it is tracked as a fail above and as a cancel
            // here, with the same error code.
            if (applyResult?.ErrorType == ErrorCode.UserIntercept)
            {
                info[LangExtensions.StrSwitch("data_err_code")] = $"{applyResult?.ErrorType}";
                App.GetService<SensorsReporter>()
                    .Track(LangExtensions.StrSwitch("desktop_preview_cancel"), info);
            }

            if (applyResult is not null && applyResult.ErrorType.NeedUIPost())
            {
                // Log upload depends on an integer logic setting that defaults to 0, meaning skip.
                // The window runs from midnight of the previous day up to now. For example, at
                // 15:30 it covers about 39.5 hours.
                if (App.GetService<LogicSettingService>()
                        .GetInt(LangExtensions.StrSwitch("logic_setting"), LangExtensions.StrSwitch("upload_log"), 0) != 0)
                {
                    Log.Information(LangExtensions.StrSwitch("startup_log_upload_wallpaper_preview"));
                    var now = DateTime.Now;
                    App.GetService<TraceReportService>()
                        .UploadUserLogsAsync(LoginHelper.getUserId(), now.Date.AddDays(-1), now);
                }
                else
                {
                    Log.Information(LangExtensions.StrSwitch("skip_log_upload_wallpaper_preview"));
                }

                // Builds a separate dictionary from resp.Data rather than reusing info. Its
                // function_type entry is then overwritten with the registry value.
                var behaviorInfo = await SensorsReportHelper.CreateWallpaperDataAsync(resp.Data);
#pragma warning disable CS0612
                // CS0612 is the warning for an obsolete member. It is suppressed only around this
                // call.
                behaviorInfo[LangExtensions.StrSwitch("function_type")] = RegistryHelper.GetBehaviorRegistryValue(LangExtensions.StrSwitch("wallpaper_preview_method"))!;
#pragma warning restore CS0612

                var behavior = $"{behaviorInfo.JsonStringify()}";
                App.GetService<EngineClient>().PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg,
                    $"{behavior}",
                    LangExtensions.StrSwitch("desktop_local_wallpaper_preview_type")
                );
            }
        }

        /// <summary>
        /// Rotates to the wallpaper for Id by applying it, following the same result handling as
        /// Preview. The analytics data also includes the current Entrance value.
        /// </summary>
        internal async Task NextWallpaper()
        {
            var resp = await App.GetService<EngineClient>().GetWallpaper(Id);
            var record = resp.Data;
            if (record != null)
                record.Auto = true;
            var info = SensorsReportHelper.CreateWallpaperData(record, null, Entrance);
            // Entrance is cleared after use so a later rotation does not report the same entrance.
            Entrance = LangExtensions.StrSwitch("");
            App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("rotate"), info);
            App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("desktop_local_auto_choose"), info);
            ApplyResult applyResult;
            // Applies the wallpaper only when the response succeeded and has data. Any other
            // response falls back to Unknown.
            if (resp.IsSuccess && resp.Data != null)
                applyResult = await ApplyWallpaperAsync(resp.Data);
            else
                applyResult = ApplyResult.MakeInformation(ErrorCode.Unknown);
            // Success and failure are tracked as change events. As in Preview, UnExpectedException
            // is neither toasted nor tracked here.
            if (applyResult.Success)
            {
                App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("change_success"), info);
            }
            else if (applyResult.ErrorType != ErrorCode.UnExpectedException)
            {
                if (applyResult.ErrorType != ErrorCode.CaptorArgMsg)
                    ToastsHelper.ShowApplyError(applyResult.ErrMsg, (ApplyErrorLevel)applyResult.ErrorLevel);
                info[LangExtensions.StrSwitch("data_err_code")] = $"{applyResult?.ErrorType}";
                App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("change_fail"), info);
            }

            // Also tracked as a fail above, so a user cancel produces both the change-fail and
            // change-cancel events.
            if (applyResult?.ErrorType == ErrorCode.UserIntercept)
            {
                info[LangExtensions.StrSwitch("data_err_code")] = $"{applyResult.ErrorType}";
                App.GetService<SensorsReporter>().Track(LangExtensions.StrSwitch("change_cancel"), info);
            }

            // This reuses the preview log messages and the preview function type, so posts from
            // rotation are labelled the same way as posts from preview.
            if (applyResult is not null && applyResult.ErrorType.NeedUIPost())
            {
                if (App.GetService<LogicSettingService>()
                        .GetInt(LangExtensions.StrSwitch("logic_setting"), LangExtensions.StrSwitch("upload_log"), 0) != 0)
                {
                    Log.Information(LangExtensions.StrSwitch("startup_log_upload_wallpaper_preview"));
                    var now = DateTime.Now;
                    App.GetService<TraceReportService>()
                        .UploadUserLogsAsync(LoginHelper.getUserId(), now.Date.AddDays(-1), now);
                }
                else
                {
                    Log.Information(LangExtensions.StrSwitch("skip_log_upload_wallpaper_preview"));
                }

                var behaviorInfo = await SensorsReportHelper.CreateWallpaperDataAsync(resp.Data);
#pragma warning disable CS0612
                behaviorInfo[LangExtensions.StrSwitch("function_type")] = RegistryHelper.GetBehaviorRegistryValue(LangExtensions.StrSwitch("wallpaper_preview_method"))!;
#pragma warning restore CS0612
                var behavior = $"{behaviorInfo.JsonStringify()}";
                App.GetService<EngineClient>().PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg,
                    $"{behavior}",
                    LangExtensions.StrSwitch("desktop_local_wallpaper_preview_type")
                );
            }
        }
    }
}
