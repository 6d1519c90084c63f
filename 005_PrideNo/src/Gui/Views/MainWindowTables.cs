using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrideNo.Gui.Views;

// The constant tables the main window reads. Their values (routes, setting keys and defaults) are not
// in the repository: each entry is a placeholder made from its own name, so the values stay
// distinct and stable.

/// <summary>Routes of the pages over which the main window hides its chrome.</summary>
internal static class NavigationUrls
{
    public const string DetailWallpaper = "NavigationUrls.DetailWallpaper";
    public const string WatchVideo = "NavigationUrls.WatchVideo";
    public const string DetailExtendsWallpaper = "NavigationUrls.DetailExtendsWallpaper";
}

/// <summary>Keys of the server-side logic settings the main window reads.</summary>
internal static class SettingKeys
{
    public const string ActivityEntrance = "SettingKeys.ActivityEntrance";
}

/// <summary>Defaults of the logic settings the main window reads.</summary>
internal static class SettingDefaults
{
    public const string ActivityEntrance = "SettingDefaults.ActivityEntrance";
    public const string ActivityEntranceSeparator = "SettingDefaults.ActivityEntranceSeparator";
}

internal static class StringUtils
{
    private static readonly Regex UrlPattern = new(@"https?://[^\s""'<>]+", RegexOptions.IgnoreCase);

    /// <summary>The http(s) links in the text, in order; none for empty text.</summary>
    public static IEnumerable<string> findUrl(string? text)
    {
        if (string.IsNullOrEmpty(text)) return Enumerable.Empty<string>();
        return UrlPattern.Matches(text).Select(m => m.Value);
    }
}
