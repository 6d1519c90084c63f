/*
 * Runs one wallpaper package through download, decryption-key lookup, extraction and then
 * whichever apply steps were queued by the `mb...WhenDownloaded` flags (desktop, screensaver, lock
 * screen, IHU tool). Each step reports progress over the `EventBusService` and tracks start,
 * success and failure through `SensorsReporter`, all sharing one `dataMap`. Failures in download
 * or extraction are thrown as `ApplyException` to the outer catch, and `finally` closes the
 * auto-wallpaper launcher. Afterwards, an `applyResult` whose error type needs posting triggers an
 * optional log upload and a client error report. `OnDownloadResume` restarts the view model's
 * current download item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Net;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Events;
using Common.UI.Utils;
using Common.Models;
using Common.Utils;
using PrideNo.Events;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Windows.System;
using Serilog;

// 声明为部分类
namespace PrideNo.Gui.ViewModels;

public partial class WallpaperDetailViewModel
{
    #region 下载壁纸的代码
    // 异步下载，应用 壁纸（打包的壁纸， 一定都需要解压出来）
    public async void DownloadAndExtract(DownloadItemViewModel iDownloadViewModel)
    {
        // Starts as GeneralError so any path that never assigns a real result still carries an
        // error type into the report check at the end.
        ApplyResult applyResult = ApplyResult.MakeInformation(ErrorCode.GeneralError);
        // A soft cast: `Extra` yields null here when it is not a `WallpaperInfo`.
        WallpaperInfo wallpaperInfo = iDownloadViewModel.Extra as WallpaperInfo;
        // One data map serves every tracking call below, so a `Reason` written by one failed step
        // stays in the map for the steps after it.
        Dictionary<string, object> dataMap = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperInfo,null);
        try
        {
            // 如果已经有一个下载任务了, 就先取消
            if (DownloadViewModel != null)
            {
                // The handlers are detached before the item is cleaned so callbacks from the old
                // download no longer reach this view model.
                DownloadViewModel.ProgressHandler -= OnDownloadProgress;
                DownloadViewModel.FinishedHandler -= OnDownloadFinished;
                DownloadViewModel.ErrorHandler -= OnError;
                App.GetService<DownloadManagerViewModel>().CleanDownloadViewModel(DownloadViewModel);
                DownloadViewModel = null;

                // The package path is `<packageDir>/<Id><divider><FileMD5><package suffix>`, with
                // the divider read from resources, so the same Id and MD5 always resolve to the
                // same file.
                string packageDir = WallpaperDirHelper.GetPackageFolder(wallpaperInfo.Id, wallpaperInfo.FileMD5);
                string packageFilename = wallpaperInfo.Id + ResourceHelper.GetString("WPMD5Divider") +
                                         wallpaperInfo.FileMD5;
                string fullPackagePath = Path.Combine(packageDir,
                    packageFilename + SupportedExtensions.WALLPAPER_PACAKAGE_SUFFIX); //下载的压缩包路径
                string extractPackageDir = Path.Combine(packageDir, SupportedExtensions.WALLAPER_EXTRACT_DIR);

                Log.Debug(ResourceHelper.GetString("Log_StartDownloadAndExtractProcess"), Id);

                // 下载压缩包
                try
                {
                    // `Task.Run` with an async lambda unwraps the inner task, so this await waits
                    // for the resume command itself and its exceptions land in the catch below.
                    await Task.Run(() => iDownloadViewModel.ResumeCommand.TryExecuteAsync());
                }
                catch (Exception ex)
                {
                    // Every pending apply flag is cleared so a failed download cannot trigger a
                    // queued desktop, screensaver, lock-screen or IHU-tool apply on a later pass.
                    applyResult = ApplyResult.MakeInformation(ErrorCode.DownloadPackageFailed, ex.Message);
                    ToastsHelper.ShowMainError(ex.Message);
                    mbSetDesktopWallpaperWhenDownloaded = false;
                    mbSetScreensaverWhenDownloaded = false;
                    mbSetLockscreenWhenDownloaded = false;
                    mbUpdateEncryptIHUToolWhenDownloanded = false;
                    DownloadingOrExtracting = false;
                    // Rethrown as `ApplyException` so the outer catch records it with its error
                    // type.
                    throw new ApplyException(applyResult);
                }

                Log.Debug(ResourceHelper.GetString("Log_DownloadAndExtractProcessCompleted"), Id);

                // 解压
                if (string.IsNullOrEmpty(EncryptKey))
                {
                    // The key is cached in `EncryptKey` and fetched only when it is empty, so
                    // repeated runs reuse it.
                    var keyResult =  
                        await App.GetService<EngineClient>().GetEncryptKey(Id, false, PackageUtils.GetEnginePlayerVersion(),false);
                    // A call that succeeds but returns an empty key is handled the same as a
                    // failed call.
                    if (!keyResult.IsSuccess || string.IsNullOrEmpty(keyResult.Data.EncryptKey))
                    {
                        // Each error code picks a different reaction (upgrade prompt, login
                        // prompt, or a generic toast); the login prompt names the lock screen when
                        // a lock-screen apply is pending.
                        if (keyResult.ErrCode == ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                        {
                            App.GetService<UpgradeService>().OnEnginePlayerVersionIncompatible();
                        }
                        else if (keyResult.ErrCode == ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                        {
                            // 未登录且达到设置壁纸数量上限，弹出登录弹窗
                            LoginHelper.CheckAndTriggerLoginAsync(mbSetLockscreenWhenDownloaded? ResourceHelper.GetString("SetWallpaperError_Login_LockScreen") : ResourceHelper.GetString("Login_DownloadWallpaper"));
                            
                        }
                        else if (keyResult.ErrCode == ApiErrors.CODE_NEED_LOGIN)
                        {
                            // 需要登录，弹出登录弹窗
                            LoginHelper.CheckAndTriggerLoginAsync(mbSetLockscreenWhenDownloaded? ResourceHelper.GetString("SetWallpaperError_Login_LockScreen") : ResourceHelper.GetString("Login_DownloadWallpaper"));
                        }
                        else
                        {
                            ToastsHelper.ShowMainError(ResourceHelper.GetString("GetDecryptKeyFailed"));
                        }

                        // This return skips the catch and the error report at the end of the
                        // method, but `finally` still runs.
                        DownloadingOrExtracting = false;
                        return;
                    }

                    EncryptKey = keyResult.Data.EncryptKey;
                }

                // Start, error and finished events for extraction all carry `Id` so listeners can
                // match them to this wallpaper.
                App.GetService<EventBusService>().PostEvent(new ExtractActionEvent(Id, ExtractAction.start));

                // Extraction needs the decryption key; a null result or an empty `path` counts as
                // failure.
                var extractResult =
                    await App.GetService<WallpaperPackageService>().ExtractCustomPackageAsync(fullPackagePath, WallpaperDirHelper.GetWallpaperExtractDir(),EncryptKey);
                if (extractResult == null || string.IsNullOrEmpty(extractResult.path))
                {
                    applyResult = ApplyResult.MakeInformation(ErrorCode.ExtractPackageFailed);

                    App.GetService<EventBusService>().PostEvent(new ExtractActionEvent(Id, ExtractAction.error));
                    ToastsHelper.ShowMainError(ResourceHelper.GetString("WallpaperUnpacknError"));

                    DownloadingOrExtracting = false;
                    throw new ApplyException(applyResult);
                }
                
                // Posted only after a successful extraction, before the finished event.
                App.GetService<EventBusService>().PostEvent(new AutoDownloadWallpaperEvent());

                App.GetService<EventBusService>().PostEvent(new ExtractActionEvent(Id, ExtractAction.finished));
                DownloadingOrExtracting = false;

                // The apply steps run in order desktop, screensaver, lock screen, IHU tool, and
                // more than one can run in a single pass; `applyResult` ends up holding the last
                // assigned result, e.g. desktop failing then lock screen succeeding leaves a
                // successful result.
                if (mbSetDesktopWallpaperWhenDownloaded)
                {
                    // The flag is cleared before the await so this apply fires once per download.
                    mbSetDesktopWallpaperWhenDownloaded = false;
                    
                    App.GetService<SensorsReporter>().Track(SensorsEvents.WallpaperSetStart, dataMap);
                    // Identical to the lock-screen call at 188 except that the fourth argument
                    // here is false.
                    applyResult = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(wallpaperInfo.Id,
                        wallpaperInfo.Format, fullPackagePath,false, wallpaperInfo.HasSpecialEffects,
                        new Dictionary<string, object>
                        {
                            { SensorsEvents.WallpaperRecord, wallpaperInfo.GetWallpaperRecord() },
                            { ApiConsts.EncryptKeyKey , EncryptKey}
                        },false ,wallpaperInfo.Auto,wallpaperInfo.FromUU,wallpaperInfo.GameId,wallpaperInfo.GameName);
                    if (applyResult != null)
                    {
                        // Keeps the current `Applyed` value when the result leaves it null.
                        Applyed=applyResult.Applyed ?? Applyed;
                    }

                    if (applyResult != null && applyResult.Success)
                    {
                        // 埋点成功时间
                        App.GetService<SensorsReporter>().Track(SensorsEvents.WallpaperSetSucceed, dataMap);
                    }
                    else
                    {
                        // 添加错误原因
                        dataMap[SensorsEvents.Reason] = applyResult?.ErrorType.ToString() ?? CommonConsts.Unknown;
                        // 埋点失败事件
                        App.GetService<SensorsReporter>().Track(SensorsEvents.WallpaperSetFail, dataMap);
                    }

                    // An auth error is tracked as its own event in addition to the failure event
                    // above.
                    if (applyResult != null && applyResult.ErrorType == ErrorCode.AuthError)
                    {
                        dataMap[SensorsEvents.Reason] = applyResult?.ErrorType.ToString() ?? CommonConsts.Unknown;
                        //验签失败,增加事件点
                        App.GetService<SensorsReporter>().Track(SensorsEvents.WallpaperAuthFailed, dataMap);
                    }


                }

                // 设置屏保
                if (mbSetScreensaverWhenDownloaded)
                {
                    // The screensaver result is not captured or tracked, so `applyResult` keeps
                    // whatever the desktop step left.
                    mbSetScreensaverWhenDownloaded = false;
                    
                    // Unlike the other apply steps, this call receives no encryption key or extra
                    // data.
                    await WallpaperSetHelper.DoSetPackageScreenSaver(wallpaperInfo.Id,
                        wallpaperInfo.Format, fullPackagePath);
                }

                if (mbSetLockscreenWhenDownloaded)
                {
                    mbSetLockscreenWhenDownloaded = false;
                    App.GetService<SensorsReporter>().Track(SensorsEvents.LockScreenSetStart, dataMap);
                    // Passes true as the fourth argument, the only change from the desktop call at
                    // 140.
                    applyResult = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(wallpaperInfo.Id,
                        wallpaperInfo.Format, fullPackagePath, true,wallpaperInfo.HasSpecialEffects, 
                        new Dictionary<string, object>
                        {
                            { SensorsEvents.WallpaperRecord, wallpaperInfo.GetWallpaperRecord() },
                            { ApiConsts.EncryptKeyKey , EncryptKey}
                        },false,wallpaperInfo.Auto,wallpaperInfo.FromUU,wallpaperInfo.GameId,wallpaperInfo.GameName);
                    if (applyResult != null)
                    {
                        Applyed = applyResult.Applyed ?? Applyed;
                    }

                    if (applyResult != null && applyResult.Success)
                    {
                        // 埋点成功时间
                        App.GetService<SensorsReporter>().Track(SensorsEvents.LockScreenSetSucceed, dataMap);
                    }
                    else
                    {
                        dataMap[SensorsEvents.Reason] = applyResult?.ErrorType.ToString() ?? CommonConsts.Unknown;
                        // 埋点失败事件
                        App.GetService<SensorsReporter>().Track(SensorsEvents.LockScreenSetFail, dataMap);
                    }

                    if (applyResult != null && applyResult.ErrorType == ErrorCode.AuthError)
                    {
                        dataMap[SensorsEvents.Reason] = applyResult?.ErrorType.ToString() ?? CommonConsts.Unknown;
                        //验签失败,增加事件点
                        App.GetService<SensorsReporter>().Track(SensorsEvents.LockScreenAuthFailed, dataMap);
                    }
                }

                //更新加密ihu tool
                if (mbUpdateEncryptIHUToolWhenDownloanded)
                {
                    mbUpdateEncryptIHUToolWhenDownloanded = false;
                    // The lock-screen argument for the IHU-tool apply comes from the inverse of
                    // `Obtainable`.
                    var isLockScreen = !wallpaperInfo.Obtainable;
                    
                    App.GetService<SensorsReporter>().Track(SensorsEvents.IhuToolSetStart, dataMap);
                    // The true after the dictionary appears only in this IHU-tool call.
                    applyResult = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(wallpaperInfo.Id,
                        wallpaperInfo.Format, fullPackagePath, isLockScreen,wallpaperInfo.HasSpecialEffects,
                        new Dictionary<string, object>
                        {
                            { SensorsEvents.WallpaperRecord, wallpaperInfo.GetWallpaperRecord() },
                            { ApiConsts.EncryptKeyKey , EncryptKey}
                        },true,wallpaperInfo.Auto,wallpaperInfo.FromUU,wallpaperInfo.GameId,wallpaperInfo.GameName);

                    if (applyResult != null && applyResult.Success)
                    {
                        // 埋点成功时间
                        App.GetService<SensorsReporter>().Track(SensorsEvents.IhuToolSetSucceed, dataMap);
                    }
                    else
                    {
                        dataMap[SensorsEvents.Reason] = applyResult?.ErrorType.ToString() ?? CommonConsts.Unknown;
                        // 埋点失败事件
                        App.GetService<SensorsReporter>().Track(SensorsEvents.IhuToolSetFail, dataMap);
                    }

                    if (applyResult != null && applyResult.ErrorType == ErrorCode.AuthError)
                    {
                        dataMap[SensorsEvents.Reason] = applyResult?.ErrorType.ToString() ?? CommonConsts.Unknown;
                        //验签失败,增加事件点
                        App.GetService<SensorsReporter>().Track(SensorsEvents.WallpaperAuthFailed, dataMap);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Only `ApplyException` is tracked as `DecompressionFail`. Any other exception is
            // swallowed here, and the method goes on to the report check with whatever
            // `applyResult` holds. The busy flag is cleared so the user can click apply again.
            DownloadingOrExtracting = false;
            // Both the download failure and the extraction failure reach here as `ApplyException`,
            // so both are tracked under `DecompressionFail`.
            if (e is ApplyException applyException)
            {
                dataMap[SensorsEvents.Reason] = applyException.ApplyResult?.ErrorType.ToString();
                App.GetService<SensorsReporter>().Track(SensorsEvents.DecompressionFail, dataMap);
            }
        }
        finally
        {
            // 始终关闭启动器，主要应对应用壁纸过程中提前报错return的情况
            if (wallpaperInfo.Auto)
            {
                // Posting `false` here closes the launcher on every exit path, including the early
                // return after the key lookup fails.
                App.GetService<EventBusService>().PostEvent(new AutoWallpaperEvent(false));
            }
        }

        // 壁纸应用失败错误需要上报上海服务端
        if (applyResult != null && applyResult.ErrorType.NeedUIPost())
        {
            // The setting defaults to 0, so logs are uploaded only when it holds some other value.
            if (App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.UploadLogOnApplyFailed, LogicSettingKeys.DefaultGroup, 0) != 0)
            {
                Log.Information(ResourceHelper.GetString("Log_UploadUserLogsOnApplyFailed"));
                var now = DateTime.Now;
                // The window runs from midnight of the previous day up to now, e.g. at 15:30 it
                // covers about 39.5 hours; the upload is not awaited.
                App.GetService<TraceReportService>().UploadUserLogsAsync(LoginHelper.getUserId(), now.Date.AddDays(-1), now);
            }
            else
            {
                Log.Information(ResourceHelper.GetString("Log_UploadUserLogsDisabled"));
            }

            // A fresh map is built so the `Reason` entries written into `dataMap` do not go into
            // the error report.
            Dictionary<string, object> dataMap1 = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperInfo,null);
            
            dataMap1[SensorsEvents.BehaviorRegistry] = Common.Helpers.RegistryHelper.GetBehaviorRegistryValue(CommonConsts.BehaviorRegistryName);
            // The error source is the prefix plus a client tag that marks whether the run was
            // automatic or manual.
            var client = wallpaperInfo.Auto ? ApiConsts.ClientAutoWallpaper : ApiConsts.ClientManualWallpaper;

            // Fire-and-forget; the method does not wait for the report to be sent.
            App.GetService<EngineClient>().PostClientErrorAsync(
                (int)applyResult.ErrorType,
                applyResult.ErrMsg,
                dataMap1.JsonStringify(),
                ApiConsts.ClientErrorSourcePrefix + client);
        }
    }

    /// <summary>
    /// Does nothing when no download item is held; otherwise it tracks the resume, posts a resume
    /// event for this `Id`, then awaits the item's resume command, so the event fires before the
    /// download restarts.
    /// </summary>
    private async Task OnDownloadResume()
    {
        if (DownloadViewModel != null)
        {
            var wallpaperInfo = DownloadViewModel.Extra as WallpaperInfo;
            // 继续下载埋点
            App.GetService<SensorsReporter>().Track(SensorsEvents.WallpaperDownloadResume,SensorsReportHelper.CreateWallpaperData(wallpaperInfo,null));

            App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(Id, DownloadAction.resume));
            //  继续recent中的下载
            await DownloadViewModel.ResumeCommand.TryExecuteAsync();
        }
    }
    #endregion
}
