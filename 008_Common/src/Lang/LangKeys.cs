namespace Common.Lang;

/// <summary>
/// Keys of the texts the carousel reports to the UI, which looks them up in its language
/// resources.
/// </summary>
public static class LangKeys
{
    /// <summary>A single space, used where no id is known yet.</summary>
    public const string SpaceStr = " ";
    public const string CarouselDesktopDance = nameof(CarouselDesktopDance);
    public const string CarouselNoWallpaperAvaliable = nameof(CarouselNoWallpaperAvaliable);
    public const string CarouselSwitchWallpaperErrorEnough = nameof(CarouselSwitchWallpaperErrorEnough);
    public const string OfflineSwitchWallpaper = nameof(OfflineSwitchWallpaper);
}
