/*
 * Adds the wallpaper on the detail page to the carousel. AddToCarouselAsync is the entry point. It
 * loads the wallpaper data and checks the count limit, whether the wallpaper can be applied and
 * whether scene rendering is available. It then stores the static cover and either extracts an
 * already-downloaded package or starts the carousel download command. On the extract path it hands
 * the file to AddCarouselWallpaperAsync, which stores a CarouselWallpaperModel, sends a carousel
 * request to the wallpaper RPC service and posts CarouselWallpaperChangedEvent. The cover
 * dictionary is written by AddToCarouselAsync before AddCarouselWallpaperAsync reads it, and
 * EncryptKey is cached on the view model across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Net;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Events;
using Common.UI.Utils;
using Common.Utils;
using PrideNo.Gui.UserControls;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Rpc;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Controls;
using Serilog;
using WallpaperRender.Models;

namespace PrideNo.Gui.ViewModels;

public partial class WallpaperDetailViewModel
{
    private async Task AddCarouselWallpaperAsync(string id, string path, WallpaperType type, string resolution, PrideNo.Models.WallpaperInfo wallpaper)
    {
        // The whole body is inside this try, so no exception reaches the caller, which does not
        // await this method; failures are only logged.
        try
        {
            // The limit is checked again here, after the extraction that precedes this call. When
            // it is reached, the dialog is started without awaiting and a limit event is tracked,
            // so nothing is added.
            if (CarouselView.CarouselCountLimit())
            {
                // 添加到轮播的壁纸数量已经超限，跳转到轮播设置页面管理
                _ = UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(), caa.cup.aHE(), null, true, caa.cup.wg(), false, null, caa.cup.abo(), 320);
                // The tracking data is built from the view model's Id, not from the id parameter.
                var limitResp = await App.GetService<EngineClient>().GetWallpaper(Id, caa.cup.aFt());
                var limitData = SensorsReportHelper.CreateWallpaperData(limitResp?.Data, null, null);
                App.GetService<SensorsReporter>().Track(caa.cup.aFV(), limitData);
                return;
            }

            var carouselSettings = App.GetService<ICarouselSettingsService>();
            // Falls back to caa.cup.vM() when no cover was stored for this id, for example when
            // the entry was not made by AddToCarouselAsync.
            var cover = carouselSettings.CarouselWallpaperCover.ContainsKey(id) ? carouselSettings.CarouselWallpaperCover[id] : caa.cup.vM();
            var carouselWallpaper = new CarouselWallpaperModel(id, path, type, resolution, cover)
            {
                GameId = wallpaper?.GameId,
                GameName = wallpaper?.GameName,
            };
            // The model is stored before any RPC step. So a cancelled screen dialog or a null RPC
            // client still leaves the entry in the settings; the cancel case also returns before
            // the changed event is posted.
            carouselSettings.Add(carouselWallpaper);

            var wallpaperResp = await App.GetService<EngineClient>().GetWallpaper(Id, caa.cup.aFt());
            var trackData = SensorsReportHelper.CreateWallpaperData(wallpaperResp?.Data, null, null);
            App.GetService<SensorsReporter>().Track(caa.cup.aHe(), trackData);

            // This default toast is replaced only when a Delete request returns a successful
            // result.
            var toast = caa.cup.aHF();
            var rpcService = await App.GetService<WallpaperServiceClient>().GetClient();
            // With no RPC client, the service steps are skipped and the event below is still
            // posted with the default toast.
            if (rpcService != null)
            {
                // The screen dialog is shown only while the multi-display config is unchanged.
                // Primary shows a success toast and continues; any other result returns before the
                // RPC call and the event.
                if (!App.GetService<IUserBehaviorReader>().HasChangedMultiDisplayConfig)
                {
                    if (await App.GetService<MainWindow>().GetChooseScreenDialog().SafeShowAsync() == ContentDialogResult.Primary)
                    {
                        ToastsHelper.ShowMainSuccess(caa.cup.agc());
                    }
                    else return;
                }
                // The registry value goes through SafeInt with default 0 and picks the request. 0
                // sends Delete with the id in ExArgs, 1 sends Open with no arguments, and any
                // other value, such as 2, sends Delete with no arguments.
                var carouselSetValue = RegistryHelper.GetCarouselRegistryValue(caa.cup.Ve()).SafeInt(0);
                if (carouselSetValue == 0)
                {
                    var carousel = await rpcService.WallpaperCarouselOperation(new WallpaperCarouselReq()
                    {
                        Opration = WallpaperCarouselReq.CarouselOperation.Delete,
                        ExArgs = new Dictionary<string, object>()
                        {
                            { caa.cup.pb(), id },
                        },
                    });
                    if (carousel != null && carousel.Result)
                    {
                        var isLastOne = false;
                        // RespArgs is cast to Dictionary<string, object>. A missing key keeps
                        // isLastOne false, and a present value goes through SafeBool with default
                        // false. True selects caa.cup.aHg(); otherwise caa.cup.aHG() is used.
                        if (((Dictionary<string, object>)carousel.RespArgs).ContainsKey(caa.cup.aHf()))
                        {
                            isLastOne = ((Dictionary<string, object>)carousel.RespArgs)[caa.cup.aHf()].SafeBool(false);
                        }
                        toast = isLastOne ? caa.cup.aHg() : caa.cup.aHG();
                    }
                }
                else if (carouselSetValue == 1)
                {
                    // The Open result is not inspected, so the toast stays at its default.
                    await rpcService.WallpaperCarouselOperation(new WallpaperCarouselReq()
                    {
                        Opration = WallpaperCarouselReq.CarouselOperation.Open
                    });
                }
                else
                {
                    var carousel = await rpcService.WallpaperCarouselOperation(new WallpaperCarouselReq()
                    {
                        Opration = WallpaperCarouselReq.CarouselOperation.Delete
                    });
                    if (carousel != null && carousel.Result)
                    {
                        var isLastOne = false;
                        if (((Dictionary<string, object>)carousel.RespArgs).ContainsKey(caa.cup.aHf()))
                        {
                            isLastOne = ((Dictionary<string, object>)carousel.RespArgs)[caa.cup.aHf()].SafeBool(false);
                        }
                        toast = isLastOne ? caa.cup.aHg() : caa.cup.aHG();
                    }
                }
            }

            // Posted with Add set to true, carrying the same cover that was stored in the model
            // and the toast chosen above.
            App.GetService<EventBusService>().PostEvent(new CarouselWallpaperChangedEvent()
            {
                Id = id,
                Cover = cover,
                Add = true,
                Toast = toast,
            }, false);

            // When wallpaper is null, string.Equals compares against null and returns false, so
            // the guide is skipped. A match is case-insensitive.
            if (type == WallpaperType.WEB && string.Equals(wallpaper?.HtmlInteraction, caa.cup.aco(), StringComparison.OrdinalIgnoreCase))
            {
                await WallpaperSetHelper.ShowHtmlGameWallpaperGuideIfNeeded();
            }
        }
        catch (Exception e)
        {
            Log.Error(e, caa.cup.dr());
        }
    }

    // 添加到轮播
    public async Task AddToCarouselAsync()
    {
        // Posted first, before any check, so it goes out even on the paths that return early
        // below.
        App.GetService<EventBusService>().PostEvent(new CarouselWallpaperAppendEvent(), false);
        // carouselData is built once. Each early return writes its reason under caa.cup.rW() and
        // tracks caa.cup.aFV() with that data.
        var wallpaperResp = await App.GetService<EngineClient>().GetWallpaper(Id, caa.cup.aFt());
        var carouselData = SensorsReportHelper.CreateWallpaperData(wallpaperResp?.Data, null, null);
        Entrance = caa.cup.dr();

        if (CarouselView.CarouselCountLimit())
        {
            // 添加到轮播的壁纸数量已经超限，跳转到轮播设置页面管理
            _ = UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(), caa.cup.aHE(), null, true, caa.cup.wg(), false, null, caa.cup.abo(), 320);
            carouselData[caa.cup.rW()] = caa.cup.aHH();
            App.GetService<SensorsReporter>().Track(caa.cup.aFV(), carouselData);
            return;
        }

        // CanApplyWallpaper decides this; a false result records caa.cup.aHh() as the reason and
        // stops.
        if (!CanApplyWallpaper(wallpaperResp.Data))
        {
            carouselData[caa.cup.rW()] = caa.cup.aHh();
            App.GetService<SensorsReporter>().Track(caa.cup.aFV(), carouselData);
            return;
        }

        // Scene formats need engine rendering. When it is unavailable, the dialog config comes
        // from LogicSettingService, with caa.cup.aHi() used when the setting is empty.
        // WebDialogConfig then supplies the dialog content, width and height.
        var isScene = Common.Extensions.LangExtensions.IsSceneWallpaperType(wallpaperResp.Data.Format);
        if (isScene && !await WallpaperSetHelper.IsEngineRenderAvailable())
        {
            var dialogConfig = App.GetService<LogicSettingService>().GetString(caa.cup.xw(), caa.cup.aHI(), null);
            if (dialogConfig.IsNullOrEmpty()) { dialogConfig = caa.cup.aHi(); }
            var webDialog = WebDialogConfig.FromConfigStr(dialogConfig);
            _ = UIExtensions.ShowWebConfirmDialogAsync(App.GetService<MainWindow>(), caa.cup.acB(), webDialog.WebContent, null, caa.cup.yk(), null, webDialog.Width, webDialog.Height);
            carouselData[caa.cup.rW()] = caa.cup.acB();
            App.GetService<SensorsReporter>().Track(caa.cup.aFV(), carouselData);
            return;
        }

        var wallpaper = wallpaperResp.Data;
        // The static cover is stored before the download check, so both the extract path and the
        // download path find it by wallpaper.Id.
        App.GetService<ICarouselSettingsService>().CarouselWallpaperCover[wallpaper.Id] = wallpaper.StaticCover;
        // A true result means a local package matches the id and FileMD5, and packagePath receives
        // its location. Otherwise the code falls through to the download path at the end.
        if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(wallpaper.Id, wallpaper.FileMD5, out var packagePath))
        {
            // The key is fetched only when none is cached, and stored after success, so later adds
            // reuse it.
            if (EncryptKey.IsNullOrEmpty())
            {
                var keyResp = await App.GetService<EngineClient>().GetEncryptKey(Id, false, Common.Utils.PackageUtils.GetEnginePlayerVersion(), false);
                if (!keyResp.IsSuccess || keyResp.Data.EncryptKey.IsNullOrEmpty())
                {
                    // Player-version mismatch goes to the upgrade service. Limit-reached and
                    // need-login both trigger the login check, with IsFuture choosing the source.
                    // Any other code shows an error toast. Every failure records the error code as
                    // the reason.
                    if (keyResp.ErrCode == Common.Net.ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                    {
                        App.GetService<UpgradeService>().OnEnginePlayerVersionIncompatible();
                    }
                    else if (keyResp.ErrCode == Common.Net.ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                    {
                        _ = LoginHelper.CheckAndTriggerLoginAsync(IsFuture ? caa.cup.aCr() : caa.cup.aCR());
                    }
                    else if (keyResp.ErrCode == Common.Net.ApiErrors.CODE_NEED_LOGIN)
                    {
                        _ = LoginHelper.CheckAndTriggerLoginAsync(IsFuture ? caa.cup.aCr() : caa.cup.aCR());
                    }
                    else
                    {
                        ToastsHelper.ShowMainError(caa.cup.zp());
                    }
                    carouselData[caa.cup.rW()] = keyResp.ErrCode.ToString() ?? caa.cup.dr();
                    App.GetService<SensorsReporter>().Track(caa.cup.aFV(), carouselData);
                    return;
                }
                EncryptKey = keyResp.Data.EncryptKey;
            }
            // The package is extracted into the wallpaper extract directory with the cached key. A
            // null result or an empty path counts as a failed extraction.
            var extractInfo = await App.GetService<WallpaperPackageService>().ExtractCustomPackageAsync(packagePath, WallpaperDirHelper.GetWallpaperExtractDir(), EncryptKey);
            if (extractInfo == null || extractInfo.path.IsNullOrEmpty())
            {
                // 处理失败
                ToastsHelper.ShowMainError(caa.cup.zQ());
                carouselData[caa.cup.rW()] = caa.cup.aHJ();
                App.GetService<SensorsReporter>().Track(caa.cup.aFV(), carouselData);
                return;
            }
            // The original file name from the package data is joined to the extract path. A
            // missing file fails the same way as a failed extraction.
            var filePath = Path.Combine(extractInfo.path, extractInfo.data.originalfile);
            if (!File.Exists(filePath))
            {
                // 处理失败
                ToastsHelper.ShowMainError(caa.cup.zQ());
                carouselData[caa.cup.rW()] = caa.cup.aHJ();
                App.GetService<SensorsReporter>().Track(caa.cup.aFV(), carouselData);
                return;
            }
            // Not awaited; the method catches and logs its own exceptions.
            _ = AddCarouselWallpaperAsync(wallpaper.Id, filePath, wallpaper.Format, wallpaper.Resolution, wallpaper);
            return;
        }
        // While a download or extraction is running, an info toast is shown and nothing new is
        // started.
        if (DownloadingOrExtracting) { ToastsHelper.ShowMainInfo(caa.cup.zy()); return; }
        // 下载到本地添加到轮播列表
        await CarouselDownloadCommand.TryExecuteAsync(wallpaperResp.Data);
    }
}
