namespace ElbeLix;

/// <summary>
/// Hidden-string table OpenWallpaperTiming. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class OpenWallpaperTiming
{
    public const string BOOTSTART = "OpenWallpaperTiming.BOOTSTART";

    public const string DEFAULT = "OpenWallpaperTiming.DEFAULT";

    public const string RESTART = "OpenWallpaperTiming.RESTART";
}
