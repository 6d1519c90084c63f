namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the detail view's hidden messages (WallpaperDetailViewModel.Property). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class Localized
{
    private static readonly string[] cell = new string[11];

    private static string Load(int index, string key)
    {
        string value = "Localized." + key;
        cell[index] = value;
        return value;
    }

    public static string CarouselDetectedContent() => cell[0] ?? Load(0, nameof(CarouselDetectedContent));
    public static string CarouselDetectedTitle() => cell[1] ?? Load(1, nameof(CarouselDetectedTitle));
    public static string CarouselWarningOperation() => cell[2] ?? Load(2, nameof(CarouselWarningOperation));
    public static string CarouselWarningSimple() => cell[3] ?? Load(3, nameof(CarouselWarningSimple));
    public static string CommandFailed() => cell[4] ?? Load(4, nameof(CommandFailed));
    public static string DataIsNull() => cell[5] ?? Load(5, nameof(DataIsNull));
    public static string DownloadingTip() => cell[6] ?? Load(6, nameof(DownloadingTip));
    public static string FirstLoginSetWallpaperByThirdPartyHint() => cell[7] ?? Load(7, nameof(FirstLoginSetWallpaperByThirdPartyHint));
    public static string WallpaperApplicationUnavailable() => cell[8] ?? Load(8, nameof(WallpaperApplicationUnavailable));
    public static string WallpaperParamsIllegal() => cell[9] ?? Load(9, nameof(WallpaperParamsIllegal));
    public static string WallpaperUnavailabled() => cell[10] ?? Load(10, nameof(WallpaperUnavailabled));
}
