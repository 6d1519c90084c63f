/*
 * Switches the desktop wallpaper to one model and can copy a shown scene to the lock screen. The
 * public overload records the restore flag on the model and hands off to the private overload.
 * That overload returns WindowChangingWallpaper when IsBusy() is true; otherwise it holds
 * _changeWallpaperSemaphore, checks the encryption key and the file path, closes the current
 * wallpapers and builds new windows through _wallpaperFactory as the user's WallpaperArrangement
 * requires. Failures become ErrorCode values and WallpaperError events, and 0 means success. A
 * successful change that is not a preview then reports ChangeWallpaperFinished and saves the
 * monitor and model as the layout.
 */
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Serilog;
using System;
using System.IO;
using System.Threading.Tasks;
using WallpaperRender.Exceptions;
using WallpaperRender.Factories;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Wallpapers;

namespace WallpaperRender.Services
{
    /// <summary>
    /// 壁纸显示服务
    /// </summary>
    public partial class WallpaperService : IWallpaperService, IDisposable
    {
        /// <summary>
        /// 更换壁纸
        /// </summary>
        /// <param name="model"></param>
        /// <param name="monitor"></param>
        /// <param name="ignoreGlobal"></param>
        /// <param name="ignoreO"></param>
        /// <param name="rstor"></param>
        /// <param name="isRestore">是否恢复壁纸</param>
        /// <returns></returns>
        public async Task<int> ChangeWallpaper(IWallpaperModel model, IDisplayMonitor monitor, bool ignoreGlobal = false, bool ignoreO = false, bool rstor = false, bool isRestore = false)
        {
            // The flag is stored on the model rather than passed on, so the private overload and
            // its encryption check read it from model.IsRestore.
            model.IsRestore = isRestore;
            return await ChangeWallpaper(model, monitor, ignoreGlobal, ignoreO, rstor);
        }

