namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the remote-setting key of the visitor login switch (UserViewModel, App.LifeCycle; group GROUP_CONFIG_MAIN_DOMAIN). The table's data is not in the first commit: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class LogicSettingKV
{
    private static readonly string[] cell = new string[1];

    private static string Load(int index, string key)
    {
        string value = "LogicSettingKV." + key;
        cell[index] = value;
        return value;
    }

    public static string ENABLE_VISITOR => cell[0] ?? Load(0, nameof(ENABLE_VISITOR));
}
