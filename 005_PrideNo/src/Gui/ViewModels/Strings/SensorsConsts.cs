namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the detail view's hidden analytics names (WallpaperDetailViewModel.SetWallpaper). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class SensorsConsts
{
    private static readonly string[] cell = new string[4];

    private static string Load(int index, string key)
    {
        string value = "SensorsConsts." + key;
        cell[index] = value;
        return value;
    }

    public static string EVENT_LIVE_WALLPAPER_START_SET => cell[0] ?? Load(0, nameof(EVENT_LIVE_WALLPAPER_START_SET));
    public static string EVENT_WALLPAPER_START_SET => cell[1] ?? Load(1, nameof(EVENT_WALLPAPER_START_SET));
    public static string PARAM_ENCRYPT_KEY => cell[2] ?? Load(2, nameof(PARAM_ENCRYPT_KEY));
    public static string PARAM_WALLPAPER_KEY => cell[3] ?? Load(3, nameof(PARAM_WALLPAPER_KEY));
}
