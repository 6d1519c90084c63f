/*
 * Groups string constants by use into static classes, plus one int constant and one method. Each
 * string value is its class name, a dot and the member name, so no two members anywhere in these
 * tables share a value, even where member names repeat. All but EndpointHelper's value are const:
 * they are fixed at compile time, can be used in switch case labels and attribute arguments, and
 * need no initialization before they are read.
 */
namespace PrideNo
{
    // Constant tables PrideNo's code reads (sensor keys, dialog texts, help links, folder and file
    // names, setting keys). Their values are not in the repository: each member is a placeholder
    // made from its own class and name, so values stay distinct and stable.

    internal static class ConstantKeys
    {
        /// <summary>
        /// Within ConstantKeys the values are unique because the member names are. Across classes
        /// the prefix keeps this Separator distinct from FileNameConst.Separator, so each caller
        /// gets the value of the class it names.
        /// </summary>
        public const string BackPage = "ConstantKeys.BackPage";
        public const string Entrance = "ConstantKeys.Entrance";
        public const string ForwardPage = "ConstantKeys.ForwardPage";
        public const string FromUu = "ConstantKeys.FromUu";
        public const string IsRecommendFirst = "ConstantKeys.IsRecommendFirst";
        public const string Manual = "ConstantKeys.Manual";
        public const string MultiResolution = "ConstantKeys.MultiResolution";
        public const string OptimizeLevel = "ConstantKeys.OptimizeLevel";
        /// <summary>
        /// Purchased and ResourcePrice, like every key here, hold no number in their values, so
        /// int.Parse or decimal.Parse on the value itself would throw FormatException.
        /// </summary>
        public const string Purchased = "ConstantKeys.Purchased";
        public const string QuotePlatformCreator = "ConstantKeys.QuotePlatformCreator";
        public const string QuotePlatformCreatorID = "ConstantKeys.QuotePlatformCreatorID";
        public const string ResolutionPreference = "ConstantKeys.ResolutionPreference";
        public const string ResourceBigType = "ConstantKeys.ResourceBigType";
        public const string ResourceFormat = "ConstantKeys.ResourceFormat";
        public const string ResourceID = "ConstantKeys.ResourceID";
        public const string ResourceName = "ConstantKeys.ResourceName";
        public const string ResourcePrice = "ConstantKeys.ResourcePrice";
        public const string ResourceType = "ConstantKeys.ResourceType";
        public const string SearchSort = "ConstantKeys.SearchSort";
        /// <summary>
        /// Separator holds the whole prefixed name, not a single character, so splitting or joining
        /// text with it uses that full string as the delimiter.
        /// </summary>
        public const string Separator = "ConstantKeys.Separator";
        public const string Unknown = "ConstantKeys.Unknown";
        public const string ZeroCopy = "ConstantKeys.ZeroCopy";
    }

