/*
 * Supplies the UiResources table's named texts through static properties backed by one slot array.
 * Each property checks its own slot and, only while that slot is null, calls LoadString with its
 * index and name. LoadString builds the text, stores it and returns it. The slot index each
 * property passes is the only link between a property and its slot, so indexes must stay unique
 * and inside the array.
 */
namespace ElbeLix;

/// <summary>
/// Hidden-string table UiResources. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class UiResources
{
    /// <summary>
    /// Forty-six slots for indexes 0 to 45. A property given index 46 or higher without a longer
    /// array would throw IndexOutOfRangeException on its first read.
    /// </summary>
    private static readonly string[] StringCache = new string[46];

    /// <summary>
    /// Indexes here start at 0 and rise by one per accessor in declaration order. Reusing an index
    /// would make two accessors share a slot, and the one read first would decide both texts.
    /// </summary>
    public static string DownloadsHelper_Prompt_DetectPluginVersion => StringCache[0] ?? LoadString(0, "DownloadsHelper_Prompt_DetectPluginVersion");

    public static string Launcher_MinVersionCheck_ForceUpgradeIsRequired => StringCache[1] ?? LoadString(1, "Launcher_MinVersionCheck_ForceUpgradeIsRequired");

    public static string Launcher_UiDispatchOption_ConfigurationOptions => StringCache[2] ?? LoadString(2, "Launcher_UiDispatchOption_ConfigurationOptions");

    public static string PluginsUpgrade_ain_err_file_is_exist => StringCache[3] ?? LoadString(3, "PluginsUpgrade_ain_err_file_is_exist");

    public static string PluginsUpgrade_LogTemplate_GetThreadID => StringCache[4] ?? LoadString(4, "PluginsUpgrade_LogTemplate_GetThreadID");

    /// <summary>
    /// The BuildResult accessor with no suffix takes slot 5. The numbered ones do not follow their
    /// numbers: _1 is slot 6, _10 to _14 are slots 7 to 11, and _2 only comes at slot 12. Read the
    /// index from each accessor rather than from its suffix.
    /// </summary>
    public static string PluginsUpgradeService_BuildResult_ => StringCache[5] ?? LoadString(5, "PluginsUpgradeService_BuildResult_");

    public static string PluginsUpgradeService_BuildResult_1 => StringCache[6] ?? LoadString(6, "PluginsUpgradeService_BuildResult_1");

    public static string PluginsUpgradeService_BuildResult_10 => StringCache[7] ?? LoadString(7, "PluginsUpgradeService_BuildResult_10");

    public static string PluginsUpgradeService_BuildResult_11 => StringCache[8] ?? LoadString(8, "PluginsUpgradeService_BuildResult_11");

    public static string PluginsUpgradeService_BuildResult_12 => StringCache[9] ?? LoadString(9, "PluginsUpgradeService_BuildResult_12");

    public static string PluginsUpgradeService_BuildResult_13 => StringCache[10] ?? LoadString(10, "PluginsUpgradeService_BuildResult_13");

    public static string PluginsUpgradeService_BuildResult_14 => StringCache[11] ?? LoadString(11, "PluginsUpgradeService_BuildResult_14");

    public static string PluginsUpgradeService_BuildResult_2 => StringCache[12] ?? LoadString(12, "PluginsUpgradeService_BuildResult_2");

    /// <summary>
    /// _22 sits between _2 and _3 at slot 13, so the suffix number again gives no clue to the slot.
    /// </summary>
    public static string PluginsUpgradeService_BuildResult_22 => StringCache[13] ?? LoadString(13, "PluginsUpgradeService_BuildResult_22");

    public static string PluginsUpgradeService_BuildResult_3 => StringCache[14] ?? LoadString(14, "PluginsUpgradeService_BuildResult_3");

    public static string PluginsUpgradeService_BuildResult_4 => StringCache[15] ?? LoadString(15, "PluginsUpgradeService_BuildResult_4");

    public static string PluginsUpgradeService_BuildResult_5 => StringCache[16] ?? LoadString(16, "PluginsUpgradeService_BuildResult_5");

    public static string PluginsUpgradeService_BuildResult_6 => StringCache[17] ?? LoadString(17, "PluginsUpgradeService_BuildResult_6");

    public static string PluginsUpgradeService_BuildResult_7 => StringCache[18] ?? LoadString(18, "PluginsUpgradeService_BuildResult_7");

    public static string PluginsUpgradeService_BuildResult_8 => StringCache[19] ?? LoadString(19, "PluginsUpgradeService_BuildResult_8");

    public static string PluginsUpgradeService_BuildResult_9 => StringCache[20] ?? LoadString(20, "PluginsUpgradeService_BuildResult_9");

    /// <summary>
    /// The double-underscore names take slots 21 to 23, placed before _db_null at 24 and the
    /// manager entry at 25.
    /// </summary>
    public static string PluginsUpgradeService_BuildResult__db_null_file_path => StringCache[21] ?? LoadString(21, "PluginsUpgradeService_BuildResult__db_null_file_path");

    public static string PluginsUpgradeService_BuildResult__unrar_cache => StringCache[22] ?? LoadString(22, "PluginsUpgradeService_BuildResult__unrar_cache");

    public static string PluginsUpgradeService_BuildResult__x => StringCache[23] ?? LoadString(23, "PluginsUpgradeService_BuildResult__x");

    public static string PluginsUpgradeService_BuildResult_db_null => StringCache[24] ?? LoadString(24, "PluginsUpgradeService_BuildResult_db_null");

    public static string PluginsUpgradeService_BuildResult_manager_EvsaRia_ => StringCache[25] ?? LoadString(25, "PluginsUpgradeService_BuildResult_manager_EvsaRia_");

    public static string PluginsUpgradeService_DeleteUpgradeCacheDir => StringCache[26] ?? LoadString(26, "PluginsUpgradeService_DeleteUpgradeCacheDir");

    public static string PluginsUpgradeService_DeleteUpgradeCacheDirFailed => StringCache[27] ?? LoadString(27, "PluginsUpgradeService_DeleteUpgradeCacheDirFailed");

    public static string PluginsUpgradeService_Error_FileVerificationFailed => StringCache[28] ?? LoadString(28, "PluginsUpgradeService_Error_FileVerificationFailed");

    public static string PluginsUpgradeService_Msg_CheckPluginsUpgrade => StringCache[29] ?? LoadString(29, "PluginsUpgradeService_Msg_CheckPluginsUpgrade");

    public static string PluginsUpgradeService_Msg_NewApplicationDetected => StringCache[30] ?? LoadString(30, "PluginsUpgradeService_Msg_NewApplicationDetected");

    public static string PluginsUpgradeService_PluginsUpgradeService_Cancel => StringCache[31] ?? LoadString(31, "PluginsUpgradeService_PluginsUpgradeService_Cancel");

    public static string PluginsUpgradeService_PluginsUpgradeService_Stop => StringCache[32] ?? LoadString(32, "PluginsUpgradeService_PluginsUpgradeService_Stop");

    public static string PluginsUpgradeService_PluginsUpgradeService_storage_key => StringCache[33] ?? LoadString(33, "PluginsUpgradeService_PluginsUpgradeService_storage_key");

    public static string PluginsUpgradeService_PluginsUpgradeService_zip => StringCache[34] ?? LoadString(34, "PluginsUpgradeService_PluginsUpgradeService_zip");

    public static string PluginsUpgradeService_PluginsUpgradeService_zip_path => StringCache[35] ?? LoadString(35, "PluginsUpgradeService_PluginsUpgradeService_zip_path");

    public static string PluginsUpgradeService_Prompt_DownloadFailed => StringCache[36] ?? LoadString(36, "PluginsUpgradeService_Prompt_DownloadFailed");

    public static string PluginsUpgradeService_Prompt_PluginUpgradeDownloadIsInProgress => StringCache[37] ?? LoadString(37, "PluginsUpgradeService_Prompt_PluginUpgradeDownloadIsInProgress");

    public static string PluginsUpgradeService_Prompt_PluginUpgradeIsDisabled => StringCache[38] ?? LoadString(38, "PluginsUpgradeService_Prompt_PluginUpgradeIsDisabled");

    /// <summary>
    /// Slot 39; the first read calls LoadString(39,
    /// "PluginsUpgradeService_Prompt_UpgradeCheckIntervalMin") and keeps the result for later
    /// reads.
    /// </summary>
    public static string PluginsUpgradeService_Prompt_UpgradeCheckIntervalMin => StringCache[39] ?? LoadString(39, "PluginsUpgradeService_Prompt_UpgradeCheckIntervalMin");

    public static string PluginsUpgradeService_ReloadCheckInterval => StringCache[40] ?? LoadString(40, "PluginsUpgradeService_ReloadCheckInterval");

    public static string PluginsUpgradeService_ResetStatus => StringCache[41] ?? LoadString(41, "PluginsUpgradeService_ResetStatus");

    public static string PluginsUpgradeService_UnzipFileIsCorrupted => StringCache[42] ?? LoadString(42, "PluginsUpgradeService_UnzipFileIsCorrupted");

    /// <summary>
    /// x, x2 and x3 take slots 43, 44 and 45 like any other accessor. The name passed to LoadString
    /// is the accessor's own, so a first read of x stores "UiResources.x".
    /// </summary>
    public static string x => StringCache[43] ?? LoadString(43, "x");

    public static string x2 => StringCache[44] ?? LoadString(44, "x2");

    /// <summary>
    /// Slot 45 is the highest in use, which is why StringCache holds 46 entries. An accessor added
    /// after this one needs index 46 and a longer array.
    /// </summary>
    public static string x3 => StringCache[45] ?? LoadString(45, "x3");

    /// <summary>
    /// Concatenating with the "UiResources." prefix cannot produce null, so a filled slot is never
    /// cleared. This method therefore runs once per slot, unless two first reads overlap; in that
    /// case both write the same text.
    /// </summary>
    private static string LoadString(int index, string name)
    {
        string value = "UiResources." + name;
        StringCache[index] = value;
        return value;
    }
}
