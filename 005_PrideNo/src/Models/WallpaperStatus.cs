namespace PrideNo.Models;

/// <summary>
/// The server's status codes of a production (WallpaperInfo.Status/StatusType). The codes are not
/// in the code: placeholders made from their names.
/// </summary>
public static class WallpaperStatus
{
    /// <summary>Taken down, changed since, can be published again.</summary>
    public const string TakedownCodeAdjust = nameof(TakedownCodeAdjust);
    /// <summary>Taken down, cannot be changed.</summary>
    public const string TakedownCode = nameof(TakedownCode);
}
