namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the remote-setting key of the publish flow's log switch (WallpaperDetailViewModel.Infoflow). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class ClientSettingConst
{
    private static readonly string[] cell = new string[1];

    private static string Load(int index, string key)
    {
        string value = "ClientSettingConst." + key;
        cell[index] = value;
        return value;
    }

    public static string GENERATELOGENABLE => cell[0] ?? Load(0, nameof(GENERATELOGENABLE));
}
