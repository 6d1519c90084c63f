using System.Collections.Concurrent;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings of the detail view's download-and-extract flow (WallpaperDetailViewModel.DownloadAndExtract), by
/// key. The table's data is not in the repository: a key reads its cache slot and otherwise
/// loads itself, which, with no data present, is a placeholder made from the key.
/// </summary>
internal static class ResourceHelper
{
    private static readonly ConcurrentDictionary<string, string> cell = new();

    public static string GetString(string key) => cell.GetOrAdd(key, static k => "ResourceHelper." + k);
}