    /// <summary>
    /// GeneralConst mixes help-link names, button texts and tip names. Every value, the Url-named
    /// ones included, is a class-prefixed name with no scheme, so none of them parses as an
    /// absolute URI.
    /// </summary>
    internal static class GeneralConst
    {
        public const string AutoStartBannedStatusAllBannedHelpUrl = "GeneralConst.AutoStartBannedStatusAllBannedHelpUrl";
        public const string AutoStartBannedStatusRegisterBannedHelpUrl = "GeneralConst.AutoStartBannedStatusRegisterBannedHelpUrl";
        public const string AutoStartBannedStatusTaskMgnHelpUrl = "GeneralConst.AutoStartBannedStatusTaskMgnHelpUrl";
        public const string AutoStartTipsUrl = "GeneralConst.AutoStartTipsUrl";
        /// <summary>
        /// The button and tip values contain no braces, so string.Format returns them unchanged.
        /// </summary>
        public const string BTN_TEXT_CANCEL = "GeneralConst.BTN_TEXT_CANCEL";
        public const string BTN_TEXT_CONFIRM = "GeneralConst.BTN_TEXT_CONFIRM";
        public const string BTN_TEXT_CONTINUE = "GeneralConst.BTN_TEXT_CONTINUE";
        public const string BTN_TEXT_UPGRADE = "GeneralConst.BTN_TEXT_UPGRADE";
        public const string CHECK_ENGINE_RENDER_TIPS = "GeneralConst.CHECK_ENGINE_RENDER_TIPS";
        public const string DEVIDE_TIPS = "GeneralConst.DEVIDE_TIPS";
        public const string ENGINE_RENDER_DEMOTE_TIPS = "GeneralConst.ENGINE_RENDER_DEMOTE_TIPS";
        public const string EnginePlayerUpgradeHelpUrl = "GeneralConst.EnginePlayerUpgradeHelpUrl";
        public const string FIRST_SET_WALLPAPER_TIPS = "GeneralConst.FIRST_SET_WALLPAPER_TIPS";
        public const string FIRST_USE_ALBUM_GUIDE_TIPS = "GeneralConst.FIRST_USE_ALBUM_GUIDE_TIPS";
        public const string FULL_SCREEN_TIPS = "GeneralConst.FULL_SCREEN_TIPS";
        public const string HARDWARE_MODE_SOFTWARE = "GeneralConst.HARDWARE_MODE_SOFTWARE";
        public const string HTML_INTERACTION_GAME = "GeneralConst.HTML_INTERACTION_GAME";
        public const string LOGIN_SCENE_MANUAL_SET_WALLPAPER = "GeneralConst.LOGIN_SCENE_MANUAL_SET_WALLPAPER";
        public const string LOGIN_SCENE_MANUAL_SET_WALLPAPER_PREVIEW = "GeneralConst.LOGIN_SCENE_MANUAL_SET_WALLPAPER_PREVIEW";
        public const string MODULE_RENDER = "GeneralConst.MODULE_RENDER";
        public const string STR_SET_FAILED = "GeneralConst.STR_SET_FAILED";
        public const string STR_SET_FAILED_TEXT = "GeneralConst.STR_SET_FAILED_TEXT";
        public const string STR_SET_FAILED_TIPS = "GeneralConst.STR_SET_FAILED_TIPS";
        public const string WEB_DIALOG_TYPE_BATTERY_TIPS = "GeneralConst.WEB_DIALOG_TYPE_BATTERY_TIPS";
        public const string WEB_DIALOG_TYPE_WALLPAPER_LOGIN_TIPS = "GeneralConst.WEB_DIALOG_TYPE_WALLPAPER_LOGIN_TIPS";
    }

    /// <summary>
    /// FileNameConst values contain a dot after the class name, so Path.GetExtension on a path
    /// ending in one returns the member part: ".WallpaperCoverDir" for WallpaperCoverDir.
    /// </summary>
    internal static class FileNameConst
    {
        public const string BlendBackgroundSuffix = "FileNameConst.BlendBackgroundSuffix";
        public const string BlendForegroundSuffix = "FileNameConst.BlendForegroundSuffix";
        public const string Separator = "FileNameConst.Separator";
        public const string WallpaperBlendDir = "FileNameConst.WallpaperBlendDir";
        public const string WallpaperCoverDir = "FileNameConst.WallpaperCoverDir";
        public const string WallpaperExtractCacheDir = "FileNameConst.WallpaperExtractCacheDir";
        public const string WallpaperExtractDir = "FileNameConst.WallpaperExtractDir";
        public const string WallpaperPackageDir = "FileNameConst.WallpaperPackageDir";
        public const string WallpaperPackageTempDir = "FileNameConst.WallpaperPackageTempDir";
        /// <summary>
        /// WebpExtension has no leading dot, so appending it adds the whole text: "a" becomes
        /// "aFileNameConst.WebpExtension".
        /// </summary>
        public const string WebpExtension = "FileNameConst.WebpExtension";
    }

