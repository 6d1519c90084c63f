namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the detail view's hidden report values (WallpaperDetailViewModel.DownloadAndExtract). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class CommonConsts
{
    private static readonly string[] cell = new string[2];

    private static string Load(int index, string key)
    {
        string value = "CommonConsts." + key;
        cell[index] = value;
        return value;
    }

    public static string BehaviorRegistryName => cell[0] ?? Load(0, nameof(BehaviorRegistryName));
    public static string Unknown => cell[1] ?? Load(1, nameof(Unknown));
}
