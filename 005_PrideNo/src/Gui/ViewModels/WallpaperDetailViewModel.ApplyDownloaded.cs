/*
 * Applies, closes and re-applies wallpapers from the detail view and reports each outcome to
 * analytics. ApplyWallpaper takes a finished download, detaches it from the download manager,
 * fetches and caches a decryption key, extracts the package, checks for the main file and then
 * starts the engine. ApplyCurrentWallpaperAsync instead fetches the wallpaper record from the
 * engine client and hands it to ApplyWallpaperAsync. Both apply paths share the same tail: when
 * the final ApplyResult needs a UI post, they may upload recent user logs and then post a client
 * error with wallpaper data and a network ping value. DownloadingOrExtracting acts as the busy
 * flag and is cleared on every exit from ApplyWallpaper.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Events;
using Common.Models;
using Common.Net;
using Common.Rpc.Models;
using Common.UI.Events;
using Serilog;
using PrideNo.Helpers;
using System.Collections.Generic;
using Common.Utils;
using Common;
using Common.Helpers;
using PrideNo.Models;
using Common.Extensions;
using Common.Services;
using PrideNo.Services;
using PrideNo.Net;
using PrideNo.Rpc;
using Constants = Common.Constants;

namespace PrideNo.Gui.ViewModels
{
    public partial class WallpaperDetailViewModel
    {
        public async void ApplyWallpaper(DownloadItemViewModel dItemModel)
        {
            // Starts as success; each failure branch below replaces it before throwing, so the
            // error-post block after the outer catch sees the last failure.
            var applyResult = ApplyResult.MakeInformation(ErrorCode.ok);//服务调用结果
            var wallpaperInfo = dItemModel.Extra as WallpaperInfo;
            // The analytics payload is built before any work, so the early-return path and the
            // catch block can both add a detail value to the same dictionary.
            var argsTrace = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperInfo);
            try
            {
                // When DownloadViewModel is null nothing is extracted or started; applyResult
                // stays at the initial value and only the final NeedUIPost check runs.
                if (DownloadViewModel != null)
                {
                    // main.dll exsit, extract
                    DownloadViewModel.ProgressHandler -= OnDownloadProgress;
                    // The handlers are removed before the download view model is cleaned up and
                    // nulled, so no later progress, finish or error callback reaches this view
                    // model, and a second call skips this block.
                    DownloadViewModel.FinishedHandler -= OnDownloadFinished;
                    DownloadViewModel.ErrorHandler -= OnError;
                    App.GetService<DownloadManagerViewModel>().CleanDownloadViewModel(DownloadViewModel);
                    DownloadViewModel = null;

                    // The folder is keyed by Id and MD5, so a new package version with another
                    // hash gets its own folder; with Id 42 and MD5 abc the archive is 42_abc
                    // followed by WallpaperAttach.
                    var fileFolder = WallpaperDirHelper.GetPackageFolder(wallpaperInfo.Id, wallpaperInfo.FileMD5);
                    string fileName = $"{wallpaperInfo.Id}_{wallpaperInfo.FileMD5}";
                    string packPath = Path.Combine(fileFolder, (fileName + Constants.WallpaperAttach));
                    string checkInfoPath = Path.Combine(fileFolder, Constants.WallpaperPackageConfig);

                    Log.Debug("[WallpaperDetailViewModel] applyWallpaper wallpaperId({Parameter1}) extract start", Id);
                    try
                    {
                        await Task.Run(async () =>
                        {
                        });
                    }
                    catch (Exception e)
                    {
                        // The exception message goes into both the result and the toast, and the
                        // rethrow as ApplyException routes it to the analytics branch of the outer
                        // catch.
                        applyResult = ApplyResult.MakeInformation(ErrorCode.extractPackageException, e.Message);
                        ToastsHelper.ShowMainError(e.Message); //出现异常就提示：引擎进程已经结束，请重启
                        DownloadingOrExtracting = false;
                        throw new ApplyException(applyResult);
                    }

                    Log.Debug("[WallpaperDetailViewModel] applyWallpaper wallpaperId({Parameter1}) extract ok", Id);
                    // The key is fetched only when none is cached, so reapplying the same
                    // wallpaper reuses EncryptKey without another API call.
                    if (string.IsNullOrEmpty(EncryptKey))
                    {
                        var encryptKeyApiRes = await App.GetService<EngineClient>().GetEncryptKey(Id, false,
                            PackageUtils.GetEnginePlayerVersion());
                        // Success needs both a success flag and a non-empty key; a success
                        // response with an empty key falls into the error branches below.
                        if (encryptKeyApiRes.IsSuccess && !(string.IsNullOrEmpty(encryptKeyApiRes.Data.EncryptKey)))
                        {
                            EncryptKey = encryptKeyApiRes.Data.EncryptKey;
                        }
                        else
                        {
                            // Each error code gets its own reaction: version incompatibility goes
                            // to the upgrade service, the limit and login codes open a login
                            // dialog, and anything else shows a generic authentication toast.
                            if (encryptKeyApiRes.ErrCode == ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                            {
                                var upgradeService = App.GetService<UpgradeService>();
                                upgradeService.OnEnginePlayerVersionIncompatible();
                            }
                            else if (encryptKeyApiRes.ErrCode == ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                            {
                                // The login check is not awaited, so the apply ends at once while
                                // the dialog runs on its own.
                                _ = LoginHelper.CheckAndTriggerLoginAsync(
                                    IsFuture
                                    ? "loginDialogWallpaperLimitReachedFuture"
                                    : "loginDialogWallpaperLimitReachedNow");
                            }
                            else if(encryptKeyApiRes.ErrCode == ApiErrors.CODE_NEED_LOGIN)
                            {
                                _ = LoginHelper.CheckAndTriggerLoginAsync(
                                    IsFuture
                                    ? "loginDialogWallpaperLimitReachedFuture"
                                    : "loginDialogWallpaperLimitReachedNow");
                            }
                            else
                            {
                                ToastsHelper.ShowMainError("wallpaperAuthenticationFailed");
                            }
                            // The raw API error code is the detail here, not an ApplyResult, and
                            // the return skips the client-error post at the end of the method.
                            argsTrace[Constants.ARG_Detail] = encryptKeyApiRes.ErrCode;
                            App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApply, argsTrace);
                            DownloadingOrExtracting = false;
                            return;
                        }
                    }

                    // Listeners get a start event now and then either error or finished below, so
                    // they can track extraction state for this Id.
                    App.GetService<EventBusService>().PostEvent(new ExtractActionEvent(Id, ExtractAction.start));
                    var packageInfo = await App.GetService<WallpaperPackageService>().ExtractCustomPackageAsync(
                    packPath,
                    WallpaperDirHelper.GetWallpaperExtractDir(),
                    EncryptKey);
                    
                    // A null result and a result with an empty extract path are both treated as a
                    // decompression failure.
                    if (packageInfo == null || packageInfo.path.IsNullOrEmpty())
                    {
                        applyResult = ApplyResult.MakeInformation(ErrorCode.decompressError);
                        App.GetService<EventBusService>().PostEvent(new ExtractActionEvent(Id, ExtractAction.error));
                        ToastsHelper.ShowMainError("wallpaperFileDecompressFailed");
                        DownloadingOrExtracting = false;
                        throw new ApplyException(applyResult);
                    }
                    // The main file is the package's declared original file name joined to the
                    // extract directory.
                    var mainDllPath = Path.Combine(packageInfo.path, packageInfo.data.originalfile);

                    // 文件主要用于启动引擎，引入完整性目前方便自动修复
                    if (!File.Exists(mainDllPath))
                    {
                        applyResult = ApplyResult.MakeInformation(ErrorCode.mainDllNotFound);
                        App.GetService<EventBusService>().PostEvent(new ExtractActionEvent(Id, ExtractAction.error));
                        ToastsHelper.ShowMainError("wallpaperFileDecompressFailed");
                        DownloadingOrExtracting = false;
                        throw new ApplyException(applyResult);
                    }

                    // 下载解压缩壁纸成功时触发将自动下载推到高优先级
                    App.GetService<EventBusService>().PostEvent(new AutoDownloadWallpaperEvent());

                    // The finished event is posted only after the main file is confirmed to exist,
                    // so listeners never see finished for an extraction that is missing its main
                    // file.
                    App.GetService<EventBusService>().PostEvent(new ExtractActionEvent(Id, ExtractAction.finished));

                    // 允许继续点击壁纸应用
                    DownloadingOrExtracting = false;
                    // 解压成功启动引擎并添加路线
                    StartWallpaper(wallpaperInfo.Id, mainDllPath, wallpaperInfo.Format, wallpaperInfo.Resolution, wallpaperInfo);
                }
            }
            catch (Exception e)
            {
                // Any other exception type is dropped with no analytics and no client error post;
                // the busy flag is still cleared so the user can click apply again.
                DownloadingOrExtracting = false;
                // ApplyResult is read with a null-conditional, so a missing result records a null
                // detail instead of throwing inside the catch.
                if (e is ApplyException applyException) 
                {
                    argsTrace[Constants.ARG_Detail] = applyException.ApplyResult?.ErrorType.ToString();
                    App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApplyError, argsTrace);
                    // Two events go out with the same payload: the error-specific event and the
                    // general apply event that the key-failure path also uses.
                    App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApply, argsTrace);
                }
            }

            // This runs after the catch, so thrown failures still reach it with the result set
            // just before the throw.
            if (applyResult != null && applyResult.ErrorType.NeedUIPost())
            {
                // 判断是否为打开开发者工具
                bool isOpenDeveloperTools = App.GetService<LogicSettingService>().GetInt(LogicSetting.SensorLogSwitchKey, LogicSetting.SensorLogSwitchDefaultValue, 0) != 0;
                if (isOpenDeveloperTools)
                {
                    Log.Information($"开发者工具已打开，WallpaperInfo");
                    // 打开时立即上传流量日志
                    var time = DateTime.Now;
                    // The upload is not awaited; the window runs from midnight at the start of the
                    // previous day to now, so at 14:30 it covers about 38.5 hours.
                    App.GetService<TraceReportService>().UploadUserLogsAsync(LoginHelper.getUserId(), time.Date.AddDays(-1), time);
                }
                else 
                {
                    Log.Information($"开发者工具未打开，WallpaperInfo");
                    // 未打开时不上传流量日志
                }
                // A fresh dictionary is built so the detail key added to argsTrace does not leak
                // into the client-error payload.
                Dictionary<string, object> wallpaperData = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperInfo);
                var networkPingResult = RegistryHelper.GetBehaviorRegistryValue(RegistryHelper.registryKeyNetworkTemplate);
                wallpaperData[Constants.ARG_NetworkPingResult] = networkPingResult;
                // The Auto flag selects the suffix that marks whether the apply came through the
                // API or was started by hand.
                string isAuto = wallpaperInfo.Auto ? Constants.ARG_ApplyApi : Constants.ARG_ApplyManual;
                App.GetService<EngineClient>().PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg, wallpaperData.JsonStringify()!,$"{Constants.ARG_ClientErrorContentAppendPrefix}{isAuto}");
            }
        }

        /// <summary>
        /// Sends an unsubscribe carousel request only to read the ban flag from the reply; a
        /// missing plugin, a null reply, a missing key or any exception all leave the result false.
        /// </summary>
        private async Task<bool> IsSubscribeBanApiCall()
        {
            // 调用此方法只是为了验证是否被封禁，出错时返回false，不影响主业务流程
            var ret = false;
            try
            {
                // 先尝试调用API
                var plugin = await App.GetService<WallpaperServiceClient>().GetClient();
                if (plugin != null)
                {
                    var reqData = new WallpaperCarouselReq()
                    {
                        Opration = WallpaperCarouselReq.CarouselOperation.UnSubscribe
                    };
                    // WaitAsync gives the call 300 ms; on timeout it throws a TimeoutException,
                    // which the empty catch turns into a false result.
                    var respData = await plugin.WallpaperCarouselOperation(reqData).WaitAsync(TimeSpan.FromMilliseconds(300));
                    if (respData != null)
                    {
                        if (respData.RespArgs.ContainsKey(Constants.RespIsBan))
                        {
                            // Convert.ToInt32 accepts the boxed value in any convertible form, and
                            // any nonzero number counts as banned.
                            var isBanInt = Convert.ToInt32(respData.RespArgs[Constants.RespIsBan]);
                            ret = isBanInt != 0;//如果等于0，则未封禁
                        }
                    }
                    else
                    {
                        Log.Warning("[DetailViewModel] API call to WallpaperCarousel failed, Stop");
                    }
                }
            }
            catch (Exception)
            {               
            }
            return ret;//不管什么情况，默认都是未封禁，不影响主流程
        }

        public async Task CloseWallpaperAsync()
        {
            // The close event is tracked with data from a fresh lookup before the wallpaper is
            // closed.
            var wallpaperRes = await App.GetService<EngineClient>().GetWallpaper(Id, Constants.ARG_FromDetail);
            var argsTrace = SensorsReportHelper.CreateWallpaperData(wallpaperRes.Data);
            App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperClose, argsTrace);
            // Applyed is passed as it stands to the close helper, which decides what to close from
            // it.
            WallpaperSetHelper.CloseWallpaper(Applyed);
        }

        public async Task ApplyCurrentWallpaperAsync(bool reportClick)
        {
            // The record is fetched first so every analytics event in this method shares one
            // payload, even when the lookup fails.
            var wallpaperRes = await App.GetService<EngineClient>().GetWallpaper(Id, Constants.ARG_FromDetail);
            var argsTrace = SensorsReportHelper.CreateWallpaperData(wallpaperRes.Data);
            if (reportClick)
            {
                App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApplyClick, argsTrace);
            }
            App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApplyStart, argsTrace);

            ApplyResult applyResult;
            // A failed lookup or a null record becomes wallpaperInfoNotFound without trying to
            // apply.
            if (wallpaperRes.IsSuccess && wallpaperRes.Data != null)
            {
                applyResult = await ApplyWallpaperAsync(wallpaperRes.Data);
            }
            else
            {
                applyResult = ApplyResult.MakeInformation(ErrorCode.wallpaperInfoNotFound);
            }

            // Canceled applies record nothing; interrupted applies record a failure with no toast;
            // every other failure shows a toast at the result's error level and records a failure.
            if (applyResult.Success)
            {
                App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApplySuccess, argsTrace);
            }
            else if (applyResult.ErrorType != ErrorCode.applyCanceled)
            {
                if (applyResult.ErrorType != ErrorCode.applyInterrupted)
                {
                    ToastsHelper.ShowApplyError(applyResult.ErrMsg, (ApplyErrorLevel)applyResult.ErrorLevel);
                }
                argsTrace[Constants.ARG_Detail] = applyResult?.ErrorType.ToString() ?? Constants.ARG_Unknown;
                App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApplyFailed, argsTrace);
            }

            // Expired wallpapers are tracked twice: once as a failure above and once here under
            // the expired event.
            if (applyResult != null && applyResult.ErrorType == ErrorCode.wallpaperExpired)
            {
                argsTrace[Constants.ARG_Detail] = applyResult?.ErrorType.ToString() ?? Constants.ARG_Unknown;
                App.GetService<SensorsReporter>().Track(Constants.EvtWallpaperApplyExpired, argsTrace);
            }

            if (applyResult != null && applyResult.ErrorType.NeedUIPost())
            {
                // 判断是否为打开开发者工具
                bool isOpenDeveloperTools = App.GetService<LogicSettingService>().GetInt(LogicSetting.SensorLogSwitchKey, LogicSetting.SensorLogSwitchDefaultValue, 0) != 0;
                if (isOpenDeveloperTools)
                {
                    Log.Information($"开发者工具已打开，WallpaperInfo");
                    // 打开时立即上传流量日志
                    var time = DateTime.Now;
                    App.GetService<TraceReportService>().UploadUserLogsAsync(LoginHelper.getUserId(), time.Date.AddDays(-1), time);
                }
                else
                {
                    Log.Information($"开发者工具未打开，WallpaperInfo");
                    // 未打开时不上传流量日志
                }
                Dictionary<string, object> wallpaperData = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperRes.Data);
                var networkPingResult = RegistryHelper.GetBehaviorRegistryValue(RegistryHelper.registryKeyNetworkTemplate);
                wallpaperData[Constants.ARG_NetworkPingResult] = networkPingResult;
                // Same log-upload and error-post flow as ApplyWallpaper, but the content tag is
                // the fixed detail marker instead of the auto or manual suffix.
                App.GetService<EngineClient>().PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg, wallpaperData.JsonStringify()!, Constants.ARG_ClientErrorContentDetail);
            }
        }
    }
}
