/*
 * Backs the detail view of one wallpaper, identified by the id passed to the constructor. Most
 * commands fetch the wallpaper record again through EngineClient.GetWallpaper(Id) and then
 * download it, preview it, apply it to desktop, lock screen or carousel, or cancel, reporting
 * outcomes through MainWindow dialogs and the log. Two state flags, IsInUse and
 * DownloadingOrExtracting, are set by the download, cancel and apply paths. A PropertyChanged
 * handler, subscribed in the constructor, folds them into DownloadingOrExtractingOrInUse.
 * Downloads go through StartDonwloadAsync, then _StartDonwloadAsync, which runs
 * CanDownloadWallpaper and then the file lookup by MD5.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Common;
using Common.Models;
using Common.Rpc.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Events;
using PrideNo.Gui.Views;
using PrideNo.Models;
using PrideNo.Rpc;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml;
using Newtonsoft.Json;
using Serilog;
using PrideNo.Helpers;
using Common.Consts;
using Common.Services;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class WallpaperDetailViewModel
{
    /// <summary>
    /// Passed as the title/context argument of the dialogs raised by DoShowWallpaperPropertyAsync,
    /// DownloadIfNotExists, UpdateWallpaperInfo and the download path, where other commands pass a
    /// fixed title.
    /// </summary>
    public string Entrance;

    private string Id;
    /// <summary>
    /// Replaced only through UpdateApplyedWallpaper.
    /// </summary>
    private ApplyedInformation _applyedWallpaper;
    private bool _isCarouselInUse;
    private bool _isApplying;
    private bool _isPreviewing;
    private bool _isRepairing;

    public WallpaperDetailViewModel(string id)
    {
        Id = id;
        // Subscribed before the flags below are assigned, so their changes already reach
        // OnPropertyChanged and the combined flag.
        this.PropertyChanged += OnPropertyChanged;
        IsInUse = false;
        DownloadingOrExtracting = false;
        // Picks up a download already running for this id, so a freshly built view model still
        // shows it as in progress.
        GetDownloadStateById();
    }

    /// <summary>
    /// 监听IsInUse，若IsInUse发生变化，那自己也要发生变化
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Either flag changing recomputes the OR of both: IsInUse false with
        // DownloadingOrExtracting true gives true; both false gives false.
        if (e.PropertyName == nameof(IsInUse) || e.PropertyName == nameof(DownloadingOrExtracting))
        {
            DownloadingOrExtractingOrInUse = IsInUse || DownloadingOrExtracting;
        }
    }

    public void UpdateApplyedWallpaper(ApplyedInformation applyedWallpaper)
    {
        _applyedWallpaper = applyedWallpaper;
    }

    private void GetDownloadStateById()
    {
        DownloadViewModel = App.GetService<DownloadManagerViewModel>().GetCachedDownloadViewModelById(Id);

        // True exactly when the download manager still caches a download view model for this id;
        // the completed and failed handlers remove that entry and clear the flag.
        DownloadingOrExtracting = DownloadViewModel != null;
    }

    [RelayCommand()]
    private async Task OnCopyWallpaperInfo(WallpaperInfo s)
    {
        // A null argument does nothing; clipboard errors are caught and logged, not shown.
        if (s != null)
        {
            try
            {
                var fid = s.Id;
                var name = s.Name;
                var hash = s.FileMD5;
                // Three lines in a fixed order; for a hash "h1", id "a7" and name "Sea" the text
                // is "MD5:h1", "fid:a7", "name:Sea" separated by newlines.
                string clipboardText = "MD5:" + hash + "\n" + "fid:" + fid + "\n" + "name:" + name;
                this.CopyTextToClipboard(clipboardText);
            }
            catch (Exception e)
            {
                Log.Error(e, $"{nameof(OnCopyWallpaperInfo)}复制至剪切板失败");
            }
        }
    }

    [RelayCommand()]
    private async Task OnCopyWallpaperId(WallpaperInfo s)
    {
        // The argument only has to be non-null; the copied value is this view model's Id, not
        // s.Id.
        if (s != null)
        {
            try
            {
                string clipboardText = Id;
                this.CopyTextToClipboard(clipboardText);
            }
            catch (Exception e)
            {
                Log.Error(e, $"{nameof(OnCopyWallpaperId)}复制至剪切板失败");
            }
        }
    }

    private async void OnWallpaperDownloading(object sender, string id)
    {
    }

    private async void OnWallpaperCanceled(object sender, string s)
    {
        await RefreshWallpaperState(s);
    }

    private void OnDownloadingProgress(object s, int t)
    {
        // Progress is tagged with this view model's Id rather than anything taken from the sender.
        App.GetService<EventBusService>().PostEvent(new DownloadDownloadingEvent(Id, t), false);
    }

    [RelayCommand()]
    private async Task OnCancelDownload()
    {
        await StartCancelDownloadAsync();
    }

    [RelayCommand()]
    private async Task OnStartDownload()
    {
        await StartDonwloadAsync();
    }

    private async Task<bool> CheckWallpaperStatus()
    {
        return false;
    }

    private async Task RefreshWallpaperState(string infoId)
    {
        // IsInUse is only set true when the id matches and CheckWallpaperStatus reports true; with
        // CheckWallpaperStatus as shown returning false, any id leaves IsInUse false.
        bool inUse = false;
        if (infoId == this.Id)
        {
            var status = await this.CheckWallpaperStatus();
            if (status)
                inUse = true;
        }

        this.IsInUse = inUse;
    }

    [RelayCommand()]
    private async Task OnClickCancelCarousel()
    {
        await StartCancelCarouselDownloadAsync();
    }

    [RelayCommand()]
    private async Task OnClickRightSettingDesklock()
    {
        // A null record passes CanExtractWallpaper and reaches the preview with null.
        var s = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;
        if (!CanExtractWallpaper(s))
        {
            return;
        }

        // Same path as OnClickRightSettingDesktop: both run ShowWallpaperDectopPreviewAsync, and
        // the dialog shows only its collapsed success/failed result.
        var result = await this.ShowWallpaperDectopPreviewAsync(s);
        await App.GetService<MainWindow>().ShowResultMessageDialog(result.ErrMsg, result.ErrorType, "提示");
    }

    [RelayCommand()]
    private async Task OnClickApplyDesktop(WallpaperInfo info)
    {
        await ApplyDesktopWallpaper(info);
    }

    [RelayCommand()]
    private async Task OnClickApplyDesklock(WallpaperInfo info)
    {
        await ApplyDesklockWallpaper(info);
    }

    [RelayCommand()]
    private async Task OnClickRightSettingDesktop()
    {
        var s = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;
        if (!CanExtractWallpaper(s))
        {
            return;
        }

        var result = await this.ShowWallpaperDectopPreviewAsync(s);
        await App.GetService<MainWindow>().ShowResultMessageDialog(result.ErrMsg, result.ErrorType, "提示");
    }

    [RelayCommand()]
    private async Task OnClickApplyCarousel()
    {
        // Null is passed, and ApplyCarouselWallpaper calls AddToCarouselResultAsync without
        // reading it.
        await this.ApplyCarouselWallpaper(null);
    }

    /// <summary>
    /// 在预览前确保照片已经解压好了，以增加速度
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public async Task<ApplyResult> StartWallpaperPreview(WallpaperInfo info)
    {
        var pkgPath = info.GetStoragePath();
        var extractDir = WallpaperDirHelper.GetWallpaperExtractDir();
        // Extraction is skipped when the package's own folder under the extract directory (where
        // ExtractCustomPackageAsync puts it) already exists. A half-extracted directory left by an
        // earlier failure is therefore treated as complete.
        if (!Directory.Exists(Path.Combine(extractDir, Path.GetFileName(pkgPath))))
        {
            await App.GetService<WallpaperPackageService>().ExtractCustomPackageAsync(pkgPath, extractDir, EncryptKey);
        }

        // Runs once the extracted folder exists, whether just created or found from before.
        return await ShowWallpaperPreviewAsync(info);
    }

    public async Task<ApplyResult> ShowWallpaperPreviewAsync(WallpaperInfo info)
    {
        // WallpaperSetHelper's preview path asks the server for the preview key itself; an apply
        // that ended in an exception (logged there) gives no result.
        return await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(info.Id, info.Format, info.GetStoragePath(),
                   preview: true, propertyConfiguable: info.HasSpecialEffects, extArgs: null, auto: info.Auto, fromUU: info.FromUU,
                   gameId: info.GameId, gameName: info.GameName)
               ?? ApplyResult.MakeInformation(ErrorCode.UnExpectedException);
    }

    [RelayCommand()]
    private async Task OnClickRightSendToPhone()
    {
        // Shows a normal preview of the freshly fetched record, then a dialog with its message and
        // error type.
        var res = await this.ShowWallpaperPreviewAsync((await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data);
        await App.GetService<MainWindow>().ShowResultMessageDialog(res.ErrMsg, res.ErrorType, "提示");
    }

    public async Task StartCancelDownloadAsync(bool track = false)
    {
        // The record is fetched before the download is stopped and deleted, so track can still
        // re-show the properties even after the files are gone.
        var info = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;
        await StopAndDeleteDownloading();
        if (track && info != null)
            await DoShowWallpaperPropertyAsync(track);
    }

    public async Task StartCancelCarouselDownloadAsync(bool track = false)
    {
        var info = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;

        // A null record passes null carousel ids, so only Id identifies what to remove.
        await App.GetService<CarouselWallpaperApply>().RemoveCarouselResources(Id, info?.CarouselIds);
        if (track && info != null)
            await DoShowWallpaperPropertyAsync(track);
    }

    private async void OnWallpaperDownloadFailed(object s, DownloadItemViewModel t)
    {
        // Only the failure path clears IsInUse; both handlers drop the cached download entry for
        // t.Id and clear DownloadingOrExtracting, which refreshes the combined flag.
        IsInUse = false;
        Log.Information("[WallpaperDetailViewmodel] 移除缓存:" + t.Id);
        App.GetService<DownloadManagerViewModel>().RemoveCachedDownloadById(t.Id);
        this.DownloadingOrExtracting = false;
    }

    private async void OnWallpaperDownloadCompleted(object s, DownloadItemViewModel t)
    {
        Log.Information("[WallpaperDetailViewmodel] 移除缓存:" + t.Id);
        App.GetService<DownloadManagerViewModel>().RemoveCachedDownloadById(t.Id);
        this.DownloadingOrExtracting = false;
    }

    /// <summary>
    /// 以应用壁纸的形式显示壁纸的信息
    /// </summary>
    /// <param name="track"></param>
    /// <returns></returns>
    public async Task DoShowWallpaperPropertyAsync(bool track = true)
    {
        // With track, the wallpaper is applied first; the Boolean it returns is always true and is
        // not used here.
        if (track)
        {
            var isUpdateInfo = await UpdateWallpaperInfo();
        }

        {
            (var status, var message) = await this.ShowProperty();
            // An unsupported-format status turns into a download attempt (not awaited, as
            // DownloadIfNotExists is async void); any other non-success shows the message with
            // Entrance as the dialog context; success is only logged.
            if (status == ErrorCode.FORMAT_NOT_SUPPORT)
            {
                Log.Information("[USERACTION] 因不支持壁纸，将尝试下载");
                DownloadIfNotExists();
            }
            else if (status != ErrorCode.SUCCESS)
                await App.GetService<MainWindow>()
                    .ShowResultMessageDialog(message, status, this.Entrance, async: false);
            else
                Log.Information("[USERACTION] Ok");
        }
    }

    public void DeleteSavedFile()
    {
        // Removal is keyed by Id only; any download state or flags held here are left as they are.
        WallpaperDirHelper.DeleteSavedPackages(Id);
    }

    public async void DownloadIfNotExists()
    {
        // StartDonwloadAsync as written returns success on every path, so the success dialog is
        // the one shown unless it throws.
        var res = await StartDonwloadAsync();
        if (res.Success)
            await App.GetService<MainWindow>().ShowResultMessageDialog("启动下载成功", res.ErrorType,
                this.Entrance, async: false);
        else
            await App.GetService<MainWindow>().ShowResultMessageDialog(res.ErrMsg, ErrorCode.Failed,
                this.Entrance, async: false);
    }

    /// <summary>
    /// 调用一下绑定的方法更新IsInUse的状态
    /// </summary>
    /// <returns></returns>
    private async Task<bool> UpdateWallpaperInfo()
    {
        // Runs the full apply logic on the record fetched again by Id and reports the combined
        // message in a dialog that is not awaited.
        var res = await ApplyWallpaperImplement((await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data);
        var msg = $"更新壁纸信息...{res.ErrorType.ToString()}...{res.ErrMsg}";
        Log.Information(msg);
        App.GetService<MainWindow>().ShowResultMessageDialog(
            msg, null, this.Entrance, async: false);
        if (res.Success)
        {
            // ApplyWallpaperImplement sets Success for every supported format, so this marks the
            // wallpaper in use even when individual targets failed; the unsupported-format result
            // leaves IsInUse unchanged.
            IsInUse = true;
        }

        return true;
    }

    private async Task<ApplyResult> StartDonwloadAsync()
    {
        var info = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;
        if (info != null)
        {
            var storagePath = info.GetStoragePath();
            // A file already at the storage path counts as downloaded, with no MD5 or completeness
            // check at this point.
            if (File.Exists(storagePath))
            {
                Log.Information($"[WallpaperDetailViewModel] 检测到壁纸文件已存在：{info.Name}，跳过下载");
                return ApplyResult.MakeSuccess();
            }
        }

        // A null record still goes on with a null format string; _StartDonwloadAsync then passes
        // the check for a null item and stops after its own fetch returns null.
        await _StartDonwloadAsync(this.Id, info?.Format.ToString(), default, this.Entrance, info);
        return ApplyResult.MakeSuccess();
    }

    private async Task<ApplyResult> ApplyDesktopWallpaper(WallpaperInfo s)
    {
        var res =
            await SetWallpaperToDesktopAsync(s);
        Log.Information("[USERACTION]" + res.ErrMsg);
        // The detailed message is only logged; callers get a bare success or a generic Failed
        // result.
        return res.Success ? ApplyResult.MakeSuccess() : ApplyResult.MakeInformation(ErrorCode.Failed);
    }

    private async Task<ApplyResult> ApplyDesklockWallpaper(WallpaperInfo s)
    {
        var res = await SetLockScreenWallpaperAsync(s);
        Log.Information("[USERACTION]" + res.ErrMsg);
        return res.Success ? ApplyResult.MakeSuccess() : ApplyResult.MakeInformation(ErrorCode.Failed);
    }

    /// <summary>
    /// 锁屏界面预览
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    private async Task<ApplyResult> ShowWallpaperDectopPreviewAsync(WallpaperInfo info)
    {
        var res = await PreCheckAndDownloadWallpaper(info);
        Log.Information("[USERACTION]" + res.ErrMsg);
        // Same collapse as the apply helpers: PreCheckAndDownloadWallpaper's message stays in the
        // log and the caller sees only success or Failed.
        return res.Success ? ApplyResult.MakeSuccess() : ApplyResult.MakeInformation(ErrorCode.Failed);
    }

    private async Task<ApplyResult> ApplyCarouselWallpaper(WallpaperInfo info)
    {
        var res =
            await AddToCarouselResultAsync();
        Log.Information("[USERACTION]" + res.ErrMsg);
        // A carousel failure is reported as FORMAT_NOT_SUPPORT rather than a generic failure.
        return res.Success ? ApplyResult.MakeSuccess() : ApplyResult.MakeInformation(ErrorCode.FORMAT_NOT_SUPPORT);
    }

    /// <summary>
    /// 获取当前显示的壁纸，应用壁纸按钮 => Dialog 确认应用壁纸
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private async Task<ApplyResult> ApplyWallpaperImplement(WallpaperInfo s)
    {
        Log.Information("[USERACTION] 应用壁纸" + this.Id);
        var info = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;
        switch (info.Format.ToString())
        {
            case (nameof(WallpaperType.PkgWallpaper)):
            case (nameof(WallpaperType.VideoWallpaper)):
            {
                // A record flagged for carousel only is promoted to also target desktop and lock
                // screen, changing the fetched object in place.
                if (info is { ExtendFisrt: { carousel: 1, desktop: 0, desklock: 0 } })
                {
                    info.ExtendFisrt.desktop = 1;
                    info.ExtendFisrt.desklock = 1;
                }

                // In this branch all three targets are applied in order, desktop, lock screen,
                // carousel, whatever the flags say.
                var results = new List<ApplyResult>();
                {
                    var res1 =
                        await SetWallpaperToDesktopAsync(info);
                    res1.ErrMsg = "设置桌面壁纸：" + res1.ErrMsg;
                    var res2 =
                        await SetLockScreenWallpaperAsync(info);
                    res2.ErrMsg = "设置锁屏壁纸：" + res2.ErrMsg;
                    var res3 =
                        await AddToCarouselResultAsync();
                    res3.ErrMsg = "设置走马灯壁纸：" + res3.ErrMsg;
                    results.Add(res1);
                    results.Add(res2);
                    results.Add(res3);
                }
                {
                    var message = "";
                    foreach (var r in results)
                    {
                        // Successful messages are appended as they are, failed ones behind a
                        // separating prefix; the overall result is marked successful either way.
                        message += r.Success ? r.ErrMsg : ("，其中" + r.ErrMsg);
                    }

                    return new ApplyResult()
                    {
                        ErrMsg = message,
                        Success = true
                    };
                }
            }
            case nameof(WallpaperType.Htmlwallpaper):
            case nameof(WallpaperType.Picturewallpaper):
            {
                if (info is { ExtendFisrt: { carousel: 1, desklock: 0, desktop: 0 } })
                {
                    info.ExtendFisrt.desktop = 1;
                    info.ExtendFisrt.desklock = 1;
                }

                List<ApplyResult> results = new List<ApplyResult>();

                // Here each target runs only when its own flag and pc are both 1; e.g. desktop 1,
                // desklock 0, carousel 1, pc 1 applies desktop and carousel, while pc 0 applies
                // nothing.
                if (info.ExtendFisrt.desktop == 1 && info.ExtendFisrt.pc == 1)
                {
                    results.Add(await SetWallpaperToDesktopAsync(info));
                }

                if (info.ExtendFisrt.desklock == 1 && info.ExtendFisrt.pc == 1)
                {
                    results.Add(
                        await SetLockScreenWallpaperAsync(info));
                }

                if (info.ExtendFisrt.carousel == 1 && info.ExtendFisrt.pc == 1)
                {
                    results.Add(await AddToCarouselResultAsync());
                }

                {
                    // Only successful messages are listed, joined by ";"; with none the text is
                    // just the leading label, and Success is still true.
                    return new ApplyResult()
                    {
                        ErrMsg = "启用了：" + string.Join(";",
                            results.Where(o => o.Success).Select(o => o.ErrMsg)),
                        Success = true
                    };
                }
            }
            default:
                // Other formats get a message without Success being set.
                return new ApplyResult()
                {
                    ErrMsg = "[USERACTION]不支持该壁纸"
                };
        }
    }

    private bool CanExtractWallpaper(WallpaperInfo s)
    {
        // A null record is let through without any check.
        if (s == null)
        {
            return true;
        }

        // When the wallpaper is already downloaded, only the folder holding that file is checked
        // for write access, and the free space check is skipped.
        if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(Id, s.FileMD5, out var downloadPath))
        {
            bool writable = Common.Constants.CheckWriteControl(Directory.GetParent(downloadPath).FullName);
            Log.Warning("壁纸所在目录写权限：{Writable}", writable);
            if (!writable)
            {
                UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(),
                    "不可以往壁纸所在目录写入文件，无法解压壁纸，请检查目录权限", "提示", true, null, false, null, "", 480);
            }

            return writable;
        }

        var saveDir = WallpaperDirHelper.GetWallpaperSaveDir();
        bool canWrite = Common.Constants.CheckWriteControl(saveDir);
        Log.Warning("下载目录写权限：{Writable}", canWrite);
        if (!canWrite)
        {
            UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(),
                "不可以往当前设定的下载目录写入文件，无法解压壁纸，请设置为其他路径", "提示", true, null, false, null, "", 480);
            return canWrite;
        }

        // Free space must cover three times the package size; a size of 200 requires 600 free on
        // the save directory's drive.
        bool hasSpace = Common.Constants.CheckDriveSpace(saveDir, s.size * 3L);
        Log.Information("储存空间：{HasSpace}", hasSpace);
        if (!hasSpace)
        {
            // Dialogs here are not awaited, so the method returns its verdict while the message is
            // still open.
            UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(),
                "储存空间不足，无法解压壁纸", "提示", true, null, false, null, "", 480);
        }

        return hasSpace;
    }

    /// <summary>
    /// Same order of checks as CanExtractWallpaper (existing file's folder, then save directory
    /// write access, then three times the size in free space), differing only in the messages
    /// shown.
    /// </summary>
    private bool CanDownloadWallpaper(WallpaperInfo s)
    {
        if (s == null)
        {
            return true;
        }

        if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(Id, s.FileMD5, out var downloadPath))
        {
            bool writable = Common.Constants.CheckWriteControl(Directory.GetParent(downloadPath).FullName);
            Log.Warning("壁纸所在目录写权限：{Writable}", writable);
            if (!writable)
            {
                UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(),
                    "不可以往壁纸所在目录写入文件，无法下载壁纸，请检查目录权限", "提示", true, null, false, null, "", 480);
            }

            return writable;
        }

        var saveDir = WallpaperDirHelper.GetWallpaperSaveDir();
        bool canWrite = Common.Constants.CheckWriteControl(saveDir);
        Log.Warning("下载目录写权限：{Writable}", canWrite);
        if (!canWrite)
        {
            UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(),
                "不可以往当前设定的下载目录写入壁纸，3s后自动打开设置页面，请设置为其他路径", "提示", true, null, false, null, "", 480);
            return canWrite;
        }

        bool hasSpace = Common.Constants.CheckDriveSpace(saveDir, s.size * 3L);
        Log.Information("储存空间：{HasSpace}", hasSpace);
        if (!hasSpace)
        {
            UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(),
                "储存空间不足，无法为你下载超出容量的壁纸", "提示", true, null, false, null, "", 480);
        }

        return hasSpace;
    }

    /// <summary>
    /// 检查目录写权限和储存空间后下载壁纸
    /// </summary>
    /// <param name="id"></param>
    /// <param name="type"></param>
    /// <param name="wallpaperType"></param>
    /// <param name="tips"></param>
    /// <param name="item"></param>
    /// <returns></returns>
    private async Task _StartDonwloadAsync(string id, string type, Common.Consts.WallpaperType wallpaperType,
        string tips, WallpaperInfo? item = null)
    {
        // Any apply in progress is aborted before the checks, even when the checks then stop the
        // download.
        WallpaperUtil.AbortApplyWallpaper();

        if (!CanDownloadWallpaper(item))
        {
            return;
        }

        var wallpperFromPage =
            (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;
        if (wallpperFromPage == null)
        {
            return;
        }

        var wallpaperDir = wallpperFromPage.GetStoragePath();
        // Finds the first file in the save directory whose full path contains the wallpaper's MD5;
        // no match leaves filepath empty.
        var temp = Directory.GetFiles(WallpaperDirHelper.GetWallpaperSaveDir());
        var filepath = "";
        var state = "";
        foreach (var t in temp)
        {
            if (t.Contains(wallpperFromPage.FileMD5))
            {
                filepath = t;
                state = Path.GetExtension(t);
                break;
            }
        }

        if (filepath == "")
        {
            //没有下载过此次壁纸
            if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(Id, wallpperFromPage.FileMD5,
                    out _))
            {
                Log.Information("[USERACTION]壁纸文件已存在，直接进入应用壁纸的步骤");
            }
            else
            {
                await DownloadCurrentWallpaper(wallpperFromPage);
                return;
            }
        }
        else
        {
            //下载过此次壁纸
            if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(Id, wallpperFromPage.FileMD5,
                    out _))
            {
                Log.Information("[USERACTION]检测到曾经下载过此次壁纸，进行预览");
            }
            else
            {
                Log.Information("[USERACTION]检测到曾经下载过此次壁纸，但是下载不完整，增添文件以重新下载");
                // For a file the download manager rejects, an empty companion file named after it
                // plus ".parts" is created before the download restarts; both branches below start
                // the same download.
                var pkg_with_parts = filepath + ".parts";
                File.Create(pkg_with_parts).Close();
                if (File.Exists(pkg_with_parts))
                {
                    await DownloadCurrentWallpaper(wallpperFromPage);
                }
                else
                {
                    await DownloadCurrentWallpaper(wallpperFromPage);
                }
            }
        }
    }

    public static async Task<bool> CheckCarouselStatus()
    {
        string platformType = Config.PlatformType;
        var cacheData =
            await App.GetService<ILocalSettingsService>().ReadSettingAsync<DesktopHtmlWallpaperApplyDto>(
                Common.Constants.HtmlWallpaperApplyCacheKey);
        if (cacheData != null)
        {
            // True only when a cached HTML-wallpaper apply record exists and holds a non-empty
            // wallpaper id; a missing record gives false.
            return !string.IsNullOrEmpty(cacheData.WallpaperId);
        }

        return false;
    }

    [RelayCommand()]
    private async Task OnClickOpenFolder()
    {
        // Opens the configured save directory itself, not this wallpaper's file.
        FileExtensions.OpenFolderAndSelectFile(WallpaperDirHelper.GetWallpaperSaveDir());
    }

    [RelayCommand()]
    private async Task OnClickOpenFile()
    {
        // A null record from the server makes this line throw before anything is opened.
        var f = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data.GetStoragePath();
        FileExtensions.OpenFolderAndSelectFile(f);
    }

    #region Dialog

    private bool TrackApply = true;

    private string DialogTitle = "";

    #endregion
}
