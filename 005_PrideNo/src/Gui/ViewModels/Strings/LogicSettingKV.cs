namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the remote-setting group and key of the visitor login switch (UserViewModel). The table's data is not in the first commit: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class LogicSettingKV
{
    private static readonly string[] cell = new string[2];

    private static string Load(int index, string key)
    {
        string value = "LogicSettingKV." + key;
        cell[index] = value;
        return value;
    }

    public static string ENABLE_VISITOR => cell[0] ?? Load(0, nameof(ENABLE_VISITOR));
    public static string Group => cell[1] ?? Load(1, nameof(Group));
}