        /// <summary>
        /// 更换壁纸
        /// </summary>
        /// <param name="model"></param>
        /// <param name="monitor"></param>
        /// <param name="ignoreG">是否忽略合并多屏壁纸设置</param>
        /// <param name="ignoreO">是否忽略吧当前壁纸设为上一次壁纸</param>
        /// <param name="rstor">是否是重载的应用</param>
        /// <returns></returns>
        private async Task<int> ChangeWallpaper(
            IWallpaperModel model,
            IDisplayMonitor? monitor,
            bool ignoreG,
            bool ignoreO,
            bool rstor)
        {
            // Result of the whole change: 0 for success, otherwise an ErrorCode value or a nonzero
            // code from the wallpaper window. The finally block also reads it to decide whether to
            // launch the music player.
            int hResult = 0;

            // Checked before waiting on the semaphore, so a busy service returns at once instead
            // of queueing.
            if (IsBusy())
            {
                return (int)ErrorCode.WindowChangingWallpaper;
            }

            Log.Information($"更换壁纸服务 → {model.FilePath}");

            // Released only in the finally block below, so every return and every exception inside
            // the try frees it.
            await _changeWallpaperSemaphore.WaitAsync();

            try
            {
                try
                {
                    Log.Information($"检测加密壁纸 → {model.Title} → {model.FilePath}");

                    // The key lookup runs only when ignoreG is false and the model is not a
                    // restore, not native and carries no key. Returning here still runs the
                    // finally block but skips the finish notification and layout save after it.
                    if (!ignoreG && !model.IsRestore && !model.IsNativeWallpaper && model.EncryptKey.IsNullOrEmpty())
                    {
                        string setWallpaperEncryptKey = await WallpaperPlayerHelper.GetSetWallpaperEncryptKey(model.WallpaperInfo.Id);

                        if (setWallpaperEncryptKey.IsNullOrEmpty())
                        {
                            Log.Information("加密壁纸验证失败");
                            WallpaperNotAllowedException e = new WallpaperNotAllowedException(model, "壁纸已加密，需要密钥");
                            WallpaperError?.Invoke(this, e);
                            WallpaperCloseed?.Invoke(this, EventArgs.Empty);
                            return (int)ErrorCode.WallpaperPasswordRequired;
                        }
                    }

                    Log.Information($"检测壁纸下载状态 → ignoreG: {ignoreG}, IsRestore: {model.IsRestore}, IsNativeWallpaper: {model.IsNativeWallpaper}");

                    // The path may name a single file or a folder; only when neither exists is the
                    // wallpaper treated as not downloaded.
                    if (!File.Exists(model.FilePath) && !Directory.Exists(model.FilePath))
                    {
                        Log.Information($"壁纸未下载 → {model.FilePath} 不存在");
                        WallpaperNotFoundException e = new WallpaperNotFoundException(model, "壁纸未下载");
                        WallpaperError?.Invoke(this, e);
                        WallpaperCloseed?.Invoke(this, EventArgs.Empty);
                        return (int)ErrorCode.WallpaperNotDownloaded;
                    }

                    try
                    {
                        // 确保显示所有图标
                        Log.Information($"变更壁纸设置 → 显示图标");
                        ShowDesktopSymbol();

                        Log.Debug($"检测全屏");
                        await DetectFullScreenApplication(true, false);

                        WallpaperArrangement wallpaperArrangement = _userSettingService.Settings.WallpaperArrangement;

                        switch (wallpaperArrangement)
                        {
                            case WallpaperArrangement.合并:
                            case WallpaperArrangement.独立:
                            {
                                // The Independent and Merged arrangements close every wallpaper
                                // and then show this model on the one monitor passed in (Merged:
                                // the renderer spans the displays). That monitor may be null.
                                CloseWallpapers(null);

                                Log.Information("创建壁纸");
                                IWallpaper setting = _wallpaperFactory.CreateWallpaper(model, monitor, _userSettingService, _displayService, false, false);
                                Log.Information("创建壁纸完成");

                                // WallpaperSetting holds the window being built so the finally
                                // block can hand it the music player and then reset it to null.
                                WallpaperSetting = setting;

                                setting.WallpaperError += OnWallpaperError;

                                // Any nonzero result stays in hResult and becomes the method's
                                // result, because the WallpaperException catch below does not
                                // overwrite it.
                                hResult = await setting.ShowAsync(true);

                                if (hResult != 0)
                                {
                                    Log.Error($"Wallpaper窗口回调报错1：{hResult}");
                                    throw new WallpaperException(model, "变更壁纸过程出错", hResult);
                                }

                                Log.Information("设置壁纸播放区域");
                                hResult = await SetWallpaperPlayAreaSize(setting.Handle, setting.Screen);

                                if (hResult != 0)
                                {
                                    Log.Error($"Wallpaper窗口回调报错2：{hResult}");

                                    // The window has already been shown, so it is closed before
                                    // the throw; it has not yet been added to Wallpapers.
                                    await setting.Close();

                                    throw new WallpaperException(model, "变更壁纸过程出错", hResult);
                                }

                                Log.Information("壁纸窗口显示完成");

                                if (setting.Category.IsWebWallpaper())
                                {
                                    setting.SetPlaybackPos(0, PlaybackPosType.从头开始播放);
                                }

                                // Added only after both callbacks returned 0, so in this case a
                                // window that failed never reaches Wallpapers.
                                Wallpapers.Add(setting);

                                await CheckWallpapersShowStatus(false);

                                Log.Debug("显示壁纸");
                                await DisplayWallpaper(false, false, model, monitor);

                                // A null rectangle marks the whole client area of the new window
                                // for repainting, with the background not erased.
                                Common.Helpers.Pinvoke.NativeMethods.InvalidateRect(setting.Handle, IntPtr.Zero, false);
                                SetDesktopPictureOrLockscreen(setting);
                                Log.Debug("显示壁纸完成");

                                break;
                            }
                            case WallpaperArrangement.复制:
                            {
                                // Copy mode also closes every wallpaper first, then shows the same
                                // model on each display.
                                CloseWallpapers(null);

                                // Scene wallpapers are shown once through ShowSceneWallpaper
                                // instead of one window per monitor, and are displayed against the
                                // primary monitor.
                                if (model.WallpaperInfo.Type.IsSceneWallpaperType())
                                {
                                    hResult = await ShowSceneWallpaper(model, false, false);

                                    if (hResult != 0)
                                    {
                                        Log.Error($"Wallpaper窗口回调报错：{hResult}");
                                        throw new WallpaperException(model, "变更壁纸过程出错", hResult);
                                    }

                                    Log.Information("壁纸窗口显示完成");

                                    await CheckWallpapersShowStatus(false);

                                    Log.Debug("显示壁纸");
                                    await DisplayWallpaper(false, false, model, _displayService.PrimaryDisplayMonitor);
                                }
                                else
                                {
                                    foreach (IDisplayMonitor displayMonitor in _displayService.DisplayMonitors)
                                    {
                                        IWallpaper setting = _wallpaperFactory.CreateWallpaper(model, displayMonitor, _userSettingService, _displayService, false, false);

                                        // After the loop this holds the window of the last monitor
                                        // enumerated, which is the one the finally block gives the
                                        // music player to.
                                        WallpaperSetting = setting;

                                        setting.WallpaperError += OnWallpaperError;

                                        hResult = await setting.ShowAsync(true);

                                        if (hResult != 0)
                                        {
                                            Log.Error($"Wallpaper窗口回调报错1：{hResult}");
                                            throw new WallpaperException(model, "变更壁纸过程出错", hResult);
                                        }

                                        hResult = await SetWallpaperPlayAreaSize(setting.Handle, setting.Screen);

                                        if (hResult != 0)
                                        {
                                            Log.Error($"Wallpaper窗口回调报错2：{hResult}");

                                            await setting.Close();

                                            throw new WallpaperException(model, "变更壁纸过程出错", hResult);
                                        }

                                        if (setting.Category.IsWebWallpaper())
                                        {
                                            // 壁纸引擎有2个进程，即便关闭老壁纸的进程也会残留，
                                            // 如果在前2个进程存在时新进程播放了音频，则 focus 时会出现无音频输出的情况
                                            // 试错性尝试解决
                                            setting.SetPlaybackPos(0, PlaybackPosType.从头开始播放);
                                        }

                                        // Copies on secondary displays are muted, leaving sound to
                                        // the primary display; a video copy there is also
                                        // restarted from position 0.
                                        if (!displayMonitor.IsPrimary)
                                        {
                                            Log.Information($"副屏壁纸 → {displayMonitor.DeviceName} → 壁纸缩放其他屏幕壁纸时，设置静音");
                                            setting.SetMute(true);

                                            if (setting.Category.IsVideoWallpaper())
                                            {
                                                setting.SetPlaybackPos(0, PlaybackPosType.从头开始播放);
                                            }
                                        }

                                        Wallpapers.Add(setting);

                                        // Only the window on the primary display is passed to
                                        // SetDesktopPictureOrLockscreen.
                                        if (setting.Screen.IsPrimary)
                                        {
                                            SetDesktopPictureOrLockscreen(setting);
                                        }
                                    }

                                    // Called once after all copies exist, with the primary monitor
                                    // rather than the monitor passed in.
                                    await DisplayWallpaper(false, false, model, _displayService.PrimaryDisplayMonitor);
                                }

                                break;
                            }
                        }

                        // Raised on success as well as on the handled failures.
                        WallpaperCloseed?.Invoke(this, EventArgs.Empty);
                        Log.Information("变更壁纸完成");
                    }
                    catch (WallpaperException e)
                    {
                        // hResult keeps the value set just before the throw, so the caller gets
                        // the window's own error code.
                        WallpaperError?.Invoke(this, e);
                        WallpaperCloseed?.Invoke(this, EventArgs.Empty);
                    }
                    catch (WallpaperFactory.MsixNotAllowedException e)
                    {
                        Log.Error(e.ToString(), "生成壁纸异常 MsixNotAllowedException");
                        // A blocked package is reported to listeners as a missing plugin, and the
                        // result is WallpaperPluginNotInstalled.
                        WallpaperError?.Invoke(this, new WallpaperPluginNotFoundException(model, e.Message));
                        WallpaperCloseed?.Invoke(this, EventArgs.Empty);
                        hResult = (int)ErrorCode.WallpaperPluginNotInstalled;
                    }
                    catch (System.ComponentModel.Win32Exception e)
                    {
                        Log.Error(e.ToString(), "生成壁纸异常 Win32Exception");

                        // Native error 2 is the Win32 file-not-found code, so a file that could
                        // not be found is reported as a missing plugin; other Win32 errors are
                        // passed on unchanged. Both cases return WallpaperEngineLaunchFailed.
                        if (e.NativeErrorCode == 2)
                        {
                            WallpaperError?.Invoke(this, new WallpaperPluginNotFoundException(model, e.Message));
                        }
                        else
                        {
                            WallpaperError?.Invoke(this, e);
                        }

                        WallpaperCloseed?.Invoke(this, EventArgs.Empty);
                        hResult = (int)ErrorCode.WallpaperEngineLaunchFailed;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e.ToString(), "生成壁纸异常");
                        WallpaperError?.Invoke(this, e);
                        WallpaperCloseed?.Invoke(this, EventArgs.Empty);
                        hResult = (int)ErrorCode.WallpaperException;
                    }
                }
                catch (Exception e)
                {
                    // Catches failures from the key lookup and the file check, and from event
                    // handlers that throw inside the catches above; no event is raised here.
                    Log.Error(e, "变更壁纸最外层异常");
                    hResult = (int)ErrorCode.WallpaperException;
                }
            }
            finally
            {
                // The music player starts only after a successful change that left a window in
                // WallpaperSetting.
                if (hResult == 0 && WallpaperSetting != null)
                {
                    WallpaperSetting.TryLaunchMusicPlayer(false);
                }

                // WallpaperSetting and the scene applying state are reset on every path, whether
                // the change succeeded, failed or returned early.
                WallpaperSetting = null;
                SceneWallpaper.ClearApplying();
                _changeWallpaperSemaphore.Release();
            }

