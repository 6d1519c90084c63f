/*
 * A view model that mirrors the user settings held by IUserSettingsService into bindable
 * properties for a settings page. Most setters compare the incoming value with the stored setting
 * and, only when they differ, write it back, call UpdateSettingsConfigFile and sometimes start a
 * side effect such as an event-bus post, a lock-screen dialog, an engine FPS change or an RPC
 * quality reset; SetProperty then raises change notification either way. RefreshSettings copies
 * every stored value back through these setters, so a refresh normally only updates backing
 * fields. The two push options are checked against the user info provider and sent through
 * UserViewModel instead of the settings file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Consts;
using Common.Display;
using Common.Helpers;
using Common.Interface;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.UI;
using Common.UI.Events;
using Common.UI.Helpers;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Controls;
using Serilog;

using WallpaperRender.Interface;
using WallpaperRender.Models;
using IUserInfoReader = Common.Interface.IUserInfoReader;

namespace PrideNo.Gui.ViewModels;

public partial class AppSettingsViewModel :
    CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    private readonly IUserSettingsService _userSettingsService;
    private bool _autoStart;
    private bool _audioSilent;
    private bool _autoUpgrade;
    private int _wallpaperArrangement;
    private bool _autoSetpaper;
    private bool _autoSetScreenSaver;
    private int _appFullScreenRule;
    private string _saveDir;
    private AppRulesEnum _appFoucsPause;
    private AppRulesEnum _appFullscreenPause;
    private AppRulesEnum _appAduioFocusPause;
    private AppRulesEnum _localScreenPause;
    private AppRulesEnum _batteryPause;
    private List<string> _audioPlayerList;
    private int _audioPlayerSelected;
    private int _displayMonitorCount;
    private int _displayPrimaryMonitorIndex;
    private int _displayMonitorSelected;
    private int _performanceFps;
    private int _sceneQuality;
    private bool _enablePush;
    private bool _enableActivityPush;

    /// <summary>
    /// Starts empty so the bounds check in AudioPlayerSelected rejects every index until
    /// RefreshSettings fills it from ApplicationVolumeHelper.
    /// </summary>
    private List<AudioDevice> _audioDevices = [];
    /// <summary>
    /// Persists only when the value differs from the stored setting, so when RefreshSettings
    /// assigns the stored value back, only the backing field changes and the file is not rewritten.
    /// </summary>
    public bool AutoStart
    {
        get => _autoStart;
        set
        {
            if (_userSettingsService.Settings.AutoStart != value)
            {
                _userSettingsService.Settings.AutoStart = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _autoStart, value);
        }
    }

    public bool AudioSilent
    {
        get => _audioSilent;
        set
        {
            // Copied into a local so the queued lambda posts the value this setter received.
            var silent = value;
            if (_userSettingsService.Settings.AudioSilent != silent)
            {
                _userSettingsService.Settings.AudioSilent = silent;
                UpdateSettingsConfigFile();
                // The mute event is posted only on a real change, and it is queued to run when the
                // UI thread is idle.
                ThreadPoolUtils.RunInUiThreadIdle(() =>
                {
                    App.GetService<EventBusService>()
                        .PostEvent(new AudioMuteStatusChangedEvent(silent), true);
                });
            }

            SetProperty(ref _audioSilent, silent);
        }
    }

    public bool AutoUpgrade
    {
        get => _autoUpgrade;
        set
        {
            if (_userSettingsService.Settings.AutoUpgrade != value)
            {
                _userSettingsService.Settings.AutoUpgrade = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _autoUpgrade, value);
        }
    }

    public int WallpaperArrangement
    {
        get => _wallpaperArrangement;
        set
        {
            // The bound integer is cast to the WallpaperArrangement enum, so a value of 1 is
            // compared and stored as the enum member whose value is 1.
            var menu = (WallpaperArrangement)value;
            if (_userSettingsService.Settings.WallpaperArrangement != menu)
            {
                _userSettingsService.Settings.WallpaperArrangement = menu;
                UpdateSettingsConfigFile();
                // Marks the multi-display configuration as changed for the user behavior provider.
                App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasChangedMultiDisplayConfig = true;
            }

            SetProperty(ref _wallpaperArrangement, value);
        }
    }


    /// <summary>
    /// Bound as AutoSetLockScreen but backed by _autoSetpaper and stored as
    /// LockScreenAutoWallpaper.
    /// </summary>
    public bool AutoSetLockScreen
    {
        get => _autoSetpaper;
        set
        {
            if (_userSettingsService.Settings.LockScreenAutoWallpaper != value)
            {
                _userSettingsService.Settings.LockScreenAutoWallpaper = value;
                // The dialog helper is async void, so it runs only until its first await before
                // the settings file is updated.
                AutoSetLockImageDialog(value);

                UpdateSettingsConfigFile();
            }

            SetProperty(ref _autoSetpaper, value);
        }
    }

    /// <summary>
    /// When enabling, copies the current lock-screen image into lockscreen.jpg in the cache
    /// directory. When disabling, it does nothing if that copy is absent; otherwise it asks the
    /// user, and only the primary (OK) button sets the saved copy back as the lock screen.
    /// </summary>
    private async void AutoSetLockImageDialog(bool value)
    {
        var lockimage = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.Cache), "lockscreen.jpg");
        if (value)
        {
            LockScreenHelper.SaveCurrentLockScreenImage(lockimage);
            return;
        }

        if (!File.Exists(lockimage)) return;

        var flag = await App.GetService<MainWindow>().ShowMessageDialogAsync(ResourceUtils.GetString("Main::Settings::UseCurrentLockScreen"), "", true,
            null, false, ResourceUtils.GetString("General.OK"), ResourceUtils.GetString("General.Cancel"));
        if (flag == ContentDialogResult.Primary)
        {
            LockScreenHelper.SetLockScreenImage(lockimage);
        }
    }

    public bool AutoSetScreenSaver
    {
        get => _autoSetScreenSaver;
        set
        {
            if (_userSettingsService.Settings.ScreenSaverAutoWallpaper != value)
            {
                _userSettingsService.Settings.ScreenSaverAutoWallpaper = value;

                UpdateSettingsConfigFile();
            }

            SetProperty(ref _autoSetScreenSaver, value);
        }
    }

    /// <summary>
    /// An integer view of the same AppFullscreenPause setting that the AppFullscreenPause property
    /// edits. Each has its own backing field, so setting one does not raise notification for the
    /// other, and RefreshSettings does not assign this one.
    /// </summary>
    public int AppFullScreenRule
    {
        get => _appFullScreenRule;
        set
        {
            if ((int)_userSettingsService.Settings.AppFullscreenPause != value)
            {
                _userSettingsService.Settings.AppFullscreenPause =
                    (AppRulesEnum)value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _appFullScreenRule, value);
        }
    }

    public string SaveDir
    {
        get => _saveDir;
        set
        {
            if (_userSettingsService.Settings.SaveDir != value)
            {
                // The history list is created on first use. The previous directory goes in at
                // position 0, so the newest entry comes first: changing "A" to "B" puts "A" at the
                // front.
                _userSettingsService.Settings.SaveDirHistory ??= [];
                _userSettingsService.Settings.SaveDirHistory.Insert(0, _userSettingsService.Settings.SaveDir);
                _userSettingsService.Settings.SaveDir = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _saveDir, value);
        }
    }

    public AppRulesEnum AppFocusPause
    {
        get => _appFoucsPause;
        set
        {
            if (_userSettingsService.Settings.AppFocusPause != value)
            {
                _userSettingsService.Settings.AppFocusPause = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _appFoucsPause, value);
        }
    }

    public AppRulesEnum AppFullscreenPause
    {
        get => _appFullscreenPause;
        set
        {
            if (_userSettingsService.Settings.AppFullscreenPause != value)
            {
                _userSettingsService.Settings.AppFullscreenPause = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _appFullscreenPause, value);
        }
    }

    public AppRulesEnum AppAudioFocusPause
    {
        get => _appAduioFocusPause;
        set
        {
            if (_userSettingsService.Settings.AppAudioFocusPause != value)
            {
                _userSettingsService.Settings.AppAudioFocusPause = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _appAduioFocusPause, value);
        }
    }

    /// <summary>
    /// Named LocalScreenPause but reads and writes the LockScreenPause setting.
    /// </summary>
    public AppRulesEnum LocalScreenPause
    {
        get => _localScreenPause;
        set
        {
            if (_userSettingsService.Settings.LockScreenPause != value)
            {
                _userSettingsService.Settings.LockScreenPause = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _localScreenPause, value);
        }
    }

    public AppRulesEnum BatteryPause
    {
        get => _batteryPause;
        set
        {
            if (_userSettingsService.Settings.BatteryPause != value)
            {
                _userSettingsService.Settings.BatteryPause = value;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _batteryPause, value);
        }
    }

    /// <summary>
    /// A display list only; assigning it does not touch the stored settings.
    /// </summary>
    public List<string> AudioPlayerList
    {
        get => _audioPlayerList;
        set => SetProperty(ref _audioPlayerList, value);
    }

    public int AudioPlayerSelected
    {
        get => _audioPlayerSelected;
        set
        {
            // The device switch happens only for a changed index inside the device list. With
            // three devices, a value of 3 skips the switch and persistence, but SetProperty still
            // stores 3.
            if (_userSettingsService.Settings.AudioPlayerSelected != value && value >= 0 &&
                value < _audioDevices.Count)
            {
                // The system default device is switched before the index is saved, and
                // AudioDeviceChangedEvent is posted afterwards.
                ApplicationVolumeHelper.SetDefaultAudioDevice(_audioDevices[value]);
                _userSettingsService.Settings.AudioPlayerSelected = value;
                UpdateSettingsConfigFile();
                App.GetService<EventBusService>().PostEvent(new AudioDeviceChangedEvent(), true);
            }

            SetProperty(ref _audioPlayerSelected, value);
        }
    }

    /// <summary>
    /// The count and primary index are filled by RefreshSettings from IDisplayService and are not
    /// persisted.
    /// </summary>
    public int DisplayMonitorCount
    {
        get => _displayMonitorCount;
        set => SetProperty(ref _displayMonitorCount, value);
    }

    public int DisplayPrimaryMonitorIndex
    {
        get => _displayPrimaryMonitorIndex;
        set => SetProperty(ref _displayPrimaryMonitorIndex, value);
    }

    public int DisplayMonitorSelected
    {
        get => _displayMonitorSelected;
        set
        {
            // The stored SelectedDisplay is dereferenced here, so it must be non-null before this
            // setter runs.
            if (_userSettingsService.Settings.SelectedDisplay.Index != value)
            {
                var service = App.GetService<IDisplayService>();


                // Finds the monitor whose Index matches and falls back to the primary monitor when
                // none does. The `as` cast yields null if the result is not a DisplayMonitor.
                _userSettingsService.Settings.SelectedDisplay = (service.DisplayMonitors
                        .FirstOrDefault(c => c.Index == value) ?? service.PrimaryDisplayMonitor) as DisplayMonitor;


                App.GetService<IUserBehaviorReader, UserBehaviorProvider>().HasChangedMultiDisplayConfig = true;
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _displayMonitorSelected, value);
        }
    }


    public int PerformanceFps
    {
        get => _performanceFps;
        set
        {
            if (_userSettingsService.Settings.PerformanceFps != value)
            {
                _userSettingsService.Settings.PerformanceFps = value;
                // Sends the new frame rate to the connected engine server, then persists it.
                WallpaperPropertyHelper.ConfigConnectedEngineServer(value);
                UpdateSettingsConfigFile();
            }

            SetProperty(ref _performanceFps, value);
        }
    }

    public int SceneQuality
    {
        get => _sceneQuality;
        set
        {
            if (_userSettingsService.Settings.SceneQuality != value)
            {
                _userSettingsService.Settings.SceneQuality = value;
                UpdateSettingsConfigFile();
                // Started without awaiting, so the setter returns before the RPC call or the
                // confirmation dialog finishes.
                _ = TakeEffectImmediateAsync();
            }

            SetProperty(ref _sceneQuality, value);
        }
    }

    /// <summary>
    /// Connects to the wallpaper service over its named pipe and returns after a warning if the
    /// connection is null or no quality wallpaper file exists. Otherwise it asks the user to
    /// confirm, and only the primary button resets the quality wallpaper. A call from outside the
    /// UI thread is logged but not stopped.
    /// </summary>
    public async Task TakeEffectImmediateAsync()
    {
        if (!ThreadPoolUtils.IsUiThread()) Log.Warning("is not in UI thread");

        var service = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(Common.Rpc.Constants.WallpaperServiceNamePipeName);

        if (service == null) Log.Warning("Cannot connected to wallpaper service, please restart wallpaper service manually.");
        else
        {
            if (!await service.ExistQualityWallpaperAsync())
            {
                Log.Warning("No quality wallpaper file, show default quality setting only");
                return;
            }

            var dialogResult = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                ResourceUtils.GetString("Scene::Setting::OnConfirmChange"),
                ResourceUtils.GetString("Scene::Setting::ChangeSceneQuality"), true,
                null, false, ResourceUtils.GetString("General.OK"), ResourceUtils.GetString("General.Cancel"));
            if (dialogResult == ContentDialogResult.Primary)
                await service.ResetQualityWallpaperAsync();
        }
    }


    /// <summary>
    /// Compared against the user info provider, not the settings service. A change is sent as the
    /// "enableWallpaperPush" key through UserViewModel.UpdateVisitorSetting and never written with
    /// UpdateSettingsConfigFile.
    /// </summary>
    public bool EnableWallpaperPush
    {
        get => _enablePush;
        set
        {
            if (App.GetService<IUserInfoReader, UserInfoProvider>().EnableWallpaperPush() != value)
                App.GetService<UserViewModel>()
                    .UpdateVisitorSetting(new Dictionary<string, object>
                    {
                        { "enableWallpaperPush", value }
                    });
            SetProperty(ref _enablePush, value);
        }
    }

    /// <summary>
    /// Works like EnableWallpaperPush, with the "enableActivityPush" key.
    /// </summary>
    public bool EnableActivityPush
    {
        get => _enableActivityPush;
        set
        {
            if (App.GetService<IUserInfoReader, UserInfoProvider>().EnableActivityPush() != value)
                App.GetService<UserViewModel>()
                    .UpdateVisitorSetting(new Dictionary<string, object>
                    {
                        { "enableActivityPush", value }
                    });
            SetProperty(ref _enableActivityPush, value);
        }
    }

    public AppSettingsViewModel(IUserSettingsService userSettingsService)
    {
        _userSettingsService = userSettingsService;
        // Fills every property from the stored settings right away; because each value equals its
        // stored setting, no file write or side effect runs here.
        RefreshSettings();
    }

    /// <summary>
    /// Pushes stored values through the setters. The audio devices must be loaded before the loop,
    /// because AudioPlayerSelected checks its index against _audioDevices.
    /// </summary>
    public void RefreshSettings()
    {
        AutoStart = _userSettingsService.Settings.AutoStart;
        AudioSilent = _userSettingsService.Settings.AudioSilent;
        AutoUpgrade = _userSettingsService.Settings.AutoUpgrade;
        WallpaperArrangement = (int)_userSettingsService.Settings.WallpaperArrangement;
        AutoSetScreenSaver = _userSettingsService.Settings.ScreenSaverAutoWallpaper;
        AutoSetLockScreen = _userSettingsService.Settings.LockScreenAutoWallpaper;
        SaveDir = _userSettingsService.Settings.SaveDir;
        AppFocusPause = _userSettingsService.Settings.AppFocusPause;
        AppFullscreenPause = _userSettingsService.Settings.AppFullscreenPause;
        AppAudioFocusPause = _userSettingsService.Settings.AppAudioFocusPause;
        LocalScreenPause = _userSettingsService.Settings.LockScreenPause;
        BatteryPause = _userSettingsService.Settings.BatteryPause;
        _audioDevices = ApplicationVolumeHelper.GetAllAudioDevices();
        var audioPlayerList = new List<string>();
        for (var index = 0; index < _audioDevices.Count; index++)
        {
            audioPlayerList.Add(_audioDevices[index].DeviceName);
            // If the system's selected device sits at a different index than the stored one, the
            // setter switches to it, persists it and posts a device event, which brings the stored
            // index in line with the system. If no device is flagged, the previous selection
            // stays.
            if (_audioDevices[index].IsSelected) AudioPlayerSelected = index;
        }

        // Assigned after the loop as a new list, so bound controls receive one complete
        // notification.
        AudioPlayerList = audioPlayerList;


        var displayService = App.GetService<IDisplayService>();

        DisplayMonitorCount = displayService.DisplayMonitors.Count;
        DisplayPrimaryMonitorIndex = displayService.PrimaryDisplayMonitor.Index;
        // Uses the stored display index; if that index is no longer present, the setter falls back
        // to the primary monitor.
        DisplayMonitorSelected = _userSettingsService.Settings.SelectedDisplay.Index;


        PerformanceFps = _userSettingsService.Settings.PerformanceFps;

        // SceneQuality equals its stored value here, so the quality-reset dialog is not triggered.
        SceneQuality = _userSettingsService.Settings.SceneQuality;

        EnableWallpaperPush = App.GetService<IUserInfoReader, UserInfoProvider>().EnableWallpaperPush();
        EnableActivityPush = App.GetService<IUserInfoReader, UserInfoProvider>().EnableActivityPush();
    }

    public void ReloadLocalSettings()
    {
        // Reloads the settings from storage first, so RefreshSettings then reflects what is on
        // disk rather than what is in memory.
        _userSettingsService.Load<ISettingsModel>();
        RefreshSettings();
    }
}
