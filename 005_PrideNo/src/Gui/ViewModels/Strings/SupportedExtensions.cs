namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the package file suffix and extract folder name of the detail view (WallpaperDetailViewModel.DownloadAndExtract). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class SupportedExtensions
{
    private static readonly string[] cell = new string[2];

    private static string Load(int index, string key)
    {
        string value = "SupportedExtensions." + key;
        cell[index] = value;
        return value;
    }

    public static string WALLPAPER_PACAKAGE_SUFFIX => cell[0] ?? Load(0, nameof(WALLPAPER_PACAKAGE_SUFFIX));
    public static string WALLAPER_EXTRACT_DIR => cell[1] ?? Load(1, nameof(WALLAPER_EXTRACT_DIR));
}
