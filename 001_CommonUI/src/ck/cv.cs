// Hidden-string table ck.cv. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace ck;

/// <summary>
/// Each of the 54 public accessors returns one string, fetched lazily by its slot number. The first
/// call for a slot builds the value and every later call reuses it, so callers can compare the
/// results by reference as well as by value.
/// </summary>
internal static class cv
{
    /// <summary>
    /// One slot per accessor, numbered 0 to 53. A slot stays null until its accessor is first
    /// called. Adding an accessor means growing this size and giving it the next unused index, or
    /// LoadString will throw IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] StringCache = new string[54];

    /// <summary>
    /// The null-coalescing operator reads the slot and calls LoadString only when the slot is still
    /// null. For example, the first ak() finds slot 0 empty and returns "ck.cv.ak"; later calls
    /// return that same cached instance.
    /// </summary>
    public static string ak() => StringCache[0] ?? LoadString(0, "ak");
    public static string aL() => StringCache[1] ?? LoadString(1, "aL");
    public static string al() => StringCache[2] ?? LoadString(2, "al");
    public static string aM() => StringCache[3] ?? LoadString(3, "aM");
    public static string am() => StringCache[4] ?? LoadString(4, "am");
    public static string aN() => StringCache[5] ?? LoadString(5, "aN");
    public static string an() => StringCache[6] ?? LoadString(6, "an");
    public static string aO() => StringCache[7] ?? LoadString(7, "aO");
    public static string ao() => StringCache[8] ?? LoadString(8, "ao");
    public static string aP() => StringCache[9] ?? LoadString(9, "aP");
    public static string ap() => StringCache[10] ?? LoadString(10, "ap");
    public static string aQ() => StringCache[11] ?? LoadString(11, "aQ");
    /// <summary>
    /// The index and key pairs are not in alphabetical order. Each accessor's literal index must
    /// match its own slot, and no two accessors may share one, or one key's value would be returned
    /// for another.
    /// </summary>
    public static string ai() => StringCache[12] ?? LoadString(12, "ai");
    public static string aq() => StringCache[13] ?? LoadString(13, "aq");
    public static string aR() => StringCache[14] ?? LoadString(14, "aR");
    public static string ar() => StringCache[15] ?? LoadString(15, "ar");
    public static string aS() => StringCache[16] ?? LoadString(16, "aS");
    /// <summary>
    /// The @ prefix is needed because "as" is a C# keyword; the key passed on is the plain text
    /// "as".
    /// </summary>
    public static string @as() => StringCache[17] ?? LoadString(17, "as");
    public static string aT() => StringCache[18] ?? LoadString(18, "aT");
    public static string at() => StringCache[19] ?? LoadString(19, "at");
    public static string aU() => StringCache[20] ?? LoadString(20, "aU");
    public static string au() => StringCache[21] ?? LoadString(21, "au");
    public static string aV() => StringCache[22] ?? LoadString(22, "aV");
    public static string av() => StringCache[23] ?? LoadString(23, "av");
    public static string aW() => StringCache[24] ?? LoadString(24, "aW");
    public static string aw() => StringCache[25] ?? LoadString(25, "aw");
    public static string aX() => StringCache[26] ?? LoadString(26, "aX");
    public static string ax() => StringCache[27] ?? LoadString(27, "ax");
    public static string aY() => StringCache[28] ?? LoadString(28, "aY");
    public static string ay() => StringCache[29] ?? LoadString(29, "ay");
    public static string aZ() => StringCache[30] ?? LoadString(30, "aZ");
    public static string az() => StringCache[31] ?? LoadString(31, "az");
    public static string BA() => StringCache[32] ?? LoadString(32, "BA");
    public static string Ba() => StringCache[33] ?? LoadString(33, "Ba");
    public static string BB() => StringCache[34] ?? LoadString(34, "BB");
    public static string Bb() => StringCache[35] ?? LoadString(35, "Bb");
    public static string BC() => StringCache[36] ?? LoadString(36, "BC");
    public static string Bc() => StringCache[37] ?? LoadString(37, "Bc");
    public static string BD() => StringCache[38] ?? LoadString(38, "BD");
    public static string Bd() => StringCache[39] ?? LoadString(39, "Bd");
    public static string BE() => StringCache[40] ?? LoadString(40, "BE");
    public static string Be() => StringCache[41] ?? LoadString(41, "Be");
    public static string BF() => StringCache[42] ?? LoadString(42, "BF");
    public static string Bf() => StringCache[43] ?? LoadString(43, "Bf");
    public static string BG() => StringCache[44] ?? LoadString(44, "BG");
    public static string Bg() => StringCache[45] ?? LoadString(45, "Bg");
    public static string BH() => StringCache[46] ?? LoadString(46, "BH");
    public static string Bh() => StringCache[47] ?? LoadString(47, "Bh");
    public static string BI() => StringCache[48] ?? LoadString(48, "BI");
    public static string Bi() => StringCache[49] ?? LoadString(49, "Bi");
    public static string BJ() => StringCache[50] ?? LoadString(50, "BJ");
    public static string Bj() => StringCache[51] ?? LoadString(51, "Bj");
    public static string BK() => StringCache[52] ?? LoadString(52, "BK");
    public static string Bk() => StringCache[53] ?? LoadString(53, "Bk");

    /// <summary>
    /// This is the only writer to the cache. It is reached only through an accessor that has just
    /// found its slot null.
    /// </summary>
    private static string LoadString(int index, string key)
    {
        // The assignment expression both stores and returns the value, so the caller gets the very
        // string now cached. If two threads race on an empty slot, both write an equal string and
        // either result is valid.
        return StringCache[index] = "ck.cv." + key;
    }
}
