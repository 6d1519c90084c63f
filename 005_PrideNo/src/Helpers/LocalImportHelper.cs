/*
 * Imports a local wallpaper file after the user picks an import type: the choice dialog leads to a
 * file picker, to the editor, or to nothing. A picked file is checked, turned into a
 * LocalWallpaperInfo record, stored, and then applied as the wallpaper if the user agrees.
 * StartImportFlowAsync is the entry point, and ImportFromPicker runs the checks in order,
 * returning false on any rejection before anything is stored. With a view model, the record is
 * inserted through its command; without one, it is written to the database and an import event is
 * posted. A successful video apply starts cover generation without awaiting it, and apply errors
 * flagged for posting upload logs and send an error report.
 */
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Rpc.Models;
using Common.Services;
using PrideNo.Events;
using PrideNo.Gui.UserControls;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Serilog;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace PrideNo.Helpers;

public static class LocalImportHelper
{
    /// <summary>
    /// Returns true only when a file was imported; the editor path and a dismissed dialog return
    /// false, because launching the editor stores nothing here.
    /// </summary>
    public static async Task<bool> StartImportFlowAsync(SubLocalWallpaperViewModel? localVm = null, string? entrance = null)
    {
        var action = await LocalImportChoiceDialogControl.ShowAsync(App.GetService<MainWindow>());
        switch (action)
        {
            case LocalImportAction.ImageVideo:
            case LocalImportAction.Html:
                // Tracking runs before the picker opens, so the selection is reported even if the
                // user then cancels the file dialog.
                ReportImportChoiceSelected(action, entrance);
                return await ImportFromPicker(action, localVm);
            case LocalImportAction.Editor:
                ReportImportChoiceSelected(action, entrance);
                App.GetService<MainWindow>().LaunchEditor(EditWallpaperViewModel.PAGE_KEY_LOCAL);
                return false;
            default:
                return false;
        }
    }

    private static void ReportImportChoiceSelected(LocalImportAction action, string? entrance)
    {
        // ImageVideo has no arm of its own and falls to the discard arm, which gives the video
        // key.
        var actionKey = action switch
        {
            LocalImportAction.Html => LocalWallpaperSensorConstants.IMPORT_CHOICE_HTML,
            LocalImportAction.Editor => LocalWallpaperSensorConstants.IMPORT_CHOICE_DESIGN,
            _ => LocalWallpaperSensorConstants.IMPORT_CHOICE_VIDEO
        };

        App.GetService<SensorsReporter>().Track(LocalWallpaperSensorConstants.LOCAL_WALLPAPER_IMPORT_ENTRANCE_CHOICE_SELECTED, new Dictionary<string, object>
        {
            { LocalWallpaperSensorConstants.IMPORT_ENTRANCE_CHOICE_KEY, actionKey },
            { LocalWallpaperSensorConstants.IMPORT_ENTRANCE_KEY, entrance! }
        });
    }

