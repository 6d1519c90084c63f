using System.Collections.Concurrent;

namespace PrideNo.Gui.Views;

/// <summary>
/// The main window's dialog text table, read by key. Its data (the localized text) is not in the
/// repository: each entry is cached on first read and, with no data present, loads as a
/// placeholder made from its own key.
/// </summary>
internal static class MainWindowText
{
    private static readonly ConcurrentDictionary<string, string> Cache = new();

    private static string ResolveString(string key) => Cache.GetOrAdd(key, static k => "MainWindowText." + k);

    public static string DialogKnow => ResolveString(nameof(DialogKnow));
    public static string PropertyConfigWarningTitle => ResolveString(nameof(PropertyConfigWarningTitle));
    public static string PropertyConfigWarningImageMode => ResolveString(nameof(PropertyConfigWarningImageMode));
}
