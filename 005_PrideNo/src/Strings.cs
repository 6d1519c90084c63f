using System.Collections.Concurrent;

namespace PrideNo
{
    /// <summary>
    /// PrideNo's UI text table, read by key. Its data (the localized resources) is not in the first
    /// commit: each entry is cached on first read and, with no data present, loads as a placeholder
    /// made from its own key, so values stay distinct and stable.
    /// </summary>
    internal static class Strings
    {
        private static readonly ConcurrentDictionary<string, string> Cache = new();

        public static string ResolveString(string key) => Cache.GetOrAdd(key, static k => "Strings." + k);

        public static string PageDescriptionIndexPage => ResolveString(nameof(PageDescriptionIndexPage));
        public static string PageDescriptionSearchResultPagePrefix => ResolveString(nameof(PageDescriptionSearchResultPagePrefix));
        public static string PageDescriptionSearchResultPageSuffix => ResolveString(nameof(PageDescriptionSearchResultPageSuffix));
        public static string PageDescriptionWallpaperDetailPage => ResolveString(nameof(PageDescriptionWallpaperDetailPage));
        public static string PageDescriptionWallpaperWebViewPageBili => ResolveString(nameof(PageDescriptionWallpaperWebViewPageBili));
        public static string PageDescriptionWallpaperWebViewPageFty => ResolveString(nameof(PageDescriptionWallpaperWebViewPageFty));
        public static string PageDescriptionWallpaperWebViewPageNw => ResolveString(nameof(PageDescriptionWallpaperWebViewPageNw));
        public static string PageShowLocalWallpaperPageNoInfo => ResolveString(nameof(PageShowLocalWallpaperPageNoInfo));
        public static string PageShowLocalWallpaperPageProductionLoadError => ResolveString(nameof(PageShowLocalWallpaperPageProductionLoadError));
        public static string PageShowLocalWallpaperPageProductionNoInit => ResolveString(nameof(PageShowLocalWallpaperPageProductionNoInit));
        public static string PageShowLocalWallpaperPageProductionPaused => ResolveString(nameof(PageShowLocalWallpaperPageProductionPaused));
        public static string PageShowLocalWallpaperPageProductionRemoved => ResolveString(nameof(PageShowLocalWallpaperPageProductionRemoved));
        public static string PageShowLocalWallpaperPageProductionRunning => ResolveString(nameof(PageShowLocalWallpaperPageProductionRunning));
        public static string Props_Resolution_Format => ResolveString(nameof(Props_Resolution_Format));
        public static string Toast_WindowTooNarrow => ResolveString(nameof(Toast_WindowTooNarrow));
    }
}
