using System.Collections.Concurrent;

namespace Common.Extensions;

public static partial class LangExtensions
{
    private static readonly ConcurrentDictionary<string, string> strSwitchCell = new();

    /// <summary>
    /// The hidden text behind a key (005's WallpaperDetailViewModel.DownloadAndPreview: event names, report fields,
    /// log texts). The table's data is not in the repository: a key reads its cache slot and
    /// otherwise loads itself, which, with no data present, is a placeholder made from the key.
    /// </summary>
    public static string StrSwitch(string key) => strSwitchCell.GetOrAdd(key ?? string.Empty, static k => "StrSwitch." + k);
}
