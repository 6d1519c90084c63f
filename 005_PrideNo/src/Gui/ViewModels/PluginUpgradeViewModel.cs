using System;
using Common.Services;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels
{
    /// <summary>
    /// State of the plugin upgrade page (PluginUpgradePage), written by MainWindow from
    /// PluginsUpgradeService progress. Same shape as EnginePlayerUpgradeViewModel.
    /// </summary>
    public partial class PluginUpgradeViewModel : ObservableObject
    {
        private Microsoft.UI.Xaml.DispatcherTimer? _progressTimer;

        [ObservableProperty]
        private PluginInformation? _pluginInfo;
        [ObservableProperty]
        private string? _versionDescription;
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
        private bool _showTips;
        [ObservableProperty]
        private int _progress;

        public void StopProgressTimer()
        {
            _progressTimer?.Stop();
        }

        /// <summary>
        /// After the download reaches 100% (shown as 80), the bar keeps creeping up to 99 until the
        /// service reports success or failure.
        /// </summary>
        public void StartProgressTimer()
        {
            if (_progressTimer == null)
            {
                _progressTimer = new Microsoft.UI.Xaml.DispatcherTimer();
                _progressTimer.Interval = TimeSpan.FromMilliseconds(800);
                _progressTimer.Tick += (s, e) =>
                {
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

        public void Reset()
        {
            ShowNormal = true;
            ShowTips = false;
            ShowFailed = false;
            ShowSuccess = false;
            Progress = 0;
        }
    }
}
