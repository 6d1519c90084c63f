/*
 * Handles the remote calls that preview or set a wallpaper, read its pause state, report when a
 * wallpaper has reached the desktop, mark wallpapers as active and bind a screensaver. Most calls
 * look up the running wallpapers through the wallpaper service and match them by id, with an
 * optional window title that narrows the match. SetWallpaperPreview checks the token first. It
 * then stops the carousel, saves the settings and posts a change event, all before the wallpaper
 * is applied. The schedule-start report in TriggerWallpaperSetDesktop depends on a wallpaper's
 * CreateTime being above zero, and it clears that value after reporting.
 */
using System.Diagnostics;
using Serilog;
using Common.Consts;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using WallpaperRender.Services;
using WallpaperRender.Models;
using ElbeLix.Services;
using Common.UI.Events;
using Common.Extensions;
using Common.Display;
using System.Collections.Generic;
using Common.Helpers;
using Common.Services;
using Common.Utils;
using WallpaperRender.Interface;
using Common.Interface;

namespace ElbeLix.Rpc;

public partial class WallpaperRpcService : IWallpaperRpcService
{
    public async Task<SetWallpaperResp> SetWallpaperPreview(
        string token,
        string id,
        WallpaperType type,
        string filePath,
        int previewCountDown,
        Dictionary<string, object> extraInfo,
        bool? native = null
    )
    {
        // The token is checked before anything changes, so a rejected call leaves the carousel,
        // the settings and the running wallpapers as they were.
        if (!WallpaperHelper.DecryptToken(token))
        {
            Log.Error("[Rpc] Token 无效: {id} type={type} filePath={filePath}", id, type, filePath);
            // A rejection is signalled by Success false and Format Unknown. ErrCode is not set
            // here, so callers should test Success.
            return new SetWallpaperResp
            {
                ApplyedWallpaper = new ApplyedInformation
                {
                    ApplyedId = id,
                    Format = WallpaperType.Unknown,
                    WallpaperDir = null
                },
                Success = false,
            };
        }

        // 暂停轮播服务
        var carouselService = App.GetService<WallpaperCarouselService>();
        // The carousel stops before the new wallpaper is built. Whether it must resume later is
        // passed to the wallpaper service.
        carouselService.StopForRestore();
        App.GetService<IWallpaperService>().SetNeedRestoreCarousel(carouselService.NeedRestore());

        
        Log.Debug("[Rpc] SetWallpaperPreview开始执行：{id} type={type} filePath={filePath}",  id, type, filePath);
        // native chooses the mode. Null builds a preview item, and any value builds a ready item.
        // For example, native false gives IsPreview false and IsNativeWallpaper false, and the set
        // call below is used. Missing extra keys, or a null extraInfo, give retry false, an empty
        // resolution and encryptKey, and a null game id and name.
        var wallpaperModel = new WallpaperModel(new WallpaperInfoModel { Type = type, Id = id,
            Retry = extraInfo != null && extraInfo.ContainsKey("retry") ? extraInfo["retry"].SafeBool(false) : false,
            Resolution = extraInfo != null && extraInfo.ContainsKey("resolution") ? extraInfo["resolution"].SafeString() : "" },
            native == null ? LibraryItemType.Preview : LibraryItemType.ready)
        {
            FilePath = filePath,
            IsPreview = native == null,
            IsNativeWallpaper = native == true,
            PreviewCountDown = previewCountDown,
            EncryptKey = extraInfo != null && extraInfo.ContainsKey("encryptKey") ? extraInfo["encryptKey"].SafeString() : "",
            GameId = extraInfo != null && extraInfo.TryGetValue("gameId", out var gidObj) ? (gidObj?.SafeString()) : null,
            GameName = extraInfo != null && extraInfo.TryGetValue("gameName", out var gnmObj) ? (gnmObj?.SafeString()) : null
        };

        // 保存
        App.GetService<IUserSettingsService>().Save();

        // 触发事件
        App.GetService<EventBusService>().PostEvent(new WallpaperChangeEvent(true));

        var selectDisplay = App.GetService<IUserSettingsService>().Settings.SelectedDisplay;
        // This uses the same null test as the model, so a preview model always goes to the preview
        // call and a ready model to the set call, both on the selected display.
        int errCode = native == null
            ? await App.GetService<IWallpaperService>().SetWallpaperPreviewAsync(wallpaperModel, selectDisplay, true)
            : await App.GetService<IWallpaperService>().SetWallpaperAsync(wallpaperModel, selectDisplay, true);
        Log.Debug("[Rpc] SetWallpaperPreview执行结束：{id} type={type} filePath={filePath}",  id, type, filePath);

        // Success is true only for error code 0. The code itself is passed on so callers can tell
        // failures apart.
        return new SetWallpaperResp
        {
            ApplyedWallpaper = new ApplyedInformation
            {
                ApplyedId = wallpaperModel.WallpaperInfo.Id,
                Window = wallpaperModel.WallpaperInfo.Title,
                Format = wallpaperModel.WallpaperInfo.Type,
                WallpaperDir = GetWallpaperDirectory(wallpaperModel.FilePath)
            },
            Success = errCode == 0,
            ErrCode = errCode
        };
    }