            Log.Information($"变更壁纸服务完成：{hResult}");

            // Previews and failures skip this block, so hResult is returned without a notification
            // or a layout save.
            if (hResult == 0 && !model.IsPreview)
            {
                // FailErrorCode is read from the model after the change and sent as the returnCode
                // of the finish notification; on a clean run it is 0.
                int flag = model.FailErrorCode;

                NotifyErrorCode(
                    errorCode: ErrorCode.ChangeWallpaperFinished,
                    model: model,
                    failErrorCode: flag,
                    log: $"变更壁纸结束：{model.WallpaperInfo?.Id} "
                        + $"{model.WallpaperInfo?.Title} returnCode="
                        + flag);

                // A nonzero code is reset to 0 so the same failure is not reported by the next
                // change, and then ThrowWallpaperFilePath runs.
                if (flag != 0)
                {
                    model.FailErrorCode = 0;
                    ThrowWallpaperFilePath();
                }

                // Every other wallpaper was closed above, so the display's layout entry is the
                // whole saved layout: it is what the next start restores. A layout no case above
                // handles shows nothing, and nothing is recorded.
                if (_wallpapers.Any(w => w.Model == model))
                {
                    WallpaperLayout.Clear();
                    // The casts go to the concrete types the layout model takes, and a null
                    // monitor from the 合并 or 独立 case casts to null without throwing. In 复制 mode
                    // the monitor passed in is recorded, not each display.
                    WallpaperLayout.Add(new WallpaperLayoutModel((Common.Display.DisplayMonitor)monitor, (WallpaperModel)model));
                    SettingSave();
                }
            }

