/*
 * Builds a text table lazily: each property returns its cell slot once filled, and otherwise calls
 * Load with its own slot index and its own name. Load stores the built text in that slot, so later
 * reads return the same string instance without building it again.
 */
namespace Common.UI;

/// <summary>
/// PrideNo's hidden UI text table named `Common.UI.Lang` by its callers (MainWindow, the screen
/// chooser and production status view models). The table's data is not in the repository: each
/// entry reads its cache slot and otherwise loads itself, which, with no data present, is a
/// placeholder made from the entry's own name.
/// </summary>
internal static class Lang
{
    /// <summary>
    /// One slot per property, indexed 0 to 31 in declaration order. A new property needs the array
    /// grown and an unused index, because two properties sharing an index would both return
    /// whichever text was cached first.
    /// </summary>
    private static readonly string[] cell = new string[32];

    /// <summary>
    /// Builds the text from the key and caches it before returning it; nothing else writes the
    /// array. Concurrent first reads may both call it: each stores an equal string and the last
    /// write stays.
    /// </summary>
    private static string Load(int index, string key)
    {
        // Because key comes from nameof, renaming a property changes its text: Host_MessageBox_Yes
        // yields "Lang.Host_MessageBox_Yes".
        string value = "Lang." + key;
        cell[index] = value;
        return value;
    }

    /// <summary>
    /// On the first read cell[0] is null, so ?? calls Load(0, ...), which fills cell[0], and every
    /// later read stops at cell[0]. The index in the indexer and the one passed to Load must match,
    /// or the slot that is read never gets filled and Load runs on every read.
    /// </summary>
    public static string ChooseScreenViewModel_CurrentDisplayEvent_CurrentDisplayEvent_failed_to_load => cell[0] ?? Load(0, nameof(ChooseScreenViewModel_CurrentDisplayEvent_CurrentDisplayEvent_failed_to_load));
    public static string ChooseScreenViewModel_CurrentDisplayInit_ComboboxItem_display_monitor => cell[1] ?? Load(1, nameof(ChooseScreenViewModel_CurrentDisplayInit_ComboboxItem_display_monitor));
    public static string ChooseScreenViewModel_CurrentDisplayInit_LockscreenTips_lock_screen_settings_on_1_screen_multi => cell[2] ?? Load(2, nameof(ChooseScreenViewModel_CurrentDisplayInit_LockscreenTips_lock_screen_settings_on_1_screen_multi));
    public static string ChooseScreenViewModel_CurrentDisplayInit_LockscreenTips_lock_screen_settings_on_1_screen_single => cell[3] ?? Load(3, nameof(ChooseScreenViewModel_CurrentDisplayInit_LockscreenTips_lock_screen_settings_on_1_screen_single));
    public static string ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel2_ScreenImage_lock_screen_settings_choose_screen_image => cell[4] ?? Load(4, nameof(ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel2_ScreenImage_lock_screen_settings_choose_screen_image));
    public static string ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel2_Text_multiple_screens_display_monitor => cell[5] ?? Load(5, nameof(ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel2_Text_multiple_screens_display_monitor));
    public static string ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_ScreenImage_lock_screen_settings_choose_screen_image => cell[6] ?? Load(6, nameof(ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_ScreenImage_lock_screen_settings_choose_screen_image));
    public static string ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_Text_one_screen_multi => cell[7] ?? Load(7, nameof(ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_Text_one_screen_multi));
    public static string ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_Text_one_screen_single => cell[8] ?? Load(8, nameof(ChooseScreenViewModel_CurrentDisplayInit_displayItemViewModel_Text_one_screen_single));
    public static string ChooseScreenViewModel_CurrentDisplayInit_screenNameType_ScreenItem_8k0r_main => cell[9] ?? Load(9, nameof(ChooseScreenViewModel_CurrentDisplayInit_screenNameType_ScreenItem_8k0r_main));
    public static string ChooseScreenViewModel_CurrentDisplayInit_screenNameType_lock_settings_main1 => cell[10] ?? Load(10, nameof(ChooseScreenViewModel_CurrentDisplayInit_screenNameType_lock_settings_main1));
    /// <summary>
    /// Slot indices follow the alphabetical order of the names here. A new entry can take index 32
    /// at the end, with the array grown, without renumbering the others.
    /// </summary>
    public static string Host_MessageBox_Yes => cell[11] ?? Load(11, nameof(Host_MessageBox_Yes));
    public static string MainWindow_ClearDataEnv => cell[12] ?? Load(12, nameof(MainWindow_ClearDataEnv));
    public static string MainWindow_ClearDataMode => cell[13] ?? Load(13, nameof(MainWindow_ClearDataMode));
    public static string MainWindow_ClearDataSign => cell[14] ?? Load(14, nameof(MainWindow_ClearDataSign));
    public static string MainWindow_ClearDataTitle => cell[15] ?? Load(15, nameof(MainWindow_ClearDataTitle));
    public static string MainWindow_ClearDataVersion => cell[16] ?? Load(16, nameof(MainWindow_ClearDataVersion));
    public static string MainWindow_ContinueInstall => cell[17] ?? Load(17, nameof(MainWindow_ContinueInstall));
    public static string MainWindow_PluginNotInstalledMessage => cell[18] ?? Load(18, nameof(MainWindow_PluginNotInstalledMessage));
    public static string MainWindow_PluginNotInstalledTitle => cell[19] ?? Load(19, nameof(MainWindow_PluginNotInstalledTitle));
    public static string MainWindow_TextInstallOrUpgradeFailure => cell[20] ?? Load(20, nameof(MainWindow_TextInstallOrUpgradeFailure));
    public static string MainWindow_TextOk => cell[21] ?? Load(21, nameof(MainWindow_TextOk));
    public static string MainWindow_TextPlugin => cell[22] ?? Load(22, nameof(MainWindow_TextPlugin));
    public static string MainWindow_TextPluginInstallException => cell[23] ?? Load(23, nameof(MainWindow_TextPluginInstallException));
    public static string MainWindow_TextSorry => cell[24] ?? Load(24, nameof(MainWindow_TextSorry));
    public static string MainWindow_ToLogin => cell[25] ?? Load(25, nameof(MainWindow_ToLogin));
    public static string MainWindow_WallpaperApplyTitle => cell[26] ?? Load(26, nameof(MainWindow_WallpaperApplyTitle));
    public static string MainWindow_WallpaperBlocker => cell[27] ?? Load(27, nameof(MainWindow_WallpaperBlocker));
    public static string MainWindow_WallpaperPreview => cell[28] ?? Load(28, nameof(MainWindow_WallpaperPreview));
    /// <summary>
    /// These last three names have no screen or window prefix, so their text is "Lang." plus the
    /// bare name.
    /// </summary>
    public static string MandatoryTaking => cell[29] ?? Load(29, nameof(MandatoryTaking));
    public static string SymbolLeftParentheses => cell[30] ?? Load(30, nameof(SymbolLeftParentheses));
    /// <summary>
    /// Index 31 is the array's last slot; a property given index 32 or more would throw
    /// IndexOutOfRangeException on its first read.
    /// </summary>
    public static string WillBeCrossTaken => cell[31] ?? Load(31, nameof(WillBeCrossTaken));
}
