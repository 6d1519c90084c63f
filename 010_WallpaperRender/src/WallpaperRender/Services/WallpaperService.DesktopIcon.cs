/*
 * Restores wallpapers onto monitors after a display change and keeps `_wallpaperLayoutModels` as a
 * list of layouts still waiting to be shown. `RestoreWallpaperAsync` picks a path from the user's
 * arrangement setting. In expand mode it moves primary-screen wallpapers onto the current primary
 * monitor, closes the wallpapers running there and passes the primary layouts to
 * `EnableAllDesktopIcon`. `EnableAllDesktopIcon`, `EnableDesktopIcon` and
 * `EnablePrimaryscreenDesktopIcon` look displays up by device name and call `SetWallpaperAsync`,
 * where 0 means success; each of them trims the pending list or adds to it.
 * `RestoreWallpaperWithDiagnosticsAsync` sets a diagnostic context around the core restore.
 */
using Common;
using Common.Consts;
using Common.Display;
using Common.Interface;
using Newtonsoft.Json;
using Serilog;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Wallpapers;
using Screen = System.Windows.Forms.Screen;

namespace WallpaperRender.Services;

/// <summary>
///     壁纸框架服务
/// </summary>
public partial class WallpaperService : IWallpaperService, IDisposable
{
    /// <summary>
    /// Every exception is logged and swallowed, so callers never see a failure from this method;
    /// arrangements other than expand and duplicate do nothing.
    /// </summary>
    public async Task RestoreWallpaperAsync()
    {
        try
        {
            Log.Information("Start RestoreWallpaperAsync.");
            var wallpapers = Wallpapers;
            switch (_userSettingService.Settings.WallpaperArrangement)
            {
                case WallpaperArrangement.expand:
                {
                    // Starts from every layout whose wallpaper is marked primary-screen; entries
                    // aimed at the same display are replaced below, so each display is passed once
                    // to `EnableAllDesktopIcon`.
                    var primaryscreenLayout = _wallpaperLayoutModels.FindAll(t => t.Wallpaper.IsPrimaryScreenWallpaper);
                    var screens = _displayService.DisplayMonitors.ToArray();
                    // Iterates a snapshot because the inner loop removes from and adds to
                    // `_wallpaperLayoutModels`, which would break enumeration of the live list.
                    foreach (var layoutModel in _wallpaperLayoutModels.ToList())
                    {
                        if (!layoutModel.Wallpaper.IsPrimaryScreenWallpaper) continue;
                        foreach (var screen in screens)
                        {
                            if (!screen.IsPrimary) continue;
                            // Running primary-screen wallpapers already on the primary device;
                            // they are closed below and replaced by a pending layout.
                            var needRemove = wallpapers.FindAll(t =>
                                t.IsPrimaryScreen && t.ScreenDeviceName.Equals(screen.DeviceName));
                            Log.Warning("change {0} to new primary {1}", layoutModel.Display.DeviceId, screen.DeviceId);
                            // Re-targets the layout to the current primary monitor; the cast
                            // requires the monitor objects to be `DisplayMonitor` instances.
                            layoutModel.Display = (DisplayMonitor)screen;
                            // Drops any layout already aimed at this display before adding, so the
                            // display keeps only the re-targeted layout.
                            primaryscreenLayout.RemoveAll(t => t.Display.Equals(layoutModel.Display));
                            primaryscreenLayout.Add(layoutModel);
                            foreach (var wallpaper in needRemove)
                            {
                                try
                                {
                                    // Replaces whatever is pending for that device with a layout
                                    // built from the closing wallpaper's own screen and model; a
                                    // failure here is only logged and the wallpaper is still
                                    // closed.
                                    _wallpaperLayoutModels.RemoveAll(t =>
                                        t.Display.DeviceName.Equals(wallpaper.ScreenDeviceName));
                                    _wallpaperLayoutModels.Add(new WallpaperLayoutModel((DisplayMonitor)wallpaper.Screen,
                                        (WallpaperModel)wallpaper.Model));
                                    Log.Information("expand RestoreWallpaperAsync success.{0},{1}",
                                        wallpaper.Model?.WallpaperInfo?.Title, wallpaper.Screen?.DeviceName);
                                }
                                catch (Exception ex)
                                {
                                    Log.Warning(ex, "expand RestoreWallpaperAsync.Init error");
                                }

                                await wallpaper.Close();
                            }

                            // Takes the closed wallpapers out of the local list so they are not
                            // matched and closed again for a later layout.
                            wallpapers.RemoveAll(t => needRemove.Contains(t));
                        }
                    }

                    // Its response is not used here.
                    EnableAllDesktopIcon(primaryscreenLayout);
                    break;
                }
                case WallpaperArrangement.duplicate:
                    Log.Information(
                        $"WallpaperService.RestoreWallpaperAsync.primary only {_displayService.DisplayMonitors.Count}.{_wallpaperLayoutModels.Count}");
                    EnableDesktopIcon();
                    break;
            }
        }
        catch (Exception ex)
        {
            Log.Error("Exception On RestoreWallpaperAsync" + ex);
        }
    }


