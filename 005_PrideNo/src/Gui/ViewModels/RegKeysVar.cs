namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden registry value names the "mine" lists read (SubMineWallpaperSource,
/// SubLocalWallpaperSource). The data is not in the repository: each name is a placeholder
/// made from its own name.
/// </summary>
internal static class RegKeysVar
{
    public const string IsInCarousel = nameof(RegKeysVar) + "." + nameof(IsInCarousel);
}