    internal static class SetWallpaperExt
    {
        public const string EXT_GAME_ID = "SetWallpaperExt.EXT_GAME_ID";
        public const string EXT_GAME_NAME = "SetWallpaperExt.EXT_GAME_NAME";
        public const string EXT_GUIDE_TOASTS = "SetWallpaperExt.EXT_GUIDE_TOASTS";
        public const string EXT_IS_RETRY = "SetWallpaperExt.EXT_IS_RETRY";
    }

    internal static class LocalWallpaperSensorConstants
    {
        public const string IMPORT_CHOICE_DESIGN = "LocalWallpaperSensorConstants.IMPORT_CHOICE_DESIGN";
        public const string IMPORT_CHOICE_HTML = "LocalWallpaperSensorConstants.IMPORT_CHOICE_HTML";
        public const string IMPORT_CHOICE_VIDEO = "LocalWallpaperSensorConstants.IMPORT_CHOICE_VIDEO";
        public const string IMPORT_ENTRANCE_CHOICE_KEY = "LocalWallpaperSensorConstants.IMPORT_ENTRANCE_CHOICE_KEY";
        public const string IMPORT_ENTRANCE_KEY = "LocalWallpaperSensorConstants.IMPORT_ENTRANCE_KEY";
        public const string LOCAL_WALLPAPER_IMPORT_ENTRANCE_CHOICE_SELECTED = "LocalWallpaperSensorConstants.LOCAL_WALLPAPER_IMPORT_ENTRANCE_CHOICE_SELECTED";
    }

    /// <summary>
    /// FileNames values contain no directory separator, so Path.Combine(folder,
    /// FileNames.JsonDataPath) yields a single entry directly inside folder, not a nested path.
    /// </summary>
    internal static class FileNames
    {
        public const string BinLocalServer = "FileNames.BinLocalServer";
        public const string JsonDataPath = "FileNames.JsonDataPath";
        public const string PauseInfoDir = "FileNames.PauseInfoDir";
    }

    internal static class KeyNames
    {
        /// <summary>
        /// Uuid is a key text, not a GUID: Guid.TryParse on its value returns false.
        /// </summary>
        public const string Uuid = "KeyNames.Uuid";
    }

    internal static class ConfigKeys
    {
        public const string SearchSortKey = "ConfigKeys.SearchSortKey";
        /// <summary>
        /// SearchSortNew and SearchSortOld differ, so a stored sort setting equals exactly one of
        /// them; ConstantKeys.SearchSort is a third, separate value.
        /// </summary>
        public const string SearchSortNew = "ConfigKeys.SearchSortNew";
        public const string SearchSortOld = "ConfigKeys.SearchSortOld";
    }

    internal static class StartupLogicKeys
    {
        public const string AllEnabled = "StartupLogicKeys.AllEnabled";
        public const string BroadcastLog = "StartupLogicKeys.BroadcastLog";
    }

    /// <summary>
    /// ErrorEvents is the only table holding an int; as a const, its value is copied into every use
    /// when compiled.
    /// </summary>
    internal static class ErrorEvents
    {
        // An error code (EngineClient.PostClientErrorAsync's errorCode); the server's code is not in
        // the repository: a placeholder, the entry's index in this table.
        public const int Render_Level_Engine_Env = 1;
    }

    /// <summary>
    /// DataBurryPoints.WPROGRAM_VALUE and RegistryKeys.WPROGRAM_VALUE share a member name but not a
    /// value, because their class prefixes differ.
    /// </summary>
    internal static class DataBurryPoints
    {
        public const string LOCAL_FILE = "DataBurryPoints.LOCAL_FILE";
        public const string WPROGRAM_VALUE = "DataBurryPoints.WPROGRAM_VALUE";
    }

    /// <summary>
    /// No value in this table or the next contains a backslash. Used as a subkey name, each
    /// therefore stays one level, since the registry splits key paths only at backslashes.
    /// </summary>
    internal static class RegistryKeys
    {
        public const string WPROGRAM_VALUE = "RegistryKeys.WPROGRAM_VALUE";
    }

