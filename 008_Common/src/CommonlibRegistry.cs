namespace Common;

/// <summary>
/// Hidden strings: registry and remote-setting names of the local wallpaper item (used by 005's LocalWallpaperItemViewModel). The table's data is not in the repository: each entry reads its cache
/// slot and otherwise loads itself, which, with no data present, is a placeholder made from the
/// entry's own name (distinct and stable).
/// </summary>
public static class CommonlibRegistry
{
    private static readonly string[] cell = new string[5];

    private static string Load(int index, string key)
    {
        string value = "CommonlibRegistry." + key;
        cell[index] = value;
        return value;
    }

    public static string ADDITIONAL_KEY => cell[0] ?? Load(0, nameof(ADDITIONAL_KEY));
    public static string ADDITIONAL_WP_INFO_KEY => cell[1] ?? Load(1, nameof(ADDITIONAL_WP_INFO_KEY));
    public static string BEHAVIOR_RUN_APP => cell[2] ?? Load(2, nameof(BEHAVIOR_RUN_APP));
    public static string SETTING_KEY => cell[3] ?? Load(3, nameof(SETTING_KEY));
    public static string USER_PCT_LOG => cell[4] ?? Load(4, nameof(USER_PCT_LOG));
}
