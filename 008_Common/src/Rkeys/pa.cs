// Hidden-string table Rkeys.pa. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace Rkeys;

internal static class pa
{
    private static readonly string[] StringCache = new string[14];

    public static string aF() => StringCache[0] ?? LoadString(0, "aF");
    public static string Hh() => StringCache[1] ?? LoadString(1, "Hh");
    public static string bD() => StringCache[2] ?? LoadString(2, "bD");
    public static string bd() => StringCache[3] ?? LoadString(3, "bd");
    public static string bE() => StringCache[4] ?? LoadString(4, "bE");
    public static string be() => StringCache[5] ?? LoadString(5, "be");
    public static string bF() => StringCache[6] ?? LoadString(6, "bF");
    public static string bf() => StringCache[7] ?? LoadString(7, "bf");
    public static string bG() => StringCache[8] ?? LoadString(8, "bG");
    public static string bg() => StringCache[9] ?? LoadString(9, "bg");
    public static string bH() => StringCache[10] ?? LoadString(10, "bH");
    public static string bh() => StringCache[11] ?? LoadString(11, "bh");
    public static string bI() => StringCache[12] ?? LoadString(12, "bI");
    public static string bj() => StringCache[13] ?? LoadString(13, "bj");

    private static string LoadString(int index, string key)
    {
        return StringCache[index] = "Rkeys.pa." + key;
    }
}