    internal static class RegConstants
    {
        /// <summary>
        /// REGISTRY_NAME_CAROUSEL_CARDINAL likewise has no backslash, so it forms a single registry
        /// name.
        /// </summary>
        public const string REGISTRY_NAME_CAROUSEL_CARDINAL = "RegConstants.REGISTRY_NAME_CAROUSEL_CARDINAL";
    }

    internal static class CompatFormat
    {
        public const string CompatFormatKey = "CompatFormat.CompatFormatKey";
    }

    internal static class PageNavigationHelper
    {
        public const string KEY_TAB_SCROLL_TO_SELECTED_ITEM = "PageNavigationHelper.KEY_TAB_SCROLL_TO_SELECTED_ITEM";
    }

    /// <summary>
    /// UiAssets values hold no folder or file type of their own: none contains a slash, and
    /// Path.GetExtension on MainIconPath's value returns ".MainIconPath".
    /// </summary>
    internal static class UiAssets
    {
        public const string MainIconPath = "UiAssets.MainIconPath";
        /// <summary>
        /// The UI_ numbers exist only in the names. Nothing here indexes by them, so the gaps
        /// between them leave no empty slots.
        /// </summary>
        public const string UI_0010 = "UiAssets.UI_0010";
        public const string UI_0017 = "UiAssets.UI_0017";
        public const string UI_0047 = "UiAssets.UI_0047";
        public const string UI_0053 = "UiAssets.UI_0053";
        public const string UI_0061 = "UiAssets.UI_0061";
        public const string UI_0062 = "UiAssets.UI_0062";
        public const string UI_0063 = "UiAssets.UI_0063";
        public const string UI_0064 = "UiAssets.UI_0064";
        public const string UI_0065 = "UiAssets.UI_0065";
        public const string UI_0067 = "UiAssets.UI_0067";
        public const string UI_0089 = "UiAssets.UI_0089";
        public const string UI_0120 = "UiAssets.UI_0120";
        public const string UI_0127 = "UiAssets.UI_0127";
        public const string UI_0130 = "UiAssets.UI_0130";
        public const string UI_0131 = "UiAssets.UI_0131";
        public const string UI_0132 = "UiAssets.UI_0132";
        public const string UI_0133 = "UiAssets.UI_0133";
        public const string UI_0134 = "UiAssets.UI_0134";
        public const string UI_0153 = "UiAssets.UI_0153";
        public const string UI_0154 = "UiAssets.UI_0154";
        public const string UI_0155 = "UiAssets.UI_0155";
        public const string UI_0156 = "UiAssets.UI_0156";
    }

    internal static class TrackPropNames
    {
        public const string CrashCode = "TrackPropNames.CrashCode";
        public const string CrashName = "TrackPropNames.CrashName";
        public const string ErrorMessage = "TrackPropNames.ErrorMessage";
        public const string EventValue = "TrackPropNames.EventValue";
        public const string Msg = "TrackPropNames.Msg";
        /// <summary>
        /// MsgSource is nested, so its values carry both class names, as in
        /// TrackPropNames.MsgSource.GlobalMsg, and never equal a TrackPropNames member of the same
        /// name.
        /// </summary>
        public static class MsgSource
        {
            public const string GlobalMsg = "TrackPropNames.MsgSource.GlobalMsg";
            public const string WallpaperApply = "TrackPropNames.MsgSource.WallpaperApply";
        }
        /// <summary>
        /// isCloseNewbieGuid keeps its lower-case first letter in the value too, so an ordinal
        /// comparison must match that exact case.
        /// </summary>
        public const string isCloseNewbieGuid = "TrackPropNames.isCloseNewbieGuid";
    }

    internal static class TrackEventNames
    {
        public const string ApplyWallpaper = "TrackEventNames.ApplyWallpaper";
        public const string EditorClick = "TrackEventNames.EditorClick";
        public const string UpgradeButtonClick = "TrackEventNames.UpgradeButtonClick";
        public const string UpgradeWindowOpen = "TrackEventNames.UpgradeWindowOpen";
    }

