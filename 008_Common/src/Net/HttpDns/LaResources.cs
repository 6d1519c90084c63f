// Hidden-string table LaResources. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace Common.Net.HttpDns;

/// <summary>
/// Each getter reads its own slot of StringCache and, only while that slot is still null, fills it
/// through LoadString. The first call therefore builds the string, and every later call returns the
/// stored instance.
/// </summary>
internal static class LaResources
{
    /// <summary>
    /// Slots start null, and a null slot is what sends a getter to LoadString. The size must be the
    /// highest index plus one (29 + 1 = 30), or the last getter throws IndexOutOfRangeException
    /// before it can load.
    /// </summary>
    private static readonly string[] StringCache = new string[30];

    /// <summary>
    /// Ih, II and Ii differ only in letter case, but their keys differ too, so their slots hold
    /// three different strings.
    /// </summary>
    public static string Ih() => StringCache[0] ?? LoadString(0, "Ih");
    public static string II() => StringCache[1] ?? LoadString(1, "II");
    public static string Ii() => StringCache[2] ?? LoadString(2, "Ii");
    public static string hm() => StringCache[3] ?? LoadString(3, "hm");
    public static string hu() => StringCache[4] ?? LoadString(4, "hu");
    public static string hV() => StringCache[5] ?? LoadString(5, "hV");
    public static string hv() => StringCache[6] ?? LoadString(6, "hv");
    public static string hW() => StringCache[7] ?? LoadString(7, "hW");
    /// <summary>
    /// Like cC and cc here, case-paired names such as hN and hn map to separate slots and separate
    /// values.
    /// </summary>
    public static string cC() => StringCache[8] ?? LoadString(8, "cC");
    public static string cc() => StringCache[9] ?? LoadString(9, "cc");
    public static string hN() => StringCache[10] ?? LoadString(10, "hN");
    public static string hn() => StringCache[11] ?? LoadString(11, "hn");
    public static string ac() => StringCache[12] ?? LoadString(12, "ac");
    public static string hO() => StringCache[13] ?? LoadString(13, "hO");
    public static string ho() => StringCache[14] ?? LoadString(14, "ho");
    public static string hP() => StringCache[15] ?? LoadString(15, "hP");
    public static string hp() => StringCache[16] ?? LoadString(16, "hp");
    public static string hQ() => StringCache[17] ?? LoadString(17, "hQ");
    public static string hq() => StringCache[18] ?? LoadString(18, "hq");
    public static string hR() => StringCache[19] ?? LoadString(19, "hR");
    public static string hr() => StringCache[20] ?? LoadString(20, "hr");
    public static string hS() => StringCache[21] ?? LoadString(21, "hS");
    public static string hs() => StringCache[22] ?? LoadString(22, "hs");
    public static string hT() => StringCache[23] ?? LoadString(23, "hT");
    public static string ht() => StringCache[24] ?? LoadString(24, "ht");
    public static string hU() => StringCache[25] ?? LoadString(25, "hU");
    public static string hl() => StringCache[26] ?? LoadString(26, "hl");
    public static string hM() => StringCache[27] ?? LoadString(27, "hM");
    public static string cD() => StringCache[28] ?? LoadString(28, "cD");
    public static string cd() => StringCache[29] ?? LoadString(29, "cd");

    /// <summary>
    /// Assigns and returns in one expression, so the caller gets exactly the stored string. For
    /// example, hm() first sets slot 3 to "LaResources.hm" and returns it; later calls skip this
    /// method.
    /// </summary>
    private static string LoadString(int index, string key)
    {
        return StringCache[index] = "LaResources." + key;
    }
}
