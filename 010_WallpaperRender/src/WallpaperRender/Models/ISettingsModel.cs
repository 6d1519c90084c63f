using Common.Consts;
using Common.Display;

namespace WallpaperRender.Models;

/// <summary>
/// The user's settings as the renderer and the server read them.
/// </summary>
public interface ISettingsModel
{
    WallpaperArrangement WallpaperArrangement { get; set; }
    DisplayMonitor SelectedDisplay { get; set; }
    int PerformanceFps { get; set; }
    int SceneQuality { get; set; }
    int WallpaperScaling { get; set; }
    int WallpaperWaitTime { get; set; }
    InputForwardMode InputForward { get; set; }
    bool MouseInputMovAlways { get; set; }
    TaskbarTheme SystemTaskbarTheme { get; set; }
    bool DesktopAutoWallpaper { get; set; }
    bool LockScreenAutoWallpaper { get; set; }
    bool ScreenSaverAutoWallpaper { get; set; }
    WallpaperLayoutModel ScreensaverWallpaperLayout { get; set; }
    bool AutoStart { get; set; }
    bool AutoUpgrade { get; set; }
    bool AudioSilent { get; set; }
    int AudioPlayerSelected { get; set; }
    string SaveDir { get; set; }
    List<string> SaveDirHistory { get; set; }
    AppRulesEnum LockScreenPause { get; set; }
    AppRulesEnum BatteryPause { get; set; }
    AppRulesEnum AppFocusPause { get; set; }
    AppRulesEnum AppAudioFocusPause { get; set; }
    AppRulesEnum AppFullscreenPause { get; set; }
    bool IsVideoBackgroundProcess { get; set; }
    bool? IsCloseNewbieGuide { get; set; }
    bool AlwaysShowProperties { get; set; }
}