    public async Task<WallpaperPausedStatus> GetWallpaperPaused(ApplyedInformation key)
    {
        WallpaperPausedStatus result = new();
        // A null key, or a key that matches no wallpaper, returns the default status.
        if (key is null)
            return result;

        Log.Debug("[Rpc] 查询壁纸状态 {id}, {window}",  key.ApplyedId, key.Window);

        var wallpaperService = App.GetService<IWallpaperService>();
        IWallpaper? willcloseWallpaperItem = null;
        var wallpapers = new List<IWallpaper>(wallpaperService.Wallpapers);
        foreach (var item in wallpapers)
        {
            if (item.Model.WallpaperInfo.Id == key.ApplyedId)
            {
                // An empty window matches the first wallpaper with this id, and a given window
                // must equal its title.
                if (key.Window.IsNullOrEmpty() || key.Window == item.Model.WallpaperInfo.Title)
                {
                    willcloseWallpaperItem = item;
                    break;
                }
            }
        }

        if (willcloseWallpaperItem is not null)
        {
            result.IsPausedByImageMode = willcloseWallpaperItem.IsPausedByImageMode;
            result.IsPaused = willcloseWallpaperItem.IsPaused;
        }
        Log.Debug("[Rpc] 查询壁纸状态 {id}, {window}, 结果{result}", key.ApplyedId, key.Window, result.JsonStringify());
        return result;
    }




