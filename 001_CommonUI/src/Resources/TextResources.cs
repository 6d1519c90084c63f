// Hidden-string table TextResources. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace Resources;

internal static class TextResources
{
    private static readonly string[] StringCache = new string[9];

    public static string GetText222() => StringCache[0] ?? LoadString(0, "GetText222");
    public static string GetText223() => StringCache[1] ?? LoadString(1, "GetText223");
    public static string GetText224() => StringCache[2] ?? LoadString(2, "GetText224");
    public static string GetText225() => StringCache[3] ?? LoadString(3, "GetText225");
    public static string GetText226() => StringCache[4] ?? LoadString(4, "GetText226");
    public static string GetText227() => StringCache[5] ?? LoadString(5, "GetText227");
    public static string GetText220() => StringCache[6] ?? LoadString(6, "GetText220");
    public static string GetText221() => StringCache[7] ?? LoadString(7, "GetText221");
    public static string GetText252() => StringCache[8] ?? LoadString(8, "GetText252");

    private static string LoadString(int index, string key)
    {
        return StringCache[index] = "TextResources." + key;
    }
}
