namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings of the "mine" productions list (SubProductionViewModel): a log text, the
/// section title and the registry value name of the wallpaper style. The table's data is not in
/// the repository: each entry reads its cache slot and otherwise loads itself, which, with no
/// data present, is a placeholder made from the entry's own name.
/// </summary>
internal static class ConstStr
{
    private static readonly string[] cell = new string[3];

    private static string Load(int index, string key)
    {
        string value = "ConstStr." + key;
        cell[index] = value;
        return value;
    }

    public static string GET_USED_WALLPAPERS => cell[0] ?? Load(0, nameof(GET_USED_WALLPAPERS));
    public static string MINES_WALLPAPER_TITLE => cell[1] ?? Load(1, nameof(MINES_WALLPAPER_TITLE));
    public static string WALLPAPER_STYLE => cell[2] ?? Load(2, nameof(WALLPAPER_STYLE));
}