    public async Task TriggerWallpaperSetDesktop(string title, string userFriendWindowInfo)
    {
        // The show status of the wallpapers is refreshed before the search.
        await App.GetService<IWallpaperService>().CheckWallpapersShowStatus(false);
        var dirPath = DirectoryHelper.CurrentPath();
        var hasChangeStatus = false;
        foreach (var item in App.GetService<IWallpaperService>().Wallpapers)
        {
            // The match here is by title only, not by id. Only a non-preview match is set as the
            // desktop picture.
            if (item.Model.WallpaperInfo.Title == title)
            {
                if (!item.Model.IsPreview)
                {
                    await App.GetService<IWallpaperService>()
                        .SetDesktopPictureOrLockscreen(item);
                }

                // A CreateTime above zero means the start has not been reported yet. Resetting it
                // to 0 after tracking limits the report to once per wallpaper. A match whose
                // CreateTime is 0 does not end the loop, so a later wallpaper with the same title
                // can still be reported.
                if (item.CreateTime > 0)
                {
                    var wallpaperPath = item.Model.FilePath;
                    Log.Information("[Rpc] 结束设置桌面 {userFriendWindowInfo}", userFriendWindowInfo);
                    // span is derived from CreateTime. driveType tests the program folder, and
                    // fileDrivedType tests the wallpaper file.
                    var dict1 = new Dictionary<string, object>
                    {
                        { "windowName", userFriendWindowInfo },
                        { "span", TimeUtils.GetSpan(item.CreateTime) },
                        { "type", item.Model.WallpaperInfo.Type.FormatStr() },
                        { "driveType", WallpaperHelper.IsSSD(dirPath) },
                        { "fileDrivedType", WallpaperHelper.IsSSD(wallpaperPath) },
                        { "engineStartMode", App.GetService<WallpaperPlayerService>().CurrentEngineStartMode() }
                    };
                    App.GetService<SensorsReporter>().Track("schedule_start", dict1);
                    item.CreateTime = 0;
                    hasChangeStatus = true;
                    break;
                }
            }
        }

        // 因为切换时，会有先设置下一个，再关闭上一个的逻辑，所以有可能一下切走的就不是
        // IWallpaperService.Wallpapers 里面的内容，而是 WallpaperSetting 里面的内容
        if (!hasChangeStatus &&
            App.GetService<IWallpaperService>().WallpaperSetting is not null)
        {
            // This fallback only sends the report and does not set a desktop picture. Its event
            // adds the startUpActiveApply field.
            var current = App.GetService<IWallpaperService>().WallpaperSetting;
            if (current.Model.WallpaperInfo.Title == title && current.CreateTime > 0)
            {
                var wallpaperPath = current.Model.FilePath;
                Log.Information("[Rpc] 结束设置桌面 {userFriendWindowInfo}", userFriendWindowInfo);
                var dict = new Dictionary<string, object>
                {
                    { "windowName", userFriendWindowInfo },
                    { "span", TimeUtils.GetSpan(current.CreateTime) },
                    { "type", current.Model.WallpaperInfo.Type.FormatStr() },
                    { "driveType", WallpaperHelper.IsSSD(dirPath) },
                    { "fileDrivedType", WallpaperHelper.IsSSD(wallpaperPath) },
                    { "startUpActiveApply", CommonConst.DesktopViewActiveApply },
                    { "engineStartMode", App.GetService<WallpaperPlayerService>().CurrentEngineStartMode() }
                };
                App.GetService<SensorsReporter>().Track("schedule_start", dict);
                current.CreateTime = 0;
            }
        }
    }

    public async Task ActiveApply(ApplyedInformation applyedInformation)
    {
        Log.Debug("[Rpc] 激活应用壁纸 {id}, {window}",  applyedInformation.ApplyedId, applyedInformation.Window);
        var wallpaperService = App.GetService<IWallpaperService>();
        List<IWallpaper> activeWallpaperItems = new();
        var wallpapers = new List<IWallpaper>(wallpaperService.Wallpapers);
        foreach (var item in wallpapers)
        {
            // Only the id is compared, and the window is used only in the logs.
            if (item.Model.WallpaperInfo.Id == applyedInformation.ApplyedId)
            {
                activeWallpaperItems.Add(item);
            }
        }
            
        foreach (var item in activeWallpaperItems)
        {
            // Each match is assigned in turn, so after the loop ActivedWallpaper holds the last
            // matching wallpaper. With no match it is left unchanged.
            wallpaperService.ActivedWallpaper = item;
        }
            
        Log.Debug("[Rpc] 激活应用壁纸结束 {id}, {window}",  applyedInformation.ApplyedId, applyedInformation.Window);
    }

    public async Task ConfigureScreenSaverInfo(WallpaperType type, string filePath)
    {
        App.GetService<IWallpaperService>();
        // The screensaver model carries only a type and a path, with no id, and is built as a
        // preview item.
        var wallpaperModel = new WallpaperModel(new WallpaperInfoModel { Type = type },
            LibraryItemType.Preview)
        {
            FilePath = filePath,
        };

        // 绑定 & 保存
        App.GetService<IUserSettingsService>().Settings.ScreensaverWallpaperLayout =
            new WallpaperLayoutModel(App.GetService< IUserSettingsService>().Settings.SelectedDisplay, wallpaperModel);
        // The layout is bound to the selected display and saved before the first-run check, so it
        // is stored whether or not configuration runs.
        App.GetService<IUserSettingsService>().Save();

        // 第一次启动，由壁纸调用生成
        if (!App.GetService<IUserBehaviorReader>().HasTriggeredScreenSaverConfigure)
        {
            // ConfigureScreenSaver runs only while the behaviour reader reports that screensaver
            // configuration has not yet been triggered.
            await ConfigureScreenSaver();
        }
    }
}
