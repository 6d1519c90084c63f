/*
 * Applies a wallpaper package in one of three ways: as the desktop wallpaper, as the screen saver,
 * or as a live wallpaper. All three follow the same path: validate the WallpaperInfo, ask
 * EngineClient for an encryption key, then either apply a package that is already downloaded or
 * start a download. Key-request failures become ApplyResult codes. An incompatible player version
 * goes to UpgradeService, a use-count limit or missing login opens the login prompt, and any other
 * failure shows a download-failed toast. The fetched key is kept in EncryptKey, and when the
 * package isn't ready the view-model flags IsLiveWallpaper, IsStaticWallpaper or IsScreenSaver are
 * set before returning or downloading.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using Common.Consts;
using Common.Extensions;
using Common.Models;
using Common.Net;
using Common.Rpc;
using Common.Services;
using Common.UI.Utils;
using Common.Utils;

namespace PrideNo.Gui.ViewModels
{
    /// <summary>
    /// 壁纸详情ViewModel
    /// </summary>
    public partial class WallpaperDetailViewModel
    {
        /// <summary>
        /// 设置壁纸到桌面
        /// </summary>
        /// <returns>
        /// 设置壁纸执行结果
        /// </returns>
        public async Task<ApplyResult> SetWallpaperToDesktopAsync(WallpaperInfo wallpaperInfo)
        {
            // Only the host part of FileUrl is logged; when FileUrl is not an absolute URI, an
            // empty string is logged instead.
            Serilog.Log.Information("[UI点击链路] 设置壁纸按钮被点击 fileHost={FileHost}", Uri.TryCreate(wallpaperInfo.FileUrl, UriKind.Absolute, out var fileUri) ? fileUri.Host : string.Empty);

            // 上报开始应用事件
            var reportData = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperInfo);
            // The report data above is built before this validity check, so it is created even for
            // data that fails validation.
            if (!wallpaperInfo.IsDataValid())
            {
                ToastsHelper.ShowMainError(Self.UiRes.msg_wallpaper_null);
                return ApplyResult.MakeInformation(ErrorCode.WALLPAPER_INFO_INVALID);
            }
            // An off-shelf wallpaper shows an error and then routes to the detail page for the
            // same Id; the screen saver path below shows the error without this navigation.
            if (!wallpaperInfo.Obtainable)
            {
                ToastsHelper.ShowMainError(Self.UiRes.msg_wallpaper_off_shelf);
                var mainRouterService = App.GetService<MainRouterService>();
                mainRouterService.GotoWallpaperDetailPage(wallpaperInfo.Id);
                return ApplyResult.MakeInformation(ErrorCode.WALLPAPER_OFF_SHELF);
            }

            var enginePath = wallpaperInfo.FileUrl;
            // The MD5, together with the view model's Id, is what CheckWallpaperDownload uses to
            // find a local package; the format is passed to the apply helper.
            var enginePathMD5 = wallpaperInfo.FileMD5;
            var wallpaperType = wallpaperInfo.Format;

            //step1. 获取加密密钥
            ApiResponse<EcryptkeyResp>? encryptkeyRes = await App.GetService<EngineClient>().GetEncryptKey(Id, preview: false,
                playerVersion: PackageUtils.GetEnginePlayerVersion(), onlyCheckVersion: false);
            // Both a failed response and a successful one with an empty key take this branch, and
            // ErrCode is compared against three known codes in order. Note that the key request
            // uses the view model's Id, not wallpaperInfo.Id.
            if (!encryptkeyRes.IsSuccess || encryptkeyRes.Data.EncryptKey.IsNullOrEmpty())
            {
                // The upgrade service handles the incompatible player, and nothing is applied or
                // downloaded on this click.
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                {
                    App.GetService<UpgradeService>().OnEnginePlayerVersionIncompatible();
                    return ApplyResult.MakeInformation(ErrorCode.ENGINEPLAYER_VERSION_INCOMPATIBLE);
                }
                // Hitting the usage limit opens the login prompt and returns at once, so the user
                // has to click set again after logging in.
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                {
                    //Note:没有登录时出现的错误根据返回的errCode替换成需要登录的提示
                    LoginHelper.CheckAndTriggerLoginAsync(Self.UiRes.applyWallPaperOnDesktop);
                    return ApplyResult.MakeInformation(ErrorCode.LOGIN_UNLOCK_NO_USE_COUNT);
                }
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_NEED_LOGIN)
                {
                    //登录时点登录后再次点一次就好了本次点设置只做登录
                    LoginHelper.CheckAndTriggerLoginAsync(Self.UiRes.applyWallPaperOnDesktop);
                    return ApplyResult.MakeInformation(ErrorCode.TOKEN_INVALID);
                }
                // Any other error code, or a success with no key, ends here with the generic
                // download-failed message.
                ToastsHelper.ShowMainError(Self.UiRes.msg_download_feild);
                return ApplyResult.MakeInformation(ErrorCode.REQUEST_ENCRYPT_KEY_FAILED);
            }
            // The key is kept on the view model and sent again to the apply helper inside extArgs.
            EncryptKey = encryptkeyRes.Data.EncryptKey;

            //step2. 设置壁纸
            if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(this.Id, enginePathMD5, out var setPath))
            {
                //step: 设置壁纸
                if (!DownloadingOrExtracting)
                {
                    // The start-set event is tracked only when an apply is actually about to run,
                    // not when a download is started instead.
                    App.GetService<SensorsReporter>().Track(SensorsConsts.EVENT_WALLPAPER_START_SET, reportData);
                    // HasSpecialEffects is passed as propertyConfiguable, and extArgs carries the
                    // wallpaper record under PARAM_WALLPAPER_KEY and the key under
                    // PARAM_ENCRYPT_KEY.
                    var applyResult = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(this.Id, wallpaperType, setPath, preview: false, propertyConfiguable: wallpaperInfo.HasSpecialEffects,
                                    extArgs: new Dictionary<string, object> { { SensorsConsts.PARAM_WALLPAPER_KEY, wallpaperInfo.GetWallpaperRecord() }, { SensorsConsts.PARAM_ENCRYPT_KEY, EncryptKey } }, fromUU: wallpaperInfo.FromUU, gameId: wallpaperInfo.GameId, gameName: wallpaperInfo.GameName);
                    if (applyResult is not null)//要么壁纸文件损坏，要么播放器切换失败
                    {
                        // Applyed changes only when the result carries a value; a null Applyed in
                        // the result keeps the current state.
                        Applyed = applyResult.Applyed ?? Applyed;
                    }
                    // The helper's result is returned as-is, which may be null.
                    return applyResult;
                }
            }
            // Reached when no matching local package was found, or when one was found but a
            // download or extraction is still running.
            IsLiveWallpaper = false;
            IsStaticWallpaper = true;
            // Returning here keeps a second download from starting while the first one is running.
            if (DownloadingOrExtracting)
            {
                ToastsHelper.ShowMainInfo(Self.UiRes.downloadingWallpaperIsOntheWay);
                return ApplyResult.MakeInformation(ErrorCode.DOWN_LOADING_EXTRACKING);
            }
            //开始下载
            await StartDownloadCommand.TryExecuteAsync(wallpaperInfo);

            // SUCCESS here means the download was started, not that the wallpaper is already
            // applied.
            return ApplyResult.MakeInformation(ErrorCode.SUCCESS);
        }

        /// <summary>
        /// 设置屏保（WPF兼容接口）
        /// </summary>
        /// <returns>
        /// 设置屏保执行结果
        /// </returns>
        public async Task<ApplyResult> SetScreenSaverAsync(WallpaperInfo wallpaperInfo)
        {
            // The same validity and off-shelf checks as the desktop path, but without report data
            // and without navigating.
            if (!wallpaperInfo.IsDataValid())
            {
                ToastsHelper.ShowMainError(Self.UiRes.msg_wallpaper_null);
                return ApplyResult.MakeInformation(ErrorCode.WALLPAPER_INFO_INVALID);
            }
            if (!wallpaperInfo.Obtainable)
            {
                ToastsHelper.ShowMainError(Self.UiRes.msg_wallpaper_off_shelf);
                return ApplyResult.MakeInformation(ErrorCode.WALLPAPER_OFF_SHELF);
            }
            var enginePath = wallpaperInfo.FileUrl;
            var enginePathMD5 = wallpaperInfo.FileMD5;
            var wallpaperType = wallpaperInfo.Format;

            //step1. 获取加密密钥
            ApiResponse<EcryptkeyResp>? encryptkeyRes = await App.GetService<EngineClient>().GetEncryptKey(Id, preview: false,
                playerVersion: PackageUtils.GetEnginePlayerVersion(), onlyCheckVersion: false);
            // The key-failure handling matches the desktop path, including the prompt text; the
            // key is stored here even though the screen saver call below does not receive it.
            if (!encryptkeyRes.IsSuccess || encryptkeyRes.Data.EncryptKey.IsNullOrEmpty())
            {
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                {
                    App.GetService<UpgradeService>().OnEnginePlayerVersionIncompatible();
                    return ApplyResult.MakeInformation(ErrorCode.ENGINEPLAYER_VERSION_INCOMPATIBLE);
                }
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                {
                    LoginHelper.CheckAndTriggerLoginAsync(Self.UiRes.applyWallPaperOnDesktop);
                    return ApplyResult.MakeInformation(ErrorCode.LOGIN_UNLOCK_NO_USE_COUNT);
                }
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_NEED_LOGIN)
                {
                    //登录时点登录后再次点一次就好了本次点设置只做登录
                    LoginHelper.CheckAndTriggerLoginAsync(Self.UiRes.applyWallPaperOnDesktop);
                    return ApplyResult.MakeInformation(ErrorCode.TOKEN_INVALID);
                }
                ToastsHelper.ShowMainError(Self.UiRes.msg_download_feild);
                return ApplyResult.MakeInformation(ErrorCode.REQUEST_ENCRYPT_KEY_FAILED);
            }
            EncryptKey = encryptkeyRes.Data.EncryptKey;

            // The local package lookup uses the same Id and MD5 rule as the wallpaper paths.
            if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(this.Id, enginePathMD5, out var setPath))
            {
                //step: 设置壁纸
                if (!DownloadingOrExtracting)
                {
                    // The screen saver is applied with only the Id, format and local path: there
                    // are no extArgs, no tracking event and no change to Applyed.
                    var result = await WallpaperSetHelper.DoSetPackageScreenSaver(this.Id, wallpaperType, setPath);
                    return result;
                }
            }
            IsLiveWallpaper = false;
            // IsScreenSaver is set here, while IsStaticWallpaper is left unchanged.
            IsScreenSaver = true;
            if (DownloadingOrExtracting)
            {
                // The in-progress message differs from the wallpaper paths and refers to setting
                // the screen saver after the download.
                ToastsHelper.ShowMainInfo(Self.UiRes.screen_saver_will_try_to_set_after_download);
                return ApplyResult.MakeInformation(ErrorCode.DOWN_LOADING_EXTRACKING);
            }

            await StartDownloadCommand.TryExecuteAsync(wallpaperInfo);

            // As on the desktop path, SUCCESS only means the download has been started.
            return ApplyResult.MakeInformation(ErrorCode.SUCCESS);
        }

        /// <summary>
        /// 设置动态壁纸到桌面
        /// </summary>
        /// <returns>
        /// 设置动态壁纸执行结果
        /// </returns>
        public async Task<ApplyResult> SetLiveWallpaperToDesktopAsync(WallpaperInfo wallpaperInfo)
        {
            var reportData = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperInfo);
            // Only data validity is checked on this path; the Obtainable state is not tested.
            if (!wallpaperInfo.IsDataValid())
            {
                ToastsHelper.ShowMainError(Self.UiRes.msg_wallpaper_null);
                return ApplyResult.MakeInformation(ErrorCode.WALLPAPER_INFO_INVALID);
            }
            // The debug logs on this path mark each step: start, key obtained, and apply.
            Serilog.Log.Debug("[动态壁纸] 开始设置 wallpaperId={WallpaperId}", this.Id);

            var enginePath = wallpaperInfo.FileUrl;
            var enginePathMD5 = wallpaperInfo.FileMD5;
            var wallpaperType = wallpaperInfo.Format;

            //step1. 获取加密密钥
            ApiResponse<EcryptkeyResp>? encryptkeyRes = await App.GetService<EngineClient>().GetEncryptKey(Id, preview: false,
                playerVersion: PackageUtils.GetEnginePlayerVersion(), onlyCheckVersion: false);
            if (!encryptkeyRes.IsSuccess || encryptkeyRes.Data.EncryptKey.IsNullOrEmpty())
            {
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                {
                    App.GetService<UpgradeService>().OnEnginePlayerVersionIncompatible();
                    return ApplyResult.MakeInformation(ErrorCode.ENGINEPLAYER_VERSION_INCOMPATIBLE);
                }
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                {
                    // The login prompt here uses the live-wallpaper text,
                    // applyLiveWallPaperOnDesktop, for both the usage-limit case and the login
                    // case.
                    LoginHelper.CheckAndTriggerLoginAsync(Self.UiRes.applyLiveWallPaperOnDesktop);
                    return ApplyResult.MakeInformation(ErrorCode.LOGIN_UNLOCK_NO_USE_COUNT);
                }
                if (encryptkeyRes.ErrCode == ApiErrors.CODE_NEED_LOGIN)
                {
                    //登录时点登录后再次点一次就好了本次点设置只做登录
                    LoginHelper.CheckAndTriggerLoginAsync(Self.UiRes.applyLiveWallPaperOnDesktop);
                    return ApplyResult.MakeInformation(ErrorCode.TOKEN_INVALID);
                }
                ToastsHelper.ShowMainError(Self.UiRes.msg_download_feild);
                return ApplyResult.MakeInformation(ErrorCode.REQUEST_ENCRYPT_KEY_FAILED);
            }
            EncryptKey = encryptkeyRes.Data.EncryptKey;
            Serilog.Log.Debug("[动态壁纸] 获取密钥成功 wallpaperId={WallpaperId}", this.Id);

            //step2. 设置壁纸
            if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(this.Id, enginePathMD5, out var setPath))
            {
                if (!DownloadingOrExtracting)
                {
                    // Tracks the live-wallpaper start event, which is different from the static
                    // desktop event.
                    App.GetService<SensorsReporter>().Track(SensorsConsts.EVENT_LIVE_WALLPAPER_START_SET, reportData);
                    Serilog.Log.Debug("[动态壁纸] 开始应用 wallpaperId={WallpaperId}", this.Id);
                    var applyResult = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(this.Id, wallpaperType, setPath, preview: false, propertyConfiguable: wallpaperInfo.HasSpecialEffects,
                                    extArgs: new Dictionary<string, object> { { SensorsConsts.PARAM_WALLPAPER_KEY, wallpaperInfo.GetWallpaperRecord() }, { SensorsConsts.PARAM_ENCRYPT_KEY, EncryptKey } }, fromUU: wallpaperInfo.FromUU, gameId: wallpaperInfo.GameId, gameName: wallpaperInfo.GameName);
                    if (applyResult is not null)
                    {
                        // Applyed is updated with the same null-keeping rule as on the static
                        // path.
                        Applyed = applyResult.Applyed ?? Applyed;
                    }
                    return applyResult;
                }
            }
            // Only IsLiveWallpaper is set before downloading; IsStaticWallpaper keeps whatever
            // value it had.
            IsLiveWallpaper = true;
            if (DownloadingOrExtracting)
            {
                ToastsHelper.ShowMainInfo(Self.UiRes.downloadingWallpaperIsOntheWay);
                return ApplyResult.MakeInformation(ErrorCode.DOWN_LOADING_EXTRACKING);
            }
            //开始下载
            await StartDownloadCommand.TryExecuteAsync(wallpaperInfo);

            // Returns SUCCESS once the download has been started; the wallpaper is not applied yet
            // at this point.
            return ApplyResult.MakeInformation(ErrorCode.SUCCESS);
        }
    }
}
