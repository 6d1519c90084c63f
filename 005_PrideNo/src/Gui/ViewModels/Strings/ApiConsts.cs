namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the detail view's hidden argument and report names (WallpaperDetailViewModel.DownloadAndExtract). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class ApiConsts
{
    private static readonly string[] cell = new string[4];

    private static string Load(int index, string key)
    {
        string value = "ApiConsts." + key;
        cell[index] = value;
        return value;
    }

    public static string ClientAutoWallpaper => cell[0] ?? Load(0, nameof(ClientAutoWallpaper));
    public static string ClientErrorSourcePrefix => cell[1] ?? Load(1, nameof(ClientErrorSourcePrefix));
    public static string ClientManualWallpaper => cell[2] ?? Load(2, nameof(ClientManualWallpaper));
    public static string EncryptKeyKey => cell[3] ?? Load(3, nameof(EncryptKeyKey));
}
