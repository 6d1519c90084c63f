namespace ElbeLix;

/// <summary>
/// Hidden-string table LogicSettingKeys. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class LogicSettingKeys
{
    public const string Boot = "LogicSettingKeys.Boot";

    public const string DESKTOP_SETTING = "LogicSettingKeys.DESKTOP_SETTING";

    public const string DesktopMaxDynamicWallpaperCount = "LogicSettingKeys.DesktopMaxDynamicWallpaperCount";

    public const string EnableDesktopInputHook = "LogicSettingKeys.EnableDesktopInputHook";

    public const string EnableDesktopInputIme = "LogicSettingKeys.EnableDesktopInputIme";

    public const string EnableHdrRenderingWallpaper = "LogicSettingKeys.EnableHdrRenderingWallpaper";

    public const string EnableMouseLeaveHook = "LogicSettingKeys.EnableMouseLeaveHook";

    public const string EnableSceneWallpaperTopLevel = "LogicSettingKeys.EnableSceneWallpaperTopLevel";

    public const string GroupSilentUpgrade = "LogicSettingKeys.GroupSilentUpgrade";

    public const string KeySilentUpgradeCheckIntervalMinutes = "LogicSettingKeys.KeySilentUpgradeCheckIntervalMinutes";

    public const string SilentUpgradeCheckIntervalMinutes = "LogicSettingKeys.SilentUpgradeCheckIntervalMinutes";

    public const string TEST_SETTING = "LogicSettingKeys.TEST_SETTING";
}
