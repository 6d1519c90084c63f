/*
 * Drives an engine-player upgrade screen: observable properties for version details, status flags
 * and progress feed a bound view, and a UI dispatcher timer fakes steady progress until the
 * upgrade reports back. Reset returns the flags to the normal state. A wallpaper record can be
 * stored beforehand with SetWallpaperId so that TryContinueSetWallpaper applies it once and then
 * forgets it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Helpers;
using PrideNo.Models;
using System;
using System.IO;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class EnginePlayerUpgradeViewModel
    {
        public event EventHandler<bool>? UpgradeResult;

        // 壁纸设置相关类
        public NativeWallpaperInfo? WallpaperInfo { get; private set; }

        private volatile int _backGroudImageError;
        private FileInfo? _failedLogFileInfo;
        private Microsoft.UI.Xaml.DispatcherTimer? _progressTimer;

        // 进度条增加方法
        public void StopProgressTimer()
        {
            _progressTimer?.Stop();
        }

        public void StartProgressTimer()
        {
            // The timer is built and its Tick handler attached only once, so repeated starts reuse
            // it instead of stacking handlers.
            if (_progressTimer == null)
            {
                _progressTimer = new Microsoft.UI.Xaml.DispatcherTimer();
                _progressTimer.Interval = TimeSpan.FromMilliseconds(800);
                _progressTimer.Tick += (s, e) =>
                {
                    // Progress rises by one every 800 ms and stops at 99; from 0 that takes 99
                    // ticks, about 79.2 seconds, leaving 100 for the real result.
                    if (Progress < 99)
                    {
                        Progress++;
                    }
                    else
                    {
                        _progressTimer?.Stop();
                    }
                };
            }
            _progressTimer.Start();
        }

        [ObservableProperty]
        private string? _versionName;
        [ObservableProperty]
        private string? _versionDescription;
        [ObservableProperty]
        private string? _fileMd5;
        [ObservableProperty]
        private string? _downloadUrl;
        [ObservableProperty]
        private string? _failedText;
        [ObservableProperty]
        private string? _successText;
        [ObservableProperty]
        private bool _showFailed;
        [ObservableProperty]
        private bool _showSuccess;
        [ObservableProperty]
        private bool _showNormal = true;
        [ObservableProperty]
        private bool _showFeedback;

        [ObservableProperty]
        private bool _showTips;



        [ObservableProperty]
        private int _progress;

        /// <summary>
        /// Reset does not stop the timer, so a timer still running keeps counting up from 0.
        /// </summary>
        public void Reset()
        {
            ShowNormal = true;
            ShowTips = false;
            ShowFailed = false;
            ShowFeedback = false;
            ShowSuccess = false;
            Progress = 0;
        }

        // 设置壁纸ID，用于重新设置壁纸
        public void SetWallpaperId(NativeWallpaperInfo info)
        {
            WallpaperInfo = info;
        }

        // 清除壁纸ID
        public void ClearWallpaperId()
        {
            WallpaperInfo = null;
        }

        // 尝试继续设置壁纸，如果WallpaperInfo不为null则设置壁纸
        public bool TryContinueSetWallpaper()
        {
            // Returns false when nothing was stored, so callers can tell whether a wallpaper was
            // applied.
            if (WallpaperInfo == null)
                return false;

            if (WallpaperInfo.IsNative)
            {
                // 本地壁纸：使用Native类型
                Helpers.WallpaperSetHelper.DoSetNormalWallpaperWithExceptionRetry(
                    WallpaperInfo.WallpaperId,
                    WallpaperInfo.Format,
                    WallpaperInfo.FilePath,
                    WallpaperInfo.IsPreview,
                    null,
                    WallpaperInfo.FromEditor);
            }
            else
            {
                // 在线壁纸：使用Web类型
                Helpers.WallpaperSetHelper.TrySetWallpaperById(WallpaperInfo.WallpaperId, WallpaperInfo.IsPreview, false);
            }

            // 设置完成后清除保存的ID
            ClearWallpaperId();
            // The stored info is cleared only after the helper call returns, so a second call
            // returns false; if the call throws, the info stays stored.
            return true;
        }
    }
}
