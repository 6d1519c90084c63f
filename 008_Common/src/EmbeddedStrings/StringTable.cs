// Hidden-string table EmbeddedStrings. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace EmbeddedStrings;

public static class StringTable
{
    private static readonly string[] StringCache = new string[9];

    public static string LoadString0() => StringCache[0] ?? LoadString(0, "LoadString0");
    public static string LoadString1() => StringCache[1] ?? LoadString(1, "LoadString1");
    public static string LoadString2() => StringCache[2] ?? LoadString(2, "LoadString2");
    public static string LoadString3() => StringCache[3] ?? LoadString(3, "LoadString3");
    public static string LoadString4() => StringCache[4] ?? LoadString(4, "LoadString4");
    public static string LoadString5() => StringCache[5] ?? LoadString(5, "LoadString5");
    public static string LoadString6() => StringCache[6] ?? LoadString(6, "LoadString6");
    public static string LoadString7() => StringCache[7] ?? LoadString(7, "LoadString7");
    public static string LoadString8() => StringCache[8] ?? LoadString(8, "LoadString8");

    private static string LoadString(int index, string key)
    {
        return StringCache[index] = "EmbeddedStrings." + key;
    }
}
