namespace PrideNo.Models;

/// <summary>
/// PrideNo's own constants named as `Consts.X` (a class; `Common.Consts` is a namespace, so
/// the wallpaper type is written `Common.Consts.WallpaperType`). The OUTPUT_* values are the
/// resolution names the server uses (ResolutionData's keys, recommended_resolution).
/// </summary>
public static class Consts
{
    public const string OUTPUT_4K_PLUS = "4K+";
    public const string OUTPUT_4K = "4K";
    public const string OUTPUT_2K = "2K";
    public const string OUTPUT_1K = "1K";
    public const string OUTPUT_PERFORMANCE = "performance";
    public const string OUTPUT_ORIGIN = "original";

    // Review task file names (ReviewService); the real names are not in the repository:
    // placeholders made from their own keys.
    public const string WallpaperFileSuffix = "Consts.WallpaperFileSuffix";
    public const string ReviewResultFileName = "Consts.ReviewResultFileName";
}
