/*
 * Restores the saved wallpaper layouts and closes the running wallpapers back into the layout
 * list. RestoreWallpaperAsync asks NeedRestoreWallpaper whether a restore is due, then branches on
 * the saved WallpaperArrangement. In the 独立, 异步 and 复制 modes only the first saved layout is
 * applied, on the primary monitor, while 平铺 hands the whole list to TestSet. Failed layouts
 * returned in the response are queued into _wallpaperLayoutModels, and telemetry is skipped when
 * no restore is needed or the attempt is abandoned. CloseWallpaperAsync records each non-preview
 * wallpaper into WallpaperLayout before closing it, then raises AfterCloseWallpaper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Consts;
using Common.Display;
using Common.Models;
using Serilog;
using WallpaperRender.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Services
{
    public partial class WallpaperService : IWallpaperService, IDisposable
    {
        /// <summary>
        /// 检查恢复工作壁紙
        /// </summary>
        /// <returns></returns>
        public async Task<RestoreWallpaperResp> RestoreWallpaperAsync(WallpaperRestoreDiagnosticContext diagnosticContext, bool exclusivePanelPreviewRetry = false)
        {
            // The response starts as a success, so an empty layout list or an arrangement matched
            // by neither branch ends as success with ErrCode left at its default.
            RestoreWallpaperResp restoreWallpaperResp = new RestoreWallpaperResp();
            restoreWallpaperResp.Sucecss = true;
            bool restoreIncludesPredicatedReverting = false;
            IWallpaperModel firstRestoreWallpaperModel = null;
            int firstRestoreFailErrorCode = 0;
            try
            {
                bool isupdating = false;
                if (NeedRestoreWallpaper(out isupdating, diagnosticContext))//需要恢复壁纸
                {
                    List<IWallpaperLayoutModel> wallpaperLayouts = this._userSettingService.WallpaperLayout;
                    IWallpaperLayoutModel firstRestoreLayout = wallpaperLayouts.FirstOrDefault();
                    firstRestoreWallpaperModel = firstRestoreLayout?.Wallpaper;
                    // Captured before the attempt because a successful restore resets
                    // FailErrorCode to 0, and telemetry must report the code from the earlier
                    // failure.
                    firstRestoreFailErrorCode = firstRestoreLayout?.Wallpaper?.FailErrorCode ?? 0;
                    restoreIncludesPredicatedReverting = wallpaperLayouts.Any(layout => layout.PredicateReverting);
                    if (this._userSettingService.Settings.WallpaperArrangement == WallpaperArrangement.独立 ||
                        this._userSettingService.Settings.WallpaperArrangement == WallpaperArrangement.异步 ||
                        this._userSettingService.Settings.WallpaperArrangement == WallpaperArrangement.复制)
                    {
                        if (wallpaperLayouts.Count > 0)
                        {
                            IWallpaperLayoutModel wallpaperLayout = wallpaperLayouts[0]; //默认设置壁纸
                            // Once RestoreFailCount reaches 5 the layout is cleared and the method
                            // returns at once with Sucecss true and ErrCode 20127, so neither the
                            // queueing nor the telemetry below runs.
                            if (wallpaperLayout.RestoreFailCount >= 5)//达到了最大恢复壁纸次数，就清空跳过处理
                            {
                                Clear(wallpaperLayout);
                                Log.Warning(Resources.LogMessages.KT(), wallpaperLayout.Display?.DeviceName, 5, wallpaperLayout.Wallpaper?.FilePath);

                                restoreWallpaperResp.Sucecss = true;
                                restoreWallpaperResp.ErrCode = 20127;
                                return restoreWallpaperResp;
                            }

                            Log.Information(Resources.LogMessages.Kt());
                            // The retry flag goes onto the wallpaper info rather than into the
                            // call, so SetWallpaperAsync reads it from the model.
                            wallpaperLayouts[0].Wallpaper.WallpaperInfo.Retry = exclusivePanelPreviewRetry;
                            // Only the first layout is restored in these arrangement modes, and
                            // always on the primary monitor, whatever display it was saved for
                            // (a copy is set on every display from there).
                            int restoreWallpaperResult = await SetWallpaperAsync(wallpaperLayouts[0].Wallpaper, _displayService.PrimaryDisplayMonitor, false, true, false, true);

                            // A result of 0 means success; any other value is used directly as the
                            // error code.
                            restoreWallpaperResp.ErrCode = restoreWallpaperResult;
                            restoreWallpaperResp.Sucecss = restoreWallpaperResult == 0;

                            if (restoreWallpaperResult == 0)
                            {
                                // Counters are reset and settings persisted only on success; a
                                // failure leaves RestoreFailCount unchanged here.
                                wallpaperLayout.RestoreFailCount = 0;
                                wallpaperLayout.Wallpaper.FailErrorCode = 0;
                                SettingSave();
                            }
                            else
                            {
                                // The failed layout is put into the response so that the failure
                                // block below queues it into _wallpaperLayoutModels.
                                wallpaperLayout.Wallpaper.FailErrorCode = restoreWallpaperResult;
                                restoreWallpaperResp.Wallpapers.AddRange(
                                    ConvertWallpaperLayoutsTo(new List<WallpaperLayoutModel>() { (WallpaperLayoutModel)wallpaperLayout }
                                    ));
                            }

                            wallpaperLayout = null;
                        }
                    }
                    else if (this._userSettingService.Settings.WallpaperArrangement == WallpaperArrangement.平铺)
                    {
                        Log.Information(Resources.LogMessages.KU());

                        var resp = await TestSet(wallpaperLayouts, exclusivePanelPreviewRetry);
                        // TestSet's response replaces this one entirely, including its Sucecss,
                        // ErrCode and Wallpapers list.
                        restoreWallpaperResp = resp;
                    }
                }
                else
                {
                    // Nothing needs restoring, so the method returns a fresh success without
                    // logging the outcome or sending telemetry.
                    return new RestoreWallpaperResp() { Sucecss = true };
                }


            }
            catch (System.Exception e)
            {
                // Any exception becomes failure code 20128 with the exception message; the
                // first-layout values captured before the throw still feed the telemetry below.
                Log.Error(Resources.LogMessages.Ku() + $"{e}");
                restoreWallpaperResp.Sucecss = false;
                restoreWallpaperResp.ErrCode = 20128;
                restoreWallpaperResp.ErrMsg = e.Message;
            }

            // A failed result other than 20127 queues its failed layouts; in the 独立, 异步 and 复制
            // branch that is at most the one layout added above.
            if (!restoreWallpaperResp.Sucecss && restoreWallpaperResp.ErrCode != 20127)
            {
                Log.Error(Resources.LogMessages.KV(), restoreWallpaperResp.ErrCode);

                try
                {
                    // Counts only layouts newly added to _wallpaperLayoutModels; ones already
                    // queued are not added twice.
                    int clearcount = 0;
                    foreach (var item in restoreWallpaperResp.Wallpapers)
                    {
                        if (!this._wallpaperLayoutModels.Any(x => x == item))
                        {
                            this._wallpaperLayoutModels.Add(item);
                            clearcount++;
                        }

                    }
                    Log.Information(Resources.LogMessages.Kv(), clearcount);

                }
                catch (Exception e)
                {
                    Log.Warning(e, Resources.LogMessages.KW());
                }
            }
            else
            {
                // Reached on success, and on a failed response whose code is 20127.
                Log.Error(Resources.LogMessages.Kw(), restoreWallpaperResp.ErrCode);
            }

            // 20127 marks an abandoned restore and sends no telemetry; for example a TestSet
            // response with ErrCode 20127 also skips both reports.
            if (restoreWallpaperResp.ErrCode != 20127)
            {
                if (restoreWallpaperResp.Sucecss)
                {
                    // The detail text ends with whether any saved layout had PredicateReverting
                    // set.
                    ReportRestoreTelemetry(
                        ErrorCode.RestoreWallpaperSuccess,
                        firstRestoreWallpaperModel,
                        firstRestoreFailErrorCode,
                        $"{Resources.LogMessages.KX()}{restoreIncludesPredicatedReverting}");
                }
                else
                {
                    ReportRestoreTelemetry(
                        ErrorCode.RestoreWallpaperFail,
                        firstRestoreWallpaperModel,
                        firstRestoreFailErrorCode,
                        $"{Resources.LogMessages.Kx()}{restoreWallpaperResp.ErrCode}{Resources.LogMessages.KY()}{restoreIncludesPredicatedReverting}");
                }
            }
            return restoreWallpaperResp;
        }

        /// <summary>
        /// 关闭当前壁纸
        /// </summary>
        public async Task CloseWallpaperAsync()
        {
            try
            {
                Log.Information(Resources.LogMessages.Ky());

                // This is the same list object as _wallpapers, not a copy.
                List<IWallpaper> items = this._wallpapers;

                foreach (var item in items)
                {
                    if (!item.Model.IsPreview)
                    {
                        // Preview wallpapers are closed but never added to WallpaperLayout.
                        this.WallpaperLayout.Add(new WallpaperLayoutModel((DisplayMonitor)item.Screen, (WallpaperModel)item.Model));
                    }
                    // Each wallpaper is closed in sequence; if one throws, the rest stay open and
                    // are not removed from _wallpapers.
                    await item.Close();
                }
                // Since items is the same list as _wallpapers, every entry matches and the list is
                // emptied; removal waits until after the loop because changing a List during
                // foreach throws.
                this._wallpapers.RemoveAll(x => items.Contains(x));
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }
            finally
            {
                // Raised in finally, so listeners are notified even when a close threw and some
                // wallpapers stayed open.
                this.AfterCloseWallpaper?.Invoke(this, EventArgs.Empty);
            }


        }
    }
}