            return hResult;
        }

        /// <summary>
        /// 将动态壁纸作为锁屏壁纸
        /// </summary>
        private async Task CaptureLockScreenAsync(IWallpaper wallpaper)
        {
            // A scene is captured only once its UI reports ready for its title, and only once per
            // window. The flag is set before capturing, so a capture that fails later is not
            // retried for that window.
            if (wallpaper is SceneWallpaper scene)
            {
                bool e = await WallpaperPlayerHelper.IsUiReady(wallpaper.Model.WallpaperInfo.Title);

                if (!e || scene.HasCapturedToLockScreen)
                {
                    return;
                }

                scene.HasCapturedToLockScreen = true;
            }

            // True when the taskbar theme is either of the two dynamic lock-screen themes.
            bool noTaskbar =
                _userSettingService.Settings.SystemTaskbarTheme
                      is TaskbarTheme.动态壁纸锁屏
                      or TaskbarTheme.动态壁纸锁屏静态桌面;

            // True when only one renderer matters: a single screen, the 合并 arrangement, or a
            // window on the primary display.
            bool singleRender =
                !_displayService.IsMultiScreen()
             || _userSettingService.Settings.WallpaperArrangement
                    is WallpaperArrangement.合并
             || wallpaper.Screen.IsPrimary;

            // Either auto-wallpaper setting is enough for a capture; otherwise the theme test and
            // the single-render test must both hold. Example: two screens, the 独立 arrangement,
            // theme 动态壁纸锁屏, both auto settings off and the window on a secondary screen give
            // singleRender false, so nothing is captured.
            bool needLockScreenSync =
                (_userSettingService.Settings.DesktopAutoWallpaper || _userSettingService.Settings.LockScreenAutoWallpaper)
             || (noTaskbar
             && singleRender);

            if (!needLockScreenSync)
            {
                return;
            }

            try
            {
                // The loop delays on passes 1 through 49 and breaks on pass 50, so the capture
                // waits about 49 × 100 ms = 4.9 seconds.
                const int MaxTry = 50;

                for (var i = 1; i <= MaxTry; i++)
                {
                    if (i == MaxTry)
                    {
                        Log.Error("捕获壁纸 💥 异常退出：超过次数");
                        break;
                    }

                    await Task.Delay(100);
                }

                // The window can be closed during the wait; once it is no longer in Wallpapers it
                // is not captured.
                if (!Wallpapers.Contains(wallpaper))
                {
                    Log.Error("捕获壁纸 💥 异常退出：回收释放壁纸");
                    return;
                }

                // Path.Combine with a single argument returns that folder path unchanged; the path
                // that ScreenCapture returns is checked next.
                string pngPath = await wallpaper.ScreenCapture(Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.壁纸锁屏拷贝缓存文件夹)));

                if (!File.Exists(pngPath))
                {
                    Log.Error("捕获壁纸 💥 异常退出：返回的路径不存在");
                    return;
                }

                string temp = pngPath;

                // Only LockScreenAutoWallpaper applies the captured image here; captures made
                // because of the other conditions are not applied in this method.
                if (_userSettingService.Settings.LockScreenAutoWallpaper)
                {
                    WallpaperPlayerHelper.SetLockScreenImage(temp);
                }
            }
            catch (Exception e)
            {
                // Failures from the wait onward are only logged, so they do not reach the caller.
                Log.Error($"捕获壁纸 💥 异常退出：{e.Message}");
            }
        }
    }
}
