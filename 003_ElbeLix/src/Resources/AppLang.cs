namespace ElbeLix;

/// <summary>
/// Hidden-string table AppLang. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class AppLang
{
    private static readonly string[] StringCache = new string[29];

    public static string Activity_Info_Exe_Running() => StringCache[0] ?? LoadString(0, "Activity_Info_Exe_Running");

    /// <summary>Used as a constant (an argument key); its placeholder is its own name.</summary>
    public const string AppConfigurationKey = "AppLang.AppConfigurationKey";

    /// <summary>Used as a constant (an argument key); its placeholder is its own name.</summary>
    public const string AppConfigurationKey_1 = "AppLang.AppConfigurationKey_1";

    /// <summary>Used as a constant (an argument key); its placeholder is its own name.</summary>
    public const string AppConfigurationKey_2 = "AppLang.AppConfigurationKey_2";

    /// <summary>Used as a constant (an argument key); its placeholder is its own name.</summary>
    public const string AppConfigurationKey_3 = "AppLang.AppConfigurationKey_3";

    /// <summary>Used as a constant (an argument key); its placeholder is its own name.</summary>
    public const string AppConfigurationKey_4 = "AppLang.AppConfigurationKey_4";

    /// <summary>Used as a constant (an argument key); its placeholder is its own name.</summary>
    public const string AppConfigurationKey_5 = "AppLang.AppConfigurationKey_5";

    /// <summary>Used as a constant (an argument key); its placeholder is its own name.</summary>
    public const string AppConfigurationKey_6 = "AppLang.AppConfigurationKey_6";

    public static string AppConfigurationKeyApp => StringCache[8] ?? LoadString(8, "AppConfigurationKeyApp");

    public static string AppConfigurationKeyRunas => StringCache[9] ?? LoadString(9, "AppConfigurationKeyRunas");

    public static string AppUpgradeFailed() => StringCache[10] ?? LoadString(10, "AppUpgradeFailed");

    public static string Crate_Temp_Directory_0_ => StringCache[11] ?? LoadString(11, "Crate_Temp_Directory_0_");

    /// <summary>Takes the values the text describes; without the text they follow the placeholder.</summary>
    public static string CrateApp_Log_59(params object[] values) => (StringCache[12] ?? LoadString(12, "CrateApp_Log_59")) + " " + string.Join(", ", values);

    public static string CrateTempDirectoryFail() => StringCache[13] ?? LoadString(13, "CrateTempDirectoryFail");

    public static string Create_temporary_directory_failed_ => StringCache[14] ?? LoadString(14, "Create_temporary_directory_failed_");

    public static string ProcessCommand => StringCache[15] ?? LoadString(15, "ProcessCommand");

    public static string ProcessCommandKey => StringCache[16] ?? LoadString(16, "ProcessCommandKey");

    public static string Start_0__Args___1_ => StringCache[17] ?? LoadString(17, "Start_0__Args___1_");

    public static string Start_app_upgrade_failed__0_ => StringCache[18] ?? LoadString(18, "Start_app_upgrade_failed__0_");

    public static string Start_Upgrade_Helper_Failed() => StringCache[19] ?? LoadString(19, "Start_Upgrade_Helper_Failed");

    public static string StartCheckForceUpgrade() => StringCache[20] ?? LoadString(20, "StartCheckForceUpgrade");

    public static string StartCheckUpgrade() => StringCache[21] ?? LoadString(21, "StartCheckUpgrade");

    public static string The_original_application_will_close_after_a_delay_ => StringCache[22] ?? LoadString(22, "The_original_application_will_close_after_a_delay_");

    public static string Unknown_Exception() => StringCache[23] ?? LoadString(23, "Unknown_Exception");

    public static string Upgrade_temporary_program_path_0_has_no_files => StringCache[24] ?? LoadString(24, "Upgrade_temporary_program_path_0_has_no_files");

    public static string UpgradeFailedExitApp() => StringCache[25] ?? LoadString(25, "UpgradeFailedExitApp");

    public static string UpgradeFailedNotificationContent() => StringCache[26] ?? LoadString(26, "UpgradeFailedNotificationContent");

    public static string UpgradeHelper_File_0_not_found_ => StringCache[27] ?? LoadString(27, "UpgradeHelper_File_0_not_found_");

    public static string User_Refuses_To_Upgrade => StringCache[28] ?? LoadString(28, "User_Refuses_To_Upgrade");

    private static string LoadString(int index, string name)
    {
        string value = "AppLang." + name;
        StringCache[index] = value;
        return value;
    }
}
