namespace Common.Interface;

/// <summary>
/// Config.Net settings interface over the behaviour records JSON file; every property reads and
/// writes one key of the file. Id lists are stored as comma-joined strings.
/// </summary>
public interface IBehaviorRecords
{
    bool HasChangedMultiDisplayConfig { get; set; }
    bool HasTriggeredScreenSaverConfigure { get; set; }
    bool HasConfigWallpaperProperty { get; set; }
    int HasShownUpgradeVersion { get; set; }
    bool HasShownWallpaperGuide { get; set; }
    bool HasClosedWallpaperGuide { get; set; }
    bool HasClosedQualityGuide { get; set; }
    bool HasShownWallpaperMouseGuide { get; set; }
    bool HasClosedWallpaperMouseGuide { get; set; }
    bool HasShownWallpaperMusicGuide { get; set; }
    bool HasClosedWallpaperMusicGuide { get; set; }
    bool HasShownWallpaperCustomGuide { get; set; }
    bool HasClosedWallpaperCustomGuide { get; set; }
    bool HasShownWallpaperTimeGuide { get; set; }
    bool HasClosedWallpaperTimeGuide { get; set; }
    bool HasShownWallpaperMonitorGuide { get; set; }
    bool HasClosedWallpaperMonitorGuide { get; set; }
    bool HasShownWallpaperCloudMusicGuide { get; set; }
    bool HasClosedWallpaperCloudMusicGuide { get; set; }
    bool HasShownWallpaperGameGuide { get; set; }
    bool HasClosedWallpaperGameGuide { get; set; }
    bool HasShownWallpaperHarmonizationGuide { get; set; }
    bool HasClosedWallpaperHarmonizationGuide { get; set; }
    bool HasShownCloudMusicLoginGuide { get; set; }
    bool HasGuidedCloudMusicLoginFromWallpaper { get; set; }
    bool HasShownWallpaperFirstSet { get; set; }
    bool HasShownDeviceRequirement { get; set; }
    bool HasShownWallpaperUseAlbum { get; set; }
    bool HasAppLastCrashed { get; set; }
    bool HasTriggeredAlwaysShowProperty { get; set; }
    bool HasSetDefaultSceneQuality { get; set; }
    bool NotShowUserPropertiesPausedDialog { get; set; }
    bool HasSetWallpaperUseVisitor { get; set; }
    bool HasShownBaterryDialog { get; set; }
    bool NeverShowBaterryDialog { get; set; }
    bool HasShownAutoStartDialogAfterAppOpen { get; set; }
    bool HasShownAutoStartDialogAfterWallpaperOpen { get; set; }
    string GameBindTipsNeverNotifyWallpaperIds { get; set; }
    string GamePrivacyTipsNeverNotifyWallpaperIds { get; set; }
    bool HasShownGameWallpaperVisitorLoginGuide { get; set; }
    string HasShownGameWallpaperLoginGuideGameIds { get; set; }
    string LastOpenAppTime { get; set; }
}