    private static async Task<Windows.Storage.StorageFile?> PickImportFileAsync(LocalImportAction action)
    {
        var picker = new FileOpenPicker();
        picker.ViewMode = PickerViewMode.Thumbnail;
        // HTML imports accept only .html; every other action offers the video, package and image
        // extensions.
        if (action == LocalImportAction.Html)
        {
            picker.FileTypeFilter.Add(".html");
        }
        else
        {
            picker.FileTypeFilter.Add(".mp4");
            picker.FileTypeFilter.Add(".wpkg");
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".png");
            picker.FileTypeFilter.Add(".gif");
        }
        // In a desktop WinUI app the picker has to be bound to a window handle before it is shown,
        // so the main window's handle is attached first.
        var windowHandle = WindowNative.GetWindowHandle(App.GetService<MainWindow>());
        InitializeWithWindow.Initialize(picker, windowHandle);
        return await picker.PickSingleFileAsync();
    }

    private static async Task<bool> ImportFromPicker(LocalImportAction action, SubLocalWallpaperViewModel? localVm)
    {
        Windows.Storage.StorageFile? file = null;
        // An exception while showing the picker is logged and then handled like a cancel: the file
        // stays null and the method returns false.
        try
        {
            file = await PickImportFileAsync(action);
        }
        catch (Exception ex)
        {
            Log.Error("[StartImport]打开选择文件弹框失败,{Error}", ex.ToString());
        }

        if (file == null)
        {
            return false;
        }

        if (string.IsNullOrEmpty(file.Path))
        {
            ToastsHelper.ShowMainError("无效的文件路径");
            return false;
        }

        var fileInfo = new FileInfo(file.Path);
        if (!fileInfo.Exists)
        {
            ToastsHelper.ShowMainError("文件不存在");
            return false;
        }
        // IsLocalSupport also outputs the wallpaper type that every later branch relies on. On
        // rejection, a video file gets a format message and any other file gets a generic
        // unsupported-type message.
        if (!WallpaperTypeHelper.IsLocalSupport(fileInfo, out var type))
        {
            if (fileInfo.IsVideo())
            {
                ToastsHelper.ShowMainError("不支持该图片或视频格式");
            }
            else
            {
                ToastsHelper.ShowMainError("暂不支持此类壁纸类型");
            }
            return false;
        }

        // The local id is built from the file path, the registry device id and the current user
        // id. Cover generation and the apply of non-package wallpapers reuse this id.
        var id = WallpaperHelper.FakeWallpaperId(file.Path, LauncherHelper.DeviceIdFromRegistry(), LoginHelper.getUserId());
        var name = fileInfo.GetNameWithoutExtension();
        string? showId = null;
        string? showCover = null;
        var showFormat = WallpaperType.Unknown;
        // Package metadata is read from a config.json in the same folder as the chosen file, and
        // its text is Base64-decoded before JSON parsing. Any exception while reading, decoding,
        // parsing or querying aborts the import with an error toast.
        if (type == WallpaperType.Pkg)
        {
            try
            {
                var configFile = Path.Combine(fileInfo.Directory!.FullName, "config.json");
                var configJson = File.ReadAllText(configFile).Base64Decode();
                var config = configJson.JsonToObject<WallpaperConfig>()!;
                name = config.Name;
                showId = config.Id;
                showFormat = config.Format;
                showCover = config.Cover;
                // The engine is asked about the package id. A returned package that is not
                // obtainable stops the import. A failed request only shows its error message, and
                // the import continues.
                var respone = await App.GetService<EngineClient>().GetWallpaper(showId!);
                if (respone.IsSuccess)
                {
                    var package = respone.Data;
                    if (package != null && !package.Obtainable)
                    {
                        ToastsHelper.ShowMainError("此壁纸不是your包壁纸,请联系壁纸作者获取your包连接访问");
                        return false;
                    }
                }
                else
                {
                    ToastsHelper.ShowMainError(respone.ErrMsg);
                }
            }
            catch (Exception)
            {
                ToastsHelper.ShowMainError("通过wpkg文件还原本地壁纸信息异常");
                return false;
            }
        }

        // Type is stored as the enum name string, and CreateTime uses local time.
        var localWallpaper = new LocalWallpaperInfo
        {
            Id = id,
            UserId = LoginHelper.getUserId(),
            Name = name,
            Type = type.ToString(),
            FilePath = file.Path,
            CreateTime = DateTime.Now,
        };
        // Images and GIFs are their own cover, and packages take the cover from their config.
        // Videos get a generated first frame; if generation returns empty, the cover is left
        // unset.
        if (type == WallpaperType.IMAGE_LOCAL || type == WallpaperType.GIF_LOCAL)
        {
            localWallpaper.Cover = file.Path;
        }

        if (type == WallpaperType.Pkg)
        {
            localWallpaper.DDBZId = showId;
            localWallpaper.DDBZType = showFormat.ToString();
            localWallpaper.Cover = showCover;
        }

        if (type == WallpaperType.VIDEO_LOCAL)
        {
            var cover = await NativeCoverHelper.GenerateVideoFirstFrameAsync(file.Path, id);
            if (!string.IsNullOrEmpty(cover))
            {
                localWallpaper.Cover = cover;
            }
        }

        // The else branch posts the event so that views not reached through a view model can still
        // learn about the new record.
        if (localVm != null)
        {
            await localVm.InsertWallpaperCommand.ExecuteAsync(localWallpaper);
        }
        else
        {
            await App.GetService<DatabaseService>().InsertOrUpdateLocalWallpaper(localWallpaper);
            App.GetService<EventBusService>().PostEvent(new LocalWallpaperImportedEvent(localWallpaper), false);
        }

        // 告知用户：导入成功
        var importResult = await App.GetService<MainWindow>().ShowMessageDialogAsync(
            "导入成功",
            "本地壁纸已成功导入到可应用列表",
            hideCloseBtn: true,
            cancelText: null,
            hideConfirmBtn: false,
            confirmText: "好的",
            closeText: "返回",
            400);
        // Any result other than Primary ends the flow, leaving the wallpaper imported but not
        // applied.
        if (importResult != ContentDialogResult.Primary)
        {
            return true;
        }

        // With the carousel on, a Secondary result from the second dialog ends the flow without
        // applying, and any other result goes on to apply. With the carousel off, the flow applies
        // without asking.
        if (await WallpaperDetailViewModel.CheckCarouselStatus())
        {
            var secondsResult = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                "设置提醒",
                "您的自动轮播已开启，是否包括本地壁纸？\n您可以随时在“设置-通用设置-自动轮播设置”中修改～",
                hideCloseBtn: true,
                cancelText: "不包括",
                hideConfirmBtn: false,
                confirmText: null,
                closeText: "包括",
                320);
            if (secondsResult == ContentDialogResult.Secondary)
            {
                return true;
            }
        }
        else
        {
            Log.Information($"本地壁纸导入成功,自动轮播未开启");
        }

        // Packages are applied by their package id and format, and scene formats are marked
        // configurable. Every other type is applied by the local id and the detected type.
        Common.Models.ApplyResult? applyResult;
        if (type == WallpaperType.Pkg)
        {
            applyResult = await WallpaperSetHelper.DoSetPackageWallpaperWithExceptionRetry(
                showId!,
                showFormat,
                localWallpaper.FilePath!,
                preview: false,
                propertyConfiguable: showFormat.IsSceneWallpaperType(), extArgs: null);
        }
        else
        {
            applyResult = await WallpaperSetHelper.DoSetNormalWallpaperWithExceptionRetry(
                id,
                type,
                localWallpaper.FilePath!,
                preview: false);
        }

        // Only a successful video apply starts the cover check. If the result carries no applied
        // data, a minimal record is built from the local id and type. The task is discarded rather
        // than awaited, so the flow continues while the cover is produced.
        if (type == WallpaperType.VIDEO_URL || type == WallpaperType.VIDEO_LOCAL)
        {
            if (applyResult is { Success: true })
            {
                var applyedData = applyResult.Applyed ?? new ApplyedInformation
                {
                    ApplyedId = id,
                    Format = type,
                };

                _ = EnsureCoverAndUpdateAsync(localWallpaper, applyedData, localVm);
            }
        }

        // A null result skips this block, because the null-conditional comparison with true is
        // false. When the error type calls for posting and the logic setting is nonzero, logs from
        // the start of the previous day up to now are uploaded. An error report with the registry
        // value and the serialized record is then sent; neither call is awaited.
        if (applyResult?.ErrorType.NeedUIPost() == true)
        {
            if (App.GetService<LogicSettingService>()
                    .GetInt(StartupLogicKeys.BroadcastLog, StartupLogicKeys.AllEnabled, 0) != 0)
            {
                Log.Information($"日志上报已开启，开始上传日志");
                var now = DateTime.Now;
                App.GetService<TraceReportService>().UploadUserLogsAsync(LoginHelper.getUserId(),
                    now.Date.AddDays(-1), now);
            }
            else
            {
                Log.Information($"日志上报已关闭，开始上传日志");
            }

            var registerValue = RegistryHelper.GetBehaviorRegistryValue(RegistryKeys.WPROGRAM_VALUE);
            var customVariables = new Dictionary<string, object>
            {
                [DataBurryPoints.WPROGRAM_VALUE] = registerValue,
                [DataBurryPoints.LOCAL_FILE] = localWallpaper.JsonStringify()
            };
            _ = App.GetService<EngineClient>()
                .PostClientErrorAsync((int)applyResult.ErrorType, applyResult.ErrMsg,
                    customVariables.JsonStringify(), "Windows");
        }

        // True is returned once the record has been stored, whether or not applying succeeded.
        return true;
    }

    /// <summary>
    /// 确保本地壁纸有封面图片；若有 VM 则同步更新 UI 列表中的条目。
    /// </summary>
    private static async Task EnsureCoverAndUpdateAsync(LocalWallpaperInfo info, ApplyedInformation applyed, SubLocalWallpaperViewModel? localVm)
    {
        // A non-empty cover path is pushed into the view model's list item. Without a view model,
        // nothing beyond EnsureCoverAsync happens here.
        var coverPath = await NativeCoverHelper.EnsureCoverAsync(info, applyed);
        if (!string.IsNullOrEmpty(coverPath))
        {
            localVm?.UpdateItemCover(info.Id, coverPath);
        }
    }
}
