/*
 * Closes wallpapers and reopens them when monitors change, when Progman restarts and when quality
 * wallpapers are restored. The event handler and both public methods take
 * _wallpaperChangedWaitLock first and release it in finally, so only one of them runs at a time. A
 * display change goes through OnDisplaysChangedInternal_, which picks the selected display again,
 * saves settings and calls StartRestoreWallapersAsync, then ArrangeWallpapersAsync.
 * StartRestoreWallapersAsync closes wallpapers by arrangement and reason and records the ones it
 * drops in _wallpaperLayoutModels. The reopening loops do not await SetWallpaperAsync, so the lock
 * can be released before those calls finish; failures go to UnobservedTaskExceptionHandler.
 */
using Common.Consts;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Serilog;
using WallpaperRender.Exceptions;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using LogMessages = Resources.LogMessages;

namespace WallpaperRender.Services
{
    public partial class WallpaperService : IWallpaperService, IDisposable
    {
        /// <summary>
        /// async void because this is an event handler, so the raiser cannot observe a failure; the
        /// catch below is what keeps an exception from going unhandled.
        /// </summary>
        private async void DisplayService_DisplaysChanged(object sender, DisplayChangedArgs e)
        {
            await _wallpaperChangedWaitLock.WaitAsync();
            try
            {
                Log.Information(LogMessages.WSDisplaysChanged());
                // Read before restoring, because StartRestoreWallapersAsync can empty the list;
                // this flag alone decides whether WallpaperRestoreException is raised at the end.
                bool isAnyWallpaperCurrentlyOpen = Wallpapers.Count > 0;
                _displayService.DisplayMonitors.ToList().ForEach(monitor =>
                {
                    Log.Information($"DeviceName = {monitor.DeviceName},Bounds ={monitor.Bounds},PrimaryScreenWorkingArea = {monitor.Bounds},WorkingArea = {monitor.WorkingArea},IsPrimary = {monitor.PrimaryScreen}");
                });
                await OnDisplaysChangedInternal_(e.Reason, e.ReasonText);
                await ArrangeWallpapersAsync();
                if (isAnyWallpaperCurrentlyOpen)
                    WallpaperError?.Invoke(this, new WallpaperRestoreException(null, e.ReasonText));
            }
            catch (Exception ex)
            {
                Log.Error(ex, LogMessages.WSDisplaysChangedError());
            }
            finally
            {
                _wallpaperChangedWaitLock.Release();
            }
        }

