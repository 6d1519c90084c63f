namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the remote-setting names of the detail view's log switch (WallpaperDetailViewModel.ApplyDownloaded). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class LogicSetting
{
    private static readonly string[] cell = new string[2];

    private static string Load(int index, string key)
    {
        string value = "LogicSetting." + key;
        cell[index] = value;
        return value;
    }

    public static string SensorLogSwitchKey => cell[0] ?? Load(0, nameof(SensorLogSwitchKey));
    public static string SensorLogSwitchDefaultValue => cell[1] ?? Load(1, nameof(SensorLogSwitchDefaultValue));
}
