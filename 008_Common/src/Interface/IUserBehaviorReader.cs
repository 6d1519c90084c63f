namespace Common.Interface;

/// <summary>
/// Per-user behaviour flags (guides shown, dialogs dismissed, ...) read from the behaviour
/// records file; setters write the file and raise ChangedHandler.
/// </summary>
public interface IUserBehaviorReader
{
    event EventHandler? ChangedHandler;
    void Refresh();
    bool IsFirstOpenOfToday { get; }
    bool HasChangedMultiDisplayConfig { get; }
    bool HasTriggeredScreenSaverConfigure { get; }
    bool HasConfigWallpaperProperty { get; }
    int HasShownUpgradeVersion { get; }
    bool HasShownWallpaperGuide { get; }
    bool HasClosedWallpaperGuide { get; }
    bool HasClosedQualityGuide { get; }
    bool HasShownWallpaperMouseGuide { get; }
    bool HasClosedWallpaperMouseGuide { get; }
    bool HasShownWallpaperMusicGuide { get; }
    bool HasClosedWallpaperMusicGuide { get; }
    bool HasShownWallpaperCustomGuide { get; }
    bool HasClosedWallpaperCustomGuide { get; }
    bool HasShownWallpaperTimeGuide { get; }
    bool HasClosedWallpaperTimeGuide { get; }
    bool HasShownWallpaperMonitorGuide { get; }
    bool HasClosedWallpaperMonitorGuide { get; }
    bool HasShownWallpaperCloudMusicGuide { get; }
    bool HasClosedWallpaperCloudMusicGuide { get; }
    bool HasShownWallpaperGameGuide { get; }
    bool HasClosedWallpaperGameGuide { get; }
    bool HasShownWallpaperHarmonizationGuide { get; }
    bool HasClosedWallpaperHarmonizationGuide { get; }
    bool HasShownCloudMusicLoginGuide { get; }
    bool HasGuidedCloudMusicLoginFromWallpaper { get; }
    bool HasShownWallpaperFirstSet { get; }
    bool HasShownDeviceRequirement { get; }
    bool HasShownWallpaperUseAlbum { get; }
    bool HasAppLastCrashed { get; set; }
    bool HasTriggeredAlwaysShowProperty { get; set; }
    bool HasSetDefaultSceneQuality { get; set; }
    bool NotShowUserPropertiesPausedDialog { get; set; }
    bool HasSetWallpaperUseVisitor { get; set; }
    bool HasShownBaterryDialog { get; set; }
    bool NeverShowBaterryDialog { get; set; }
    bool HasShownAutoStartDialogAfterAppOpen { get; set; }
    bool HasShownAutoStartDialogAfterWallpaperOpen { get; set; }
    bool HasShownGameWallpaperVisitorLoginGuide { get; set; }
    bool HasShownGameWallpaperLoginGuide { get; set; }
}