    /// <summary>
    /// Does nothing when there are no monitors or nothing is pending. It takes the pending layout
    /// on the primary monitor, falling back to the first pending layout, and shows its wallpaper on
    /// the primary monitor.
    /// </summary>
    private async Task EnablePrimaryscreenDesktopIcon()
    {
        try
        {
            if (_displayService.DisplayMonitors.Count <= 0 || _wallpaperLayoutModels.Count <= 0) return;
            var primaryscreen = _displayService.PrimaryDisplayMonitor;
            var layoutModels = _wallpaperLayoutModels.FirstOrDefault(
                t => t.Display.DeviceName.Equals(primaryscreen.DeviceName), _wallpaperLayoutModels[0]);
            if (primaryscreen == null || layoutModels == null) return;

            Log.Information("Primaryscreen Wallpaper Show DesktopIcon" + primaryscreen.DisplayName + "," +
                            _wallpaperLayoutModels[0].Wallpaper.FilePath);
            var i = await SetWallpaperAsync(layoutModels.Wallpaper, primaryscreen, false, true, false, false);
            // A result of 0 empties the whole pending list, not just the entry that was shown.
            if (i == 0)
            {
                _wallpaperLayoutModels.Clear();
                Log.Information("Primaryscreen Wallpaper Show DesktopIcon.Success");
            }
            else
            {
                Log.Information("EnablePrimaryscreenDesktopIcon error,{0}", i);
            }
        }
        catch (Exception e)
        {
            Log.Error("EnablePrimaryscreenDesktopIcon" + e);
        }
    }

    /// <summary>
    /// Tries each layout on its display as currently known by device name. A missing display queues
    /// the layout; a nonzero result is recorded in the response but the loop goes on; a 0 removes
    /// the layout from the pending list. Example: two layouts returning 0 and 7 give a response
    /// with one wallpaper and `Sucecss` false.
    /// </summary>
    private async Task<RestoreWallpaperResp> EnableAllDesktopIcon(List<IWallpaperLayoutModel> primaryscreenLayout)
    {
        try
        {
            // Loops over a copy so the caller's list can change without breaking enumeration.
            var primaryscreenLayoutModels = new List<IWallpaperLayoutModel>(primaryscreenLayout);
            var resp = new RestoreWallpaperResp { Sucecss = true };

            foreach (var layoutModel in primaryscreenLayoutModels)
            {
                var wallpaperModel = layoutModel.Wallpaper;
                var m_display = _displayService.DisplayMonitors.FirstOrDefault(t =>
                    t.DeviceName.Equals(layoutModel.Display.DeviceName));
                if (m_display == null)
                {
                    Log.Information("Show DesktopIcon Wait  Display Service." + layoutModel.Wallpaper.FilePath + "," +
                                    layoutModel.Display.DeviceName);
                    // A layout already pending is skipped; otherwise a fresh
                    // `WallpaperLayoutModel` with the same display and wallpaper is queued.
                    if (_wallpaperLayoutModels.Contains(layoutModel)) continue;
                    Log.Information("添加恢复列表" + layoutModel.Wallpaper.FilePath + "," +
                                    layoutModel.Display.DeviceName);
                    _wallpaperLayoutModels.Add(new WallpaperLayoutModel(layoutModel.Display, layoutModel.Wallpaper));
                    continue;
                }

                Log.Information("Show DesktopIcon Found Display Service." + wallpaperModel.Title + "," +
                                wallpaperModel.WallpaperInfoFolderPath);
                var i = await SetWallpaperAsync(wallpaperModel, m_display, false, true, false, false);
                if (i != 0)
                {
                    resp.Wallpapers.Add((WallpaperLayoutModel)layoutModel);
                    resp.ErrMsg = "Restore wallpaper failed";
                    resp.Sucecss = false;
                    Log.Information("Restore wallpaper failed on {0}", layoutModel.Display?.DeviceName);
                }
                else
                {
                    _wallpaperLayoutModels.Remove(layoutModel);
                    Log.Information("Restore wallpaper success on {0}", layoutModel.Display?.DeviceName);
                }
            }

            return resp;
        }
        catch (Exception e)
        {
            Log.Error(e, "main logic error.");
            return new RestoreWallpaperResp { Sucecss = false, ErrMsg = e.Message };
        }
    }