        private async Task OnDisplaysChangedInternal_(DisplayChangedReason reason, string reasonText)
        {
            var isAnyWallpaperCurrentlyOpen = Wallpapers.Count > 0;
            try
            {
                Log.Information(LogMessages.WSDisplaysChangedInternal());
                var monitors = _displayService.DisplayMonitors.ToList();
                // Keeps the first monitor that IsSelectedDisplay matches, otherwise the primary
                // monitor. The as cast yields null when the monitor is not a
                // Common.Display.DisplayMonitor, so SelectedDisplay can be saved as null.
                _userSettingService.Settings.SelectedDisplay = (monitors.Find(IsSelectedDisplay) ?? _displayService.PrimaryDisplayMonitor) as Common.Display.DisplayMonitor;
                _userSettingService.Save<ISettingsModel>();
                // Restore runs for every reason; it closes and records by the reason itself.
                await StartRestoreWallapersAsync(reason, reasonText);
                UpdateDisplayDevice();
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
            finally
            {
                // Runs even when the try failed, so listeners hear of the change whenever
                // wallpapers were open when this method was entered.
                if (isAnyWallpaperCurrentlyOpen)
                    OnDisplayChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 显示质量已恢复壁纸
        /// </summary>
        public async Task ShowQualityWallpapeAsync()
        {
            await _wallpaperChangedWaitLock.WaitAsync();
            try
            {
                Log.Information(LogMessages.WSShowQualityWallpapersAsyncIterator());
                // Each returned item carries the Model and Screen that the loop uses to reopen it.
                var exceptions = await CloseQualityWallpaperAsync();
                foreach (var item in exceptions)
                {
                    // Not awaited. ContinueWith with OnlyOnFaulted passes only failed tasks to
                    // UnobservedTaskExceptionHandler, so one failed reopen does not stop the loop.
                    SetWallpaperAsync(item.Model, item.Screen,
                        force: false,
                        useTransition: true,
                        isStartupCreate: false,
                        isQualityDowngrade: false).ContinueWith(UnobservedTaskExceptionHandler, TaskContinuationOptions.OnlyOnFaulted);
                    // With the Copy arrangement the loop stops after the first item, so only one
                    // wallpaper is reopened.
                    if (_userSettingService.Settings.WallpaperArrangement == WallpaperArrangement.Copy)
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, LogMessages.WSShowQualityWallpapersAsyncError());
            }
            finally
            {
                _wallpaperChangedWaitLock.Release();
            }
        }

        /// <summary>
        /// 重启Progman
        /// </summary>
        public async Task RestartProgman(string reason, string reasonText)
        {
            await _wallpaperChangedWaitLock.WaitAsync();
            try
            {
                Log.Information(LogMessages.WSProgmanRestarting());
                // ToList copies the list before CloseAllWallpapers, so the models and screens to
                // reopen are still available after closing.
                List<IWallpaper> exceptions = Wallpapers.ToList();
                var isAnyWallpaperCurrentlyOpen = exceptions.Count > 0;
                await CloseAllWallpapers(true);
                Log.Information(LogMessages.WSProgmanRestartingReattach());
                await ReattachProgmanAsync(reason, reasonText);
                // Retries only once. If the handle is still zero after the 2000 ms wait, the code
                // goes on and reopens the wallpapers anyway.
                if (_progman == IntPtr.Zero)
                {
                    Log.Information(LogMessages.WSProgmanRestarting_());
                    await Task.Delay(2000);
                    await ReattachProgmanAsync(reason + LogMessages.WSProgmanRestartingDelay(), reasonText);
                }

                Log.Information(LogMessages.WSRestartProgmanRestoringWallpaperAsync());

                foreach (IWallpaper item in exceptions)
                {
                    SetWallpaperAsync(item.Model, item.Screen,
                        force: false,
                        useTransition: true,
                        isStartupCreate: false,
                        isQualityDowngrade: false).ContinueWith(UnobservedTaskExceptionHandler, TaskContinuationOptions.OnlyOnFaulted);
                    if (_userSettingService.Settings.WallpaperArrangement == WallpaperArrangement.Copy)
                        break;
                }

                if (isAnyWallpaperCurrentlyOpen)
                {
                    // Only the last saved entry's model goes into the exception, and the message
                    // depends on _isProgmanKilled.
                    IWallpaper iWallpaper = exceptions.LastOrDefault();
                    WallpaperError?.Invoke(this,
                    new WorkerWDestoryedException(iWallpaper?.Model,
                    _isProgmanKilled ? LogMessages.WSWorkerWDestoryed() : LogMessages.WSWorkerWDestoryedCaused()));
                }
            }
            catch (Exception ex)
            {
                // ex.ToString() is passed as a Serilog template argument, not as the exception
                // parameter.
                Log.Error(LogMessages.WSRestartProgmanException(), ex.ToString());
            }
            finally
            {
                _wallpaperChangedWaitLock.Release();
            }
        }

        /// <summary>
        /// 恢复壁纸
        /// </summary>
        /// <param name="reason"></param>
        /// <param name="reasonText"></param>
        private async Task StartRestoreWallapersAsync(DisplayChangedReason reason, string reasonText)
        {
            Log.Information(LogMessages.WSStartRestoreWallpaper());
            // No copy is made, so the RemoveAll and Clear calls below change the list object that
            // Wallpapers returned.
            List<IWallpaper> exceptions = Wallpapers;
            switch (_userSettingService.Settings.WallpaperArrangement)
            {
                case WallpaperArrangement.Per:
                    if (exceptions.Count == 0)
                        break;

                    // Example with two wallpapers, one on a monitor that is now gone. FromInit
                    // closes, records and removes only that one and leaves the other open. Any
                    // other reason closes both, records and removes the invalid one, and leaves
                    // the valid but closed one in the list.
                    if (reason == DisplayChangedReason.FromInit)
                    {
                        var willBeClearWallpapers = exceptions.FindAll(w => DisplayHelper.IsValidDevice(w.Screen.DeviceName, w.Screen.Bounds) == false);
                        foreach (var wallpaper in willBeClearWallpapers)
                        {
                            Log.Information($"{LogMessages.WSStartRestoreWallpaperClose()}{wallpaper.Screen.DeviceName}{LogMessages.BoundsSeparator()}{wallpaper.Screen.Bounds}");
                            await wallpaper.Close();
                            // The explicit casts throw InvalidCastException if Screen or Model is
                            // of another type.
                            _wallpaperLayoutModels.Add(new WallpaperLayoutModel((Common.Display.DisplayMonitor)wallpaper.Screen, (WallpaperModel)wallpaper.Model));
                        }

                        // Raised only when at least one wallpaper was dropped, unlike the other
                        // branch.
                        if (willBeClearWallpapers.Count > 0)
                            WallpaperError?.Invoke(this, new WallpaperStartRestoreException(null, reasonText));

                        exceptions.RemoveAll(v => willBeClearWallpapers.Contains(v));
                        foreach (var wallpaper in exceptions)
                        {
                            // Links each remaining wallpaper to the monitor with the same
                            // WindowNo; FirstOrDefault sets Screen to null when none matches.
                            wallpaper.Screen = _displayService.DisplayMonitors.FirstOrDefault(d => wallpaper.Model.Layout.WindowNo == d.WindowNo);
                        }
                    }
                    else
                    {
                        foreach (var wallpaper in exceptions)
                        {
                            Log.Information($"{LogMessages.WSStartRestoreWallpaperClose()}{wallpaper.Screen.DeviceName}{LogMessages.BoundsSeparator()}{wallpaper.Screen.Bounds}");
                            await wallpaper.Close();
                        }
                        // Validity is checked after closing, against each wallpaper's old Screen,
                        // and only the invalid ones are recorded.
                        foreach (var wallpaper in exceptions.FindAll(w => DisplayHelper.IsValidDevice(w.Screen.DeviceName, w.Screen.Bounds) == false))
                        {
                            _wallpaperLayoutModels.Add(new WallpaperLayoutModel((Common.Display.DisplayMonitor)wallpaper.Screen, (WallpaperModel)wallpaper.Model));
                        }
                        exceptions.RemoveAll(w => DisplayHelper.IsValidDevice(w.Screen.DeviceName, w.Screen.Bounds) == false);
                        // Raised every time in this branch, even when every device is still valid.
                        WallpaperError?.Invoke(this, new WallpaperStartRestoreException(null, reasonText));
                    }

                    break;

                case WallpaperArrangement.Copy:
                    if (exceptions.Count == 0)
                        break;

                    // Each wallpaper is recorded before it is closed, and the list is then
                    // emptied, so no wallpaper stays listed as open.
                    foreach (var wallpaper in exceptions)
                    {
                        _wallpaperLayoutModels.Add(new WallpaperLayoutModel((Common.Display.DisplayMonitor)wallpaper.Screen, (WallpaperModel)wallpaper.Model));
                        Log.Information(LogMessages.WSStartRestoreWallpaperCloseFile() + wallpaper.Model.FilePath);
                        Log.Information($"{LogMessages.WSStartRestoreWallpaperClose()}{wallpaper.Screen.DeviceName}{LogMessages.BoundsSeparator()}{wallpaper.Screen.Bounds}");
                        await wallpaper.Close();
                    }
                    exceptions.Clear();

                    WallpaperError?.Invoke(this, new WallpaperStartRestoreException(null, reasonText));
                    break;
            }
        }
    }
}
