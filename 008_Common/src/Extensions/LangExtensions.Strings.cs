namespace Common.Extensions;

// Hidden-string entries the UI part reads through LangExtensions (login tips and log texts). The table's
// data is not in the repository: with no data present each entry loads as a placeholder made from its own
// key, so values stay distinct and stable.
public static partial class LangExtensions
{
    private static readonly string[] StringCache = new string[3];

    public static string l0() => StringCache[0] ?? LoadString(0, "l0");
    public static string abT() => StringCache[1] ?? LoadString(1, "abT");
    public static string e() => StringCache[2] ?? LoadString(2, "e");

    private static string LoadString(int index, string key)
    {
        return StringCache[index] = "LangExtensions." + key;
    }
}
