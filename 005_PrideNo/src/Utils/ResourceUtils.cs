namespace PrideNo.Utils;

/// <summary>
/// Texts of the app's string resources by key. No resource file is in the repository: each key
/// yields a placeholder made from the key itself.
/// </summary>
public static class ResourceUtils
{
    public static string GetString(string key) => key;
}
