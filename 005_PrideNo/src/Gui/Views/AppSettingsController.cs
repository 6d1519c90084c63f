namespace PrideNo.Gui.Views;

/// <summary>
/// Keys of the app-settings items a caller asks the settings page to scroll to
/// (PageNavigationHelper.KEY_TAB_SCROLL_TO_SELECTED_ITEM). The item keys are not in the repository:
/// placeholders made from their own names.
/// </summary>
internal static class AppSettingsController
{
    public const string FullScreenPauseRuleKey = "AppSettingsController.FullScreenPauseRuleKey";
    public const string FirstSetWallpaperKey = "AppSettingsController.FirstSetWallpaperKey";
}
