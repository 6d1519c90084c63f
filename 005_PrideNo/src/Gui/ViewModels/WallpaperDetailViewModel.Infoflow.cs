/*
 * Fetches the wallpaper identified by Id from EngineClient with the login cookie string, then
 * uploads it to the carousel, appends it to the carousel, or applies it directly. The three public
 * actions follow the same path: post the fetch, turn a failed or empty fetch into a
 * GetWallpaperFailed result, track start, complete and error events with one shared dataMap, and
 * show a toast for most failures. On the upload and append paths, error types whose NeedUIPost is
 * true also send a client error report, and a user-log upload when a setting allows it.
 * AppendWallpaperAsync decides whether a screen-choice dialog runs before the wallpaper is
 * applied.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Events;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Serilog;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using ABI.Microsoft.UI;
using Common.UI;
using Microsoft.UI.Dispatching;
using Newtonsoft.Json;
using WinRT;
using Action = System.Action;

namespace PrideNo.Gui.ViewModels;

public partial class WallpaperDetailViewModel
{
    public async Task UploadToInfoflow()
    {
        // The confirmation dialog appears only when CheckCarouselStatus returns true; otherwise
        // the upload goes ahead and only a log line is written.
        if (await CheckCarouselStatus())
        {
            var result =
                await App.GetService<MainWindow>().ShowMessageDialogAsync(
                    "将壁纸上传到轮播",
                    "此操作会将选中的壁纸上传至教室电视轮播列表中，即时生效",
                    true,
                    "取消",
                    false,
                    null,
                    "上传",
                    320);
            // Only a Secondary result ends the method, before any event or fetch happens; Primary,
            // None or any other result continues to the upload.
            if (result == ContentDialogResult.Secondary)
            {
                return;
            }
        }
        else
        {
            Log.Information("最新壁纸，直接上传");
        }

        // The event is posted before the fetch, so it goes out even when the fetch or
        // CanApplyWallpaper fails later.
        App.GetService<EventBusService>().PostEvent(new ManulWallpaperEvent());
        var res = await App.GetService<EngineClient>().GetWallpaper(Id, LoginHelper.GetCookieStr());
        // CanApplyWallpaper may receive null Data. When it returns false, nothing is tracked,
        // shown or reported.
        if (CanApplyWallpaper(res.Data))
        {
            var dataMap = SensorsReportHelper.CreateWallpaperData(res.Data);
            App.GetService<SensorsReporter>().Track("PageWallpaperUpload", dataMap);
            App.GetService<SensorsReporter>().Track("ClientUploadWallpaper", dataMap);
            ApplyResult applyRes;
            // A failed or empty fetch becomes a GetWallpaperFailed result, so it takes the same
            // toast, tracking and reporting path as an apply failure.
            if (res.IsSuccess && res.Data != null)
            {
                applyRes = await StartWallpaperPreview(res.Data);
            }
            else
            {
                applyRes = ApplyResult.MakeInformation(ErrorCode.GetWallpaperFailed, null);
            }

            // Canceled gets neither a toast nor an error event, while TaskExit and UiUpdateError
            // skip only the toast and are still tracked.
            if (applyRes.Success)
            {
                App.GetService<SensorsReporter>().Track("ClientUploadWallpaperComplete", dataMap);
            }
            else if (applyRes.ErrorType != ErrorCode.Canceled)
            {
                if (applyRes.ErrorType != ErrorCode.TaskExit && applyRes.ErrorType != ErrorCode.UiUpdateError)
                {
                    ToastsHelper.ShowApplyError(applyRes.ErrMsg!, (ApplyErrorLevel)applyRes.ErrorLevel);
                }

                // The ErrorType key is written into the shared dataMap, so the InstanceKill event
                // below carries it too.
                dataMap["ErrorType"] = applyRes?.ErrorType.ToString() ?? "";
                App.GetService<SensorsReporter>().Track("ClientUploadWallpaperError", dataMap);
            }

            // This check is separate from the branch above, so an InstanceKill result is tracked
            // under this event as well as under the error event.
            if (applyRes?.ErrorType == ErrorCode.InstanceKill)
            {
                dataMap["ErrorType"] = applyRes?.ErrorType.ToString() ?? "";
                App.GetService<SensorsReporter>().Track("ClientUploadInstanceKill", dataMap);
            }

            if (applyRes?.ErrorType.NeedUIPost() ?? false)
            {
                /*client 预处理，这种情况触发客户端错误日志收集上传和用户日志上传*/

                if (App.GetService<LogicSettingService>().GetInt(CommonConst.GroupClientSetting,
                        ClientSettingConst.GENERATELOGENABLE, 0) != 0)
                {
                    Log.Information("[AddToInfoflow] 开始上传用户日志");
                    // The log window runs from midnight of the previous day until now, so a call
                    // at 15:30 covers 39.5 hours.
                    var date = DateTime.Now;
                    App.GetService<TraceReportService>().UploadUserLogsAsync(
                        LoginHelper.getUserId(),
                        date.Date.AddDays(-1), date);
                }
                else
                {
                    Log.Information("[AddToInfoflow] 需要用户日志，但是设置未开启");
                }

                // The report gets the registry value under wall_camera_enable and is sent as a
                // JSON string; neither the log upload nor this post is awaited before the method
                // returns.
                var extJson = (await SensorsReportHelper.CreateWallpaperDataAsync(res.Data!));
                var value = RegistryHelper.GetBehaviorRegistryValue("IsDoodleMoveReplace");
                extJson["wall_camera_enable"] = value;
                App.GetService<EngineClient>().PostClientErrorAsync((int)applyRes!.ErrorType, applyRes.ErrMsg,
                    extJson.JsonStringify(), "0");
            }
        }
    }

    public async Task AddToInfoflow()
    {
        App.GetService<EventBusService>().PostEvent(new ManulWallpaperEvent());
        var res = await App.GetService<EngineClient>().GetWallpaper(Id, LoginHelper.GetCookieStr());
        if (res.Data != null)
        {
            // Setting FromUU makes AppendWallpaperAsync skip the screen-choice dialog for this
            // wallpaper.
            res.Data.FromUU = true;
        }
        if (CanApplyWallpaper(res.Data))
        {
            var dataMap = SensorsReportHelper.CreateWallpaperData(res.Data, null, Entrance);
            // Entrance is cleared once it has been copied into dataMap, so a later append does not
            // report the same entrance again.
            Entrance = string.Empty;
            App.GetService<SensorsReporter>().Track("PageWallpaperAppend", dataMap);
            App.GetService<SensorsReporter>().Track("ClientAppendWallpaper", dataMap);
            ApplyResult applyRes;
            if (res.IsSuccess && res.Data != null)
            {
                applyRes = await AppendWallpaperAsync(res.Data);
            }
            else
            {
                applyRes = ApplyResult.MakeInformation(ErrorCode.GetWallpaperFailed, null);
            }

            if (applyRes.Success)
            {
                App.GetService<SensorsReporter>().Track("ClientAppendWallpaperComplete", dataMap);
            }
            else if (applyRes.ErrorType != ErrorCode.Canceled)
            {
                // Unlike the upload path, only TaskExit skips the toast here; UiUpdateError is
                // still shown.
                if (applyRes.ErrorType != ErrorCode.TaskExit)
                {
                    ToastsHelper.ShowApplyError(applyRes.ErrMsg!, (ApplyErrorLevel)applyRes.ErrorLevel);
                }

                dataMap["ErrorType"] = applyRes?.ErrorType.ToString() ?? "";
                App.GetService<SensorsReporter>().Track("ClientAppendWallpaperError", dataMap);
            }

            if (applyRes?.ErrorType == ErrorCode.InstanceKill)
            {
                dataMap["ErrorType"] = applyRes?.ErrorType.ToString() ?? "";
                App.GetService<SensorsReporter>().Track("ClientAppendInstanceKill", dataMap);
            }

            if (applyRes?.ErrorType.NeedUIPost() ?? false)
            {
                /*client 预处理，这种情况触发客户端错误日志收集上传和用户日志上传*/

                if (App.GetService<LogicSettingService>().GetInt(CommonConst.GroupClientSetting,
                        ClientSettingConst.GENERATELOGENABLE, 0) != 0)
                {
                    Log.Information("[AddToInfoflow] 开始上传用户日志");
                    var date = DateTime.Now;
                    App.GetService<TraceReportService>().UploadUserLogsAsync(
                        LoginHelper.getUserId(),
                        date.Date.AddDays(-1), date);
                }
                else
                {
                    Log.Information("[AddToInfoflow] 需要用户日志，但是设置未开启");
                }

                var extJson = (await SensorsReportHelper.CreateWallpaperDataAsync(res.Data!));
                var value = RegistryHelper.GetBehaviorRegistryValue("IsDoodleMoveReplace");
                extJson["wall_camera_enable"] = value;
                App.GetService<EngineClient>().PostClientErrorAsync((int)applyRes!.ErrorType, applyRes.ErrMsg,
                    extJson.JsonStringify(), "0");
            }
        }
    }

    /// <summary>
    /// A user who is not logged in first gets a visitor login. If that fails, the full login prompt
    /// is started without being awaited and NotLogin is returned at once.
    /// </summary>
    private async Task<ApplyResult> AppendWallpaperAsync(WallpaperInfo info)
    {
        if (LoginHelper.IsUnlogin())
        {
            if (!await LoginHelper.CheckAndTriggerVisitorLoginAsync())
            {
                LoginHelper.CheckAndTriggerLoginAsync(string.Empty);
                return ApplyResult.MakeInformation(ErrorCode.NotLogin, null);
            }
        }

        // The screen-choice dialog is shown only when the multi-display configuration has never
        // been changed and the wallpaper did not come through AddToInfoflow.
        if (!App.GetService<IUserBehaviorReader>().HasChangedMultiDisplayConfig && !info.FromUU)
        {
            var result = await App.GetService<MainWindow>().GetChooseScreenDialog().SafeShowAsync();
            // Only Primary applies the wallpaper; closing or declining the dialog returns
            // UiUpdateError without applying anything.
            if (result == ContentDialogResult.Primary)
            {
                ToastsHelper.ShowMainSuccess("正在添加到轮播");
                return await ApplyWallpaperToDisplayAsync(info);
            }

            return ApplyResult.MakeInformation(ErrorCode.UiUpdateError, null);
        }

        // Once the user has changed the multi-display configuration, or for FromUU wallpapers, the
        // wallpaper is applied without asking.
        return await ApplyWallpaperToDisplayAsync(info);
    }

    public async Task PublicWallpaper()
    {
        // There is no CanApplyWallpaper check or Canceled handling in this path, so the apply event is tracked for
        // every attempt, including failed fetches.
        var res = await App.GetService<EngineClient>().GetWallpaper(Id, LoginHelper.GetCookieStr());
        // dataMap is built even when Data is null, so the apply event still records a failed
        // fetch.
        var dataMap = SensorsReportHelper.CreateWallpaperData(res.Data);
        App.GetService<SensorsReporter>().Track("ClientWallpaperApply", dataMap);
        ApplyResult applyRes;
        if (res.IsSuccess && res.Data != null)
        {
            applyRes = await ApplyWallpaperAsync(res.Data);
        }
        else
        {
            applyRes = ApplyResult.MakeInformation(ErrorCode.GetWallpaperFailed, null);
        }

        if (applyRes.Success)
        {
            App.GetService<SensorsReporter>().Track("ClientWallpaperApplyComplete", dataMap);
        }
        else
        {
            // A fetch failure gets its own message and UiUpdateError gets none; every other
            // failure, Canceled included, shows the generic setting-failed toast.
            if (applyRes.ErrorType == ErrorCode.GetWallpaperFailed)
            {
                ToastsHelper.ShowMainError("获取壁纸信息失败");
            }
            else if (applyRes.ErrorType != ErrorCode.UiUpdateError)
            {
                ToastsHelper.ShowMainError("壁纸设置失败");
            }

            // The error event is tracked for every failure, including UiUpdateError, which shows
            // no toast.
            dataMap["ErrorType"] = applyRes.ErrorType.ToString() ?? "";
            App.GetService<SensorsReporter>().Track("ClientWallpaperApplyError", dataMap);
        }
    }
}
