using Common.Consts;
using Common.Display;

namespace WallpaperRender.Models;

/// <summary>
/// The user's settings as stored in the settings file (JSON).
/// </summary>
public class SettingsModel : ISettingsModel
{
    public WallpaperArrangement WallpaperArrangement { get; set; }
    public DisplayMonitor SelectedDisplay { get; set; }
    public int PerformanceFps { get; set; }
    public int SceneQuality { get; set; }
    public int WallpaperScaling { get; set; }
    public int WallpaperWaitTime { get; set; }
    public InputForwardMode InputForward { get; set; }
    public bool MouseInputMovAlways { get; set; }
    public TaskbarTheme SystemTaskbarTheme { get; set; }
    public bool DesktopAutoWallpaper { get; set; }
    public bool LockScreenAutoWallpaper { get; set; }
    public bool ScreenSaverAutoWallpaper { get; set; }
    public WallpaperLayoutModel ScreensaverWallpaperLayout { get; set; }
    public bool AutoStart { get; set; }
    public bool AutoUpgrade { get; set; }
    public bool AudioSilent { get; set; }
    public int AudioPlayerSelected { get; set; }
    public string SaveDir { get; set; }
    public List<string> SaveDirHistory { get; set; } = new List<string>();
    public AppRulesEnum LockScreenPause { get; set; }
    public AppRulesEnum BatteryPause { get; set; }
    public AppRulesEnum AppFocusPause { get; set; }
    public AppRulesEnum AppAudioFocusPause { get; set; }
    public AppRulesEnum AppFullscreenPause { get; set; }
    public bool IsVideoBackgroundProcess { get; set; }
    public bool? IsCloseNewbieGuide { get; set; }
    public bool AlwaysShowProperties { get; set; }
}
