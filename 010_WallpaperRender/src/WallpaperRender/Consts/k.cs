namespace WallpaperRender.Consts;

/// <summary>
/// Registry value names of the carousel state. A hidden-string table: its data is not in the
/// repository, so each name is a placeholder made from its own key.
/// </summary>
internal static class k
{
    private static readonly string[] StringCache = new string[3];

    private static string LoadString(int index, string key) => StringCache[index] = key;

    public static string CkWallpaperId => StringCache[0] ?? LoadString(0, nameof(CkWallpaperId));
    public static string CkCarouselInterval => StringCache[1] ?? LoadString(1, nameof(CkCarouselInterval));
    public static string CkStatus => StringCache[2] ?? LoadString(2, nameof(CkStatus));
}
