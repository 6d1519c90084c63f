// Hidden-string table la.pa. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its index and key, so values stay distinct (also ignoring case) and stable.
namespace la;

internal static class pa
{
    private static readonly string[] StringCache = new string[71];

    public static string aC() => StringCache[0] ?? LoadString(0, "aC");
    public static string ac() => StringCache[1] ?? LoadString(1, "ac");
    public static string aD() => StringCache[2] ?? LoadString(2, "aD");
    public static string ad() => StringCache[3] ?? LoadString(3, "ad");
    public static string gB() => StringCache[4] ?? LoadString(4, "gB");
    public static string DR() => StringCache[5] ?? LoadString(5, "DR");
    public static string gb() => StringCache[6] ?? LoadString(6, "gb");
    public static string gC() => StringCache[7] ?? LoadString(7, "gC");
    public static string gc() => StringCache[8] ?? LoadString(8, "gc");
    public static string gD() => StringCache[9] ?? LoadString(9, "gD");
    public static string gd() => StringCache[10] ?? LoadString(10, "gd");
    public static string gE() => StringCache[11] ?? LoadString(11, "gE");
    public static string ge() => StringCache[12] ?? LoadString(12, "ge");
    public static string gF() => StringCache[13] ?? LoadString(13, "gF");
    public static string gf() => StringCache[14] ?? LoadString(14, "gf");
    public static string gG() => StringCache[15] ?? LoadString(15, "gG");
    public static string gg() => StringCache[16] ?? LoadString(16, "gg");
    public static string gH() => StringCache[17] ?? LoadString(17, "gH");
    public static string gh() => StringCache[18] ?? LoadString(18, "gh");
    public static string gI() => StringCache[19] ?? LoadString(19, "gI");
    public static string gi() => StringCache[20] ?? LoadString(20, "gi");
    public static string gJ() => StringCache[21] ?? LoadString(21, "gJ");
    public static string gj() => StringCache[22] ?? LoadString(22, "gj");
    public static string gK() => StringCache[23] ?? LoadString(23, "gK");
    public static string gk() => StringCache[24] ?? LoadString(24, "gk");
    public static string gL() => StringCache[25] ?? LoadString(25, "gL");
    public static string gl() => StringCache[26] ?? LoadString(26, "gl");
    public static string gM() => StringCache[27] ?? LoadString(27, "gM");
    public static string gm() => StringCache[28] ?? LoadString(28, "gm");
    public static string gN() => StringCache[29] ?? LoadString(29, "gN");
    public static string gn() => StringCache[30] ?? LoadString(30, "gn");
    public static string gO() => StringCache[31] ?? LoadString(31, "gO");
    public static string go() => StringCache[32] ?? LoadString(32, "go");
    public static string gP() => StringCache[33] ?? LoadString(33, "gP");
    public static string gp() => StringCache[34] ?? LoadString(34, "gp");
    public static string gQ() => StringCache[35] ?? LoadString(35, "gQ");
    public static string gq() => StringCache[36] ?? LoadString(36, "gq");
    public static string gR() => StringCache[37] ?? LoadString(37, "gR");
    public static string gr() => StringCache[38] ?? LoadString(38, "gr");
    public static string aE() => StringCache[39] ?? LoadString(39, "aE");
    public static string ae() => StringCache[40] ?? LoadString(40, "ae");
    public static string aF() => StringCache[41] ?? LoadString(41, "aF");
    public static string aG() => StringCache[42] ?? LoadString(42, "aG");
    public static string ag() => StringCache[43] ?? LoadString(43, "ag");
    public static string ak() => StringCache[44] ?? LoadString(44, "ak");
    public static string aL() => StringCache[45] ?? LoadString(45, "aL");
    public static string al() => StringCache[46] ?? LoadString(46, "al");
    public static string aO() => StringCache[47] ?? LoadString(47, "aO");
    public static string ao() => StringCache[48] ?? LoadString(48, "ao");
    public static string aP() => StringCache[49] ?? LoadString(49, "aP");
    public static string ap() => StringCache[50] ?? LoadString(50, "ap");
    public static string aQ() => StringCache[51] ?? LoadString(51, "aQ");
    public static string aq() => StringCache[52] ?? LoadString(52, "aq");
    public static string aR() => StringCache[53] ?? LoadString(53, "aR");
    public static string ar() => StringCache[54] ?? LoadString(54, "ar");
    public static string aS() => StringCache[55] ?? LoadString(55, "aS");
    public static string cE() => StringCache[56] ?? LoadString(56, "cE");
    public static string ce() => StringCache[57] ?? LoadString(57, "ce");
    public static string cF() => StringCache[58] ?? LoadString(58, "cF");
    public static string cf() => StringCache[59] ?? LoadString(59, "cf");
    public static string co() => StringCache[60] ?? LoadString(60, "co");
    public static string cP() => StringCache[61] ?? LoadString(61, "cP");
    public static string cg() => StringCache[62] ?? LoadString(62, "cg");
    public static string e() => StringCache[63] ?? LoadString(63, "e");
    public static string cH() => StringCache[64] ?? LoadString(64, "cH");
    public static string F() => StringCache[65] ?? LoadString(65, "F");
    public static string ch() => StringCache[66] ?? LoadString(66, "ch");
    public static string cp() => StringCache[67] ?? LoadString(67, "cp");
    public static string cQ() => StringCache[68] ?? LoadString(68, "cQ");
    public static string cG() => StringCache[69] ?? LoadString(69, "cG");
    public static string cI() => StringCache[70] ?? LoadString(70, "cI");

    private static string LoadString(int index, string key)
    {
        return StringCache[index] = "la.pa." + index + "." + key;
    }
}
