using System.Collections.Concurrent;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The home view's hidden UI strings (IndexViewModel): resource keys and their texts. The table's
/// data is not in the repository: a key is a placeholder made from its own name, and a text
/// reads its cache slot and otherwise loads itself, which, with no data present, is a placeholder
/// made from the key.
/// </summary>
internal static class UIResources
{
    public const string Key_All = nameof(Key_All);
    public const string Key_NotInitial_Err = nameof(Key_NotInitial_Err);

    private static readonly ConcurrentDictionary<string, string> cell = new();

    public static string GetResString(string key) => cell.GetOrAdd(key, static k => "UIResources." + k);
}