    internal static class TrackViewNames
    {
        public const string Index = "TrackViewNames.Index";
        /// <summary>
        /// TrackEventNames and TrackViewNames are separate tables. Upgrade here differs from
        /// TrackEventNames.UpgradeWindowOpen and UpgradeButtonClick, even though all of them
        /// contain the same word.
        /// </summary>
        public const string Upgrade = "TrackViewNames.Upgrade";
    }

    /// <summary>
    /// SensorsEvents also holds Reason and SearchContent. Being plain distinct strings, they carry
    /// nothing in the table that sets them apart from the other members.
    /// </summary>
    internal static class SensorsEvents
    {
        public const string BehaviorRegistry = "SensorsEvents.BehaviorRegistry";
        public const string ClickActivityEntrance = "SensorsEvents.ClickActivityEntrance";
        public const string ClickSearchSource = "SensorsEvents.ClickSearchSource";
        public const string DecompressionFail = "SensorsEvents.DecompressionFail";
        public const string EnterHomepage = "SensorsEvents.EnterHomepage";
        public const string EnterProductMyPage = "SensorsEvents.EnterProductMyPage";
        public const string EnterSelf = "SensorsEvents.EnterSelf";
        public const string HomePopupSearchPopClick = "SensorsEvents.HomePopupSearchPopClick";
        public const string IhuToolSetFail = "SensorsEvents.IhuToolSetFail";
        public const string IhuToolSetStart = "SensorsEvents.IhuToolSetStart";
        public const string IhuToolSetSucceed = "SensorsEvents.IhuToolSetSucceed";
        /// <summary>
        /// The lock-screen members come as Start, Succeed and Fail, like the wallpaper and
        /// IhuToolSet ones, plus an AuthFailed member; each is its own value.
        /// </summary>
        public const string LockScreenAuthFailed = "SensorsEvents.LockScreenAuthFailed";
        public const string LockScreenSetFail = "SensorsEvents.LockScreenSetFail";
        public const string LockScreenSetStart = "SensorsEvents.LockScreenSetStart";
        public const string LockScreenSetSucceed = "SensorsEvents.LockScreenSetSucceed";
        public const string Reason = "SensorsEvents.Reason";
        public const string SearchContent = "SensorsEvents.SearchContent";
        public const string WallpaperAuthFailed = "SensorsEvents.WallpaperAuthFailed";
        public const string WallpaperDownloadResume = "SensorsEvents.WallpaperDownloadResume";
        public const string WallpaperRecord = "SensorsEvents.WallpaperRecord";
        public const string WallpaperSetFail = "SensorsEvents.WallpaperSetFail";
        public const string WallpaperSetStart = "SensorsEvents.WallpaperSetStart";
        public const string WallpaperSetSucceed = "SensorsEvents.WallpaperSetSucceed";
    }


    internal static class UiConst
    {
        /// <summary>
        /// TestWallpaperId is text, not a number, so int.Parse on it throws FormatException, and
        /// comparisons against it are string comparisons.
        /// </summary>
        public const string TestWallpaperId = "UiConst.TestWallpaperId";
        public const string AutoDownloadWallpaperTitle = "UiConst.AutoDownloadWallpaperTitle";
    }

    internal static class CommonConstants
    {
        /// <summary>
        /// WebFirstpage has no scheme, so Uri.TryCreate with UriKind.Absolute fails on it.
        /// </summary>
        public const string WebFirstpage = "CommonConstants.WebFirstpage";
    }

    // The pipe name the server process serves its common service on is hidden in the server's own
    // table: a placeholder made from the method's name.
    internal static class EndpointHelper
    {
        /// <summary>
        /// Unlike the tables above, this is a method, not a const, so it cannot appear in a switch
        /// case label or an attribute. Each call still returns the same interned literal.
        /// </summary>
        public static string GetDDWallpaperCommonPipeServer() => "EndpointHelper.GetDDWallpaperCommonPipeServer";
    }

}
