using Common.Consts;

namespace Common.Extensions;

public static partial class LangExtensions
{
    /// <summary>
    /// The wallpaper kind as reported in analytics: its member name in lower case.
    /// </summary>
    public static string FormatStr(this WallpaperType type)
    {
        return type.ToString().ToLowerInvariant();
    }
}
