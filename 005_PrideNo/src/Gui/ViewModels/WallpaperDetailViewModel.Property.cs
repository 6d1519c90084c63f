/*
 * Applies a wallpaper from the detail page and manages its download. OnSetWallpaper checks login
 * and the wallpaper data, then asks the wallpaper service over a named-pipe RPC whether this
 * wallpaper is already in use, and if so opens property configuration instead of applying.
 * Otherwise it fetches an encryption key from the engine client and then either applies the local
 * package or starts a download. OnShowWallpaperProperty puts a property-window request behind a
 * carousel warning and the WpUIReady flag. The two cancel methods detach this view model from the
 * current download, cancel it, reset local state and post a cancelled event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Models;
using Common.Net;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Utils;
using Common.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.WinUI;
using PrideNo.Events;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Serilog;
using WallpaperPropertyHelper = PrideNo.Helpers.WallpaperPropertyHelper;

namespace PrideNo.Gui.ViewModels;

public partial class WallpaperDetailViewModel
{
    /// <summary>
    /// The ErrorCode in the returned ApplyResult names the check or branch that ended the attempt,
    /// so callers can tell a login prompt, a conflict or a first download apart.
    /// </summary>
    private async Task<ApplyResult> OnSetWallpaper(WallpaperInfo wallpaperData)
    {
        // When the user is not logged in, the login prompt is started and NeedLogin is returned at
        // once, without waiting for the prompt.
        if (!LoginHelper.IsLogin())
        {
            LoginHelper.CheckAndTriggerLoginAsync(
                Localized.FirstLoginSetWallpaperByThirdPartyHint());
            return ApplyResult.MakeInformation(ErrorCode.NeedLogin, null);
        }

        // The report record is built before the checks below and is only used by the
        // StartWallpaper track further down.
        var wallpaperRecord = await SensorsReportHelper.CreateWallpaperDataAsync(wallpaperData);

        if (!wallpaperData.IsDataValid())
        {
            ToastsHelper.ShowMainError(Localized.WallpaperUnavailabled());
            return ApplyResult.MakeInformation(ErrorCode.W_InvalideFormat, null);
        }
        // Data that passes the validity check is still rejected when its Format is not a type that
        // supports property settings.
        if (!wallpaperData.Format.CanSetPropertiesWallpaperType())
        {
            ToastsHelper.ShowMainError(Localized.WallpaperParamsIllegal());
            return ApplyResult.MakeInformation(ErrorCode.E_Localize, null);
        }

        // These values feed the local package check and the apply call below.
        var wallpaperFileUrl = wallpaperData.FileUrl;
        var wallpaperFileMd5 = wallpaperData.FileMD5;
        var wallpaperFormat = wallpaperData.Format;

        try
        {
            // When ConnectToAsync returns null, the in-use check is skipped and the flow continues
            // as for a wallpaper that is not yet applied.
            var rpcClient = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(Common.Rpc.Constants.WallpaperServiceNamePipeName);
            if (rpcClient != null)
            {
                // If the service does not answer within 2 seconds, WithTimeoutAsync yields the
                // fallback null instead of a list.
                List<ApplyedInformation> usedInfos = await rpcClient.GetUsedWallpapersById(Id).WithTimeoutAsync(
                    TimeSpan.FromSeconds(2), null);
                if (!usedInfos.IsNullOrEmpty())
                {
                    // The 100 ms timeout falls back to false, so a slow reply leads to the
                    // property window rather than the image-mode warning.
                    bool isImageMode = await rpcClient.CheckWallpaperImageMode(Id).WithTimeoutAsync(TimeSpan.FromMilliseconds(100), false);
                    if (isImageMode)
                    {
                        // In image mode the property window is not opened; a warning is shown
                        // instead and W_PropertyConfig is returned.
                        await App.GetService<MainWindow>().ShowPropertyConfigWarnings();
                        return ApplyResult.MakeInformation(ErrorCode.W_PropertyConfig, null);
                    }
                    else
                    {
                        // The first in-use entry becomes Applyed and its property window is
                        // opened; the package is not applied again.
                        Applyed = usedInfos.FirstOrDefault();
                        await WallpaperPropertyHelper.TryShowPropertyConfigWindow(Applyed, false, false, false);
                        return ApplyResult.MakeInformation(ErrorCode.W_PropertyConfig, null);
                    }
                }
            }

            // The key is requested for this Id together with the engine player version; a failed
            // response and an empty key both stop the apply.
            var encryptKeyRep = await App.GetService<EngineClient>().GetEncryptKey(Id, false, PackageUtils.GetEnginePlayerVersion());
            if (!encryptKeyRep.IsSuccess || encryptKeyRep.Data.EncryptKey.IsNullOrEmpty())
            {
                // Three known error codes get their own handling; any other failure falls through
                // to the generic DataIsNull toast.
                if(encryptKeyRep.ErrCode == ApiErrors.CODE_PLAYER_VERSION_INCOMPATIBLE)
                {
                    App.GetService<Services.UpgradeService>().OnEnginePlayerVersionIncompatible();
                    return ApplyResult.MakeInformation(ErrorCode.PlayerVersionIncompatible, null);
                }
                else if (encryptKeyRep.ErrCode == ApiErrors.CODE_WALLPAPER_LIMIT_REACHED)
                {
                    LoginHelper.CheckAndTriggerLoginAsync(Localized.FirstLoginSetWallpaperByThirdPartyHint());
                    return ApplyResult.MakeInformation(ErrorCode.TargetTypeRunOutOf20, null);
                }
                else if (encryptKeyRep.ErrCode == ApiErrors.CODE_NEED_LOGIN)
                {
                    LoginHelper.CheckAndTriggerLoginAsync(Localized.FirstLoginSetWallpaperByThirdPartyHint());
                    return ApplyResult.MakeInformation(ErrorCode.NeedLogin, null);
                }

                ToastsHelper.ShowMainError(Localized.DataIsNull());
                return ApplyResult.MakeInformation(ErrorCode.DataIsNull, null);
            }

            // Kept on the view model and also passed to the apply call below.
            EncryptKey = encryptKeyRep.Data.EncryptKey;

            // The package is applied directly only when a package with this MD5 is present
            // locally, with zipPath set through the out parameter, and no download or extraction
            // is running.
            if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(Id, wallpaperFileMd5, out string zipPath) && !DownloadingOrExtracting)
            {
                App.GetService<SensorsReporter>().Track("StartWallpaper", wallpaperRecord);

                // Charged means neither obtainable nor free. For example, Obtainable=false and
                // Free=false gives true, while either flag being true gives false.
                bool isCharged = !wallpaperData.Obtainable && !wallpaperData.Free;
                var setResult = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(Id, wallpaperFormat, zipPath, isCharged, wallpaperData.HasSpecialEffects, new Dictionary<string, object>
                {
                    { SensorsReporter.WALLPAPER_RECORD_NAME, wallpaperData.GetWallpaperRecord() },
                    { "EncryptKey", EncryptKey }
                }, showProperty: true, auto: false, fromUU: wallpaperData.FromUU, gameId:wallpaperData.GameId, gameName:wallpaperData.GameName);

                if (setResult != null)
                {
                    // The previous Applyed value is kept when the result carries none.
                    Applyed = setResult.Applyed ?? Applyed;
                }

                return setResult;
            }

            // This point is reached when the package is missing or still busy, and RailHidden is
            // set in both cases.
            RailHidden = true;
            // A running download is not restarted; the user gets a tip and W_TaskConflict is
            // returned.
            if (DownloadingOrExtracting)
            {
                ToastsHelper.ShowMainInfo(Localized.DownloadingTip());
                return ApplyResult.MakeInformation(ErrorCode.W_TaskConflict, null);
            }

            // The download is started and FirstTimeSetWallpaper is returned.
            await StartDownloadCommand.TryExecuteAsync(wallpaperData);
            return ApplyResult.MakeInformation(ErrorCode.FirstTimeSetWallpaper, null);
        }
        catch (Exception e)
        {
            // After logging, control falls through to the generic CommandFailed toast and the
            // InternalSearchErr result below.
            Log.Error(e, "Exception when setting wallpaper");
        }

        ToastsHelper.ShowMainError(Localized.CommandFailed());
        return ApplyResult.MakeInformation(ErrorCode.InternalSearchErr, null);
    }

    private async Task OnShowWallpaperProperty()
    {
        // When carousel wallpapers are detected, a dialog asks the user; the secondary button
        // aborts, and any other result continues.
        if (await CheckCarouselStatus())
        {
            var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                Localized.CarouselDetectedTitle(),
                Localized.CarouselDetectedContent(),
                true,
                Localized.CarouselWarningOperation(),
                false,
                null,
                Localized.CarouselWarningSimple(),
                360
            );

            if(result == ContentDialogResult.Secondary)
            {
                return;
            }
        }
        else
        {
            Log.Information("No carousel wallpapers detected, proceeding to set wallpaper");
        }

        // WpUIReady acts as a re-entry guard: it is cleared before the window opens and restored
        // one second later, so repeated requests in that second get an error toast.
        if (!WpUIReady)
        {
            ToastsHelper.ShowMainError(Localized.WallpaperApplicationUnavailable());
            return;
        }

        try
        {
            WpUIReady = false;
            DoShowWallpaperPropertyAsync(true);
        }
        catch (Exception e)
        {
            Log.Error(e, "Exception when show wallpaper property window");
        }
        finally
        {
            //防热加载
            await Task.Delay(1000);
            WpUIReady = true;
        }
    }

    /// <summary>
    /// Does nothing when no download is attached. Otherwise it can track CancelDownloadWallpaper,
    /// hands the download to the manager for cleanup and unsubscribes the progress, finish and
    /// error handlers before cancelling, so this view model receives none of them during the
    /// cancel.
    /// </summary>
    public async Task StopAndDeleteDownloading(bool reportCancelled = false)
    {
        if (DownloadViewModel != null)
        {
            if (reportCancelled)
            {
                // The cast uses as, so extra is null when Extra is not a WallpaperInfo.
                WallpaperInfo extra = DownloadViewModel.Extra as WallpaperInfo;
                var sensorsReporter = App.GetService<SensorsReporter>();
                var reportDict = await SensorsReportHelper.CreateWallpaperDataAsync(extra);
                sensorsReporter.Track("CancelDownloadWallpaper", reportDict);
            }

            App.GetService<DownloadManagerViewModel>().CleanDownloadViewModel(DownloadViewModel);
            DownloadViewModel.ProgressHandler -= OnDownloadProgress;
            DownloadViewModel.FinishedHandler -= OnDownloadFinished;
            DownloadViewModel.ErrorHandler -= OnError;
            await DownloadViewModel.CancelCommand.TryExecuteAsync();
            // Clearing the reference and the flag lets OnSetWallpaper start a new download or
            // apply the package.
            DownloadViewModel = null;
            DownloadingOrExtracting = false;
            // Other listeners learn of the cancellation through the event bus, keyed by this Id.
            App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(Id, DownloadAction.cancelled));
        }
    }

    /// <summary>
    /// Same sequence as StopAndDeleteDownloading; the download handlers have one name each,
    /// so both detach the same ones.
    /// </summary>
    public async Task CancelAndCleanDownloading(bool reportCancelled = false)
    {
        if (DownloadViewModel != null)
        {
            if (reportCancelled)
            {
                WallpaperInfo extra = DownloadViewModel.Extra as WallpaperInfo;
                var sensorsReporter = App.GetService<SensorsReporter>();
                var reportDict = await SensorsReportHelper.CreateWallpaperDataAsync(extra);
                sensorsReporter.Track("CancelDownloadWallpaper", reportDict);
            }

            // The manager cleans up first, then the handlers are detached before CancelCommand
            // runs.
            App.GetService<DownloadManagerViewModel>().CleanDownloadViewModel(DownloadViewModel);
            DownloadViewModel.ProgressHandler -= OnDownloadProgress;
            DownloadViewModel.FinishedHandler -= OnDownloadFinished;
            DownloadViewModel.ErrorHandler -= OnError;
            await DownloadViewModel.CancelCommand.TryExecuteAsync();
            DownloadViewModel = null;
            // With the flag cleared, the DownloadingOrExtracting check in OnSetWallpaper no longer
            // blocks applying or downloading.
            DownloadingOrExtracting = false;
            App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(Id, DownloadAction.cancelled));
        }
    }
}