    /// <summary>
    /// Copies the retry flag into each attempted wallpaper's `WallpaperInfo` before calling
    /// `SetWallpaperAsync`. `ErrCode` in the response ends up holding the last nonzero code or
    /// marker set.
    /// </summary>
    private async Task<RestoreWallpaperResp> EnableDesktopIcon(List<IWallpaperLayoutModel> layoutModels, bool retry)
    {
        var resp = new RestoreWallpaperResp { Sucecss = true };
        try
        {
            var wallpaperLayoutModels = new List<IWallpaperLayoutModel>(layoutModels);
            var errorCodes = new List<int>();

            var resultAllWallpaper = new List<WallpaperLayoutModel>();
            var resultFailedWallpaper = new List<WallpaperLayoutModel>();
            
            // One pass sets both flags; together they select the fallback that shows a single
            // primary-screen wallpaper.
            var haveDisconnectDisplay = false;
            var havePrimaryDisplay = false;
            foreach (var layoutModel in wallpaperLayoutModels)
            {
                var m_display = _displayService.DisplayMonitors.FirstOrDefault(t =>
                    t.DeviceName.Equals(layoutModel.Display.DeviceName));
                if (m_display == null)
                {
                    haveDisconnectDisplay = true;
                }

                if (layoutModel.Wallpaper.IsPrimaryScreenWallpaper)
                {
                    havePrimaryDisplay = true;
                }
            }

            // When some display is gone and a primary-screen wallpaper exists, only the first
            // primary-screen layout is shown, on the current primary monitor; the other layouts
            // are neither shown nor queued.
            if (haveDisconnectDisplay && havePrimaryDisplay)
            {
                foreach (var layoutModel in wallpaperLayoutModels)
                {
                    if (!layoutModel.Wallpaper.IsPrimaryScreenWallpaper) continue;
                    var toFsOptions = layoutModel.Wallpaper;
                    var m_primaryscreen = _displayService.PrimaryDisplayMonitor;
                    toFsOptions.WallpaperInfo.Retry = retry;
                    var i = await SetWallpaperAsync(toFsOptions, m_primaryscreen, false, true, false, true);
                    errorCodes.Add(i);
                    // `errorCodes` and `resultAllWallpaper` are always appended together, so index
                    // i in one matches index i in the other in the checks below.
                    resultAllWallpaper.Add((WallpaperLayoutModel)layoutModel);
                    if (i != 0)
                    {
                        resp.ErrCode = i;
                    }

                    break;
                }
            }
            else
            {
                foreach (var layoutModel in wallpaperLayoutModels)
                {
                    var m_display = _displayService.DisplayMonitors.FirstOrDefault(
                        t => t.DeviceName.Equals(layoutModel.Display.DeviceName));
                    var wallpaperModel = layoutModel.Wallpaper;
                    // A missing display is queued once with `ErrCode` 20127 and `Sucecss` false;
                    // no error code is recorded for it, so it takes no part in the error count
                    // below.
                    if (m_display == null)
                    {
                        Log.Information("Show DesktopIcon Wait  Display Service." + layoutModel.Wallpaper.FilePath +
                                        "," + layoutModel.Display.DeviceName);
                        if (!_wallpaperLayoutModels.Contains(layoutModel))
                        {
                            Log.Information("添加恢复列表" + layoutModel.Wallpaper.FilePath + "," +
                                            layoutModel.Display.DeviceName);
                            resp.Sucecss = false;
                            resp.ErrCode = 20127;
                            layoutModel.Wallpaper.WallpaperInfo.Retry = retry;
                            _wallpaperLayoutModels.Add(new WallpaperLayoutModel(layoutModel.Display,
                                layoutModel.Wallpaper));
                        }
                    }
                    else
                    {
                        Log.Information("Show DesktopIcon Found Display Service." + wallpaperModel.Title + "," +
                                        wallpaperModel.WallpaperInfoFolderPath);
                        wallpaperModel.WallpaperInfo.Retry = retry;
                        var i = await SetWallpaperAsync(wallpaperModel, m_display, false, true, false, true);
                        errorCodes.Add(i);
                        resultAllWallpaper.Add((WallpaperLayoutModel)layoutModel);
                        if (i != 0) resp.ErrCode = i;
                    }
                }
            }

            // `haveError` stays true only when every attempt returned nonzero, since a single 0
            // clears it, and it is false when nothing was attempted. Example: codes [0, 5] give
            // false, yet the second layout still gets `FailErrorCode` 5 and goes to
            // `resultFailedWallpaper`; codes [3, 5] give true.
            var haveError = true;
            if (errorCodes.Count <= 0)
                haveError = false;
            else
                for (var i = 0; i < errorCodes.Count; i++)
                    if (errorCodes[i] == 0)
                        haveError = false;
                    else
                    {
                        resultAllWallpaper[i].Wallpaper.FailErrorCode = errorCodes[i];
                        resultFailedWallpaper.Add(resultAllWallpaper[i]);
                    }

            // Failed layouts, after `FilterLayouts`, are queued in both branches; only the
            // all-failed case also lists them in `resp.Wallpapers` and sets `Sucecss` false.
            if (haveError)
            {
                resp.Sucecss = false;
                var failedModify = FilterLayouts(resultFailedWallpaper);
                resp.Wallpapers.AddRange(failedModify);
                _wallpaperLayoutModels.AddRange(failedModify);
            }
            else
            {
                // This runs whenever `haveError` is false, including when every layout was queued
                // for a missing display, so in that case `Sucecss` ends true while `ErrCode` may
                // still carry 20127.
                resp.Sucecss = true;
                _wallpaperLayoutModels.AddRange(FilterLayouts(resultFailedWallpaper));
            }

            //重置壁纸启用状态及回复失败次数
            for (var i = 0; i < errorCodes.Count; i++)
                if (errorCodes[i] == 0)
                {
                    // Successful layouts have their fail counter and stored error code reset;
                    // failed ones keep the code set above.
                    resultAllWallpaper[i].RestoreFailCount = 0;
                    resultAllWallpaper[i].Wallpaper.FailErrorCode = 0;
                }

            // Status is saved only when at least one `SetWallpaperAsync` call was made.
            if (errorCodes.Count > 0)
            {
                SaveRestoreStatus();
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "main logic error.");
            resp.Sucecss = false;
            // 20128 marks an exception caught in this method; the message and code are combined
            // into `ErrMsg`.
            resp.ErrCode = 20128;
            resp.ErrMsg = $"{e.Message}-code:{resp.ErrCode}";
        }

        return resp;
    }

    /// <summary>
    /// Makes `diagnostics` the current context for the core restore and puts the previous value
    /// back in finally, even when the core call throws, so an outer caller's context survives
    /// nested use.
    /// </summary>
    private async Task<RestoreWallpaperResp> RestoreWallpaperWithDiagnosticsAsync(bool retry,
        WallpaperRestoreDiagnosticContext diagnostics)
    {
        var previousDiagnostics = _restoreDiagnosticContext.Value;
        _restoreDiagnosticContext.Value = diagnostics;
        try
        {
            return await RestoreWallpaperCoreAsync(retry, diagnostics);
        }
        finally
        {
            _restoreDiagnosticContext.Value = previousDiagnostics;
        }
    }
}
