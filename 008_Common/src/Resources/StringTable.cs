// Hidden-string table Resources.StringTable. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace Resources;

/// <summary>
/// Each getter returns slot N of StringCache and builds the value through LoadString only while the
/// slot is null, so the first call for an entry allocates a string and later calls return that
/// instance. The number in a getter's name is not its slot: slots run 0 to 91 in declaration order,
/// while the names jump around, as the notes below show.
/// </summary>
internal static class StringTable
{
    /// <summary>
    /// There are 92 slots, one per getter, and the last getter, StringAt526, uses index 91. A
    /// getter added after it needs the array grown to keep its index in range; otherwise its first
    /// call throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] StringCache = new string[92];

    /// <summary>
    /// Slot 0 pairs with StringAt432, and up to slot 16 (StringAt448) each name equals 432 plus its
    /// slot.
    /// </summary>
    public static string StringAt432() => StringCache[0] ?? LoadString(0, "StringAt432");
    public static string StringAt433() => StringCache[1] ?? LoadString(1, "StringAt433");
    public static string StringAt434() => StringCache[2] ?? LoadString(2, "StringAt434");
    public static string StringAt435() => StringCache[3] ?? LoadString(3, "StringAt435");
    public static string StringAt436() => StringCache[4] ?? LoadString(4, "StringAt436");
    public static string StringAt437() => StringCache[5] ?? LoadString(5, "StringAt437");
    public static string StringAt438() => StringCache[6] ?? LoadString(6, "StringAt438");
    public static string StringAt439() => StringCache[7] ?? LoadString(7, "StringAt439");
    public static string StringAt440() => StringCache[8] ?? LoadString(8, "StringAt440");
    public static string StringAt441() => StringCache[9] ?? LoadString(9, "StringAt441");
    public static string StringAt442() => StringCache[10] ?? LoadString(10, "StringAt442");
    public static string StringAt443() => StringCache[11] ?? LoadString(11, "StringAt443");
    public static string StringAt444() => StringCache[12] ?? LoadString(12, "StringAt444");
    public static string StringAt445() => StringCache[13] ?? LoadString(13, "StringAt445");
    public static string StringAt446() => StringCache[14] ?? LoadString(14, "StringAt446");
    public static string StringAt447() => StringCache[15] ?? LoadString(15, "StringAt447");
    public static string StringAt448() => StringCache[16] ?? LoadString(16, "StringAt448");
    /// <summary>
    /// The pattern breaks here: StringAt450 takes slot 17, not 18, so a slot cannot be computed
    /// from a name and must be read from the getter itself.
    /// </summary>
    public static string StringAt450() => StringCache[17] ?? LoadString(17, "StringAt450");
    public static string StringAt451() => StringCache[18] ?? LoadString(18, "StringAt451");
    public static string StringAt452() => StringCache[19] ?? LoadString(19, "StringAt452");
    public static string StringAt454() => StringCache[20] ?? LoadString(20, "StringAt454");
    public static string StringAt455() => StringCache[21] ?? LoadString(21, "StringAt455");
    public static string StringAt456() => StringCache[22] ?? LoadString(22, "StringAt456");
    public static string StringAt458() => StringCache[23] ?? LoadString(23, "StringAt458");
    public static string StringAt459() => StringCache[24] ?? LoadString(24, "StringAt459");
    public static string StringAt460() => StringCache[25] ?? LoadString(25, "StringAt460");
    public static string StringAt462() => StringCache[26] ?? LoadString(26, "StringAt462");
    public static string StringAt463() => StringCache[27] ?? LoadString(27, "StringAt463");
    public static string StringAt464() => StringCache[28] ?? LoadString(28, "StringAt464");
    public static string StringAt465() => StringCache[29] ?? LoadString(29, "StringAt465");
    public static string StringAt466() => StringCache[30] ?? LoadString(30, "StringAt466");
    public static string StringAt468() => StringCache[31] ?? LoadString(31, "StringAt468");
    public static string StringAt469() => StringCache[32] ?? LoadString(32, "StringAt469");
    public static string StringAt470() => StringCache[33] ?? LoadString(33, "StringAt470");
    public static string StringAt472() => StringCache[34] ?? LoadString(34, "StringAt472");
    public static string StringAt473() => StringCache[35] ?? LoadString(35, "StringAt473");
    public static string StringAt474() => StringCache[36] ?? LoadString(36, "StringAt474");
    public static string StringAt477() => StringCache[37] ?? LoadString(37, "StringAt477");
    public static string StringAt478() => StringCache[38] ?? LoadString(38, "StringAt478");
    public static string StringAt479() => StringCache[39] ?? LoadString(39, "StringAt479");
    public static string StringAt480() => StringCache[40] ?? LoadString(40, "StringAt480");
    public static string StringAt481() => StringCache[41] ?? LoadString(41, "StringAt481");
    public static string StringAt482() => StringCache[42] ?? LoadString(42, "StringAt482");
    public static string StringAt483() => StringCache[43] ?? LoadString(43, "StringAt483");
    public static string StringAt484() => StringCache[44] ?? LoadString(44, "StringAt484");
    public static string StringAt485() => StringCache[45] ?? LoadString(45, "StringAt485");
    public static string StringAt486() => StringCache[46] ?? LoadString(46, "StringAt486");
    public static string StringAt487() => StringCache[47] ?? LoadString(47, "StringAt487");
    public static string StringAt488() => StringCache[48] ?? LoadString(48, "StringAt488");
    public static string StringAt489() => StringCache[49] ?? LoadString(49, "StringAt489");
    /// <summary>
    /// StringAt384 sits at slot 50, between StringAt489 (49) and StringAt490 (51). The names are
    /// not sorted, so look a getter up by name rather than by position.
    /// </summary>
    public static string StringAt384() => StringCache[50] ?? LoadString(50, "StringAt384");
    public static string StringAt490() => StringCache[51] ?? LoadString(51, "StringAt490");
    public static string StringAt491() => StringCache[52] ?? LoadString(52, "StringAt491");
    public static string StringAt492() => StringCache[53] ?? LoadString(53, "StringAt492");
    public static string StringAt493() => StringCache[54] ?? LoadString(54, "StringAt493");
    public static string StringAt494() => StringCache[55] ?? LoadString(55, "StringAt494");
    /// <summary>
    /// StringAt502 to StringAt506 take slots 56 to 60, which come before StringAt495 to StringAt499
    /// at slots 61 to 65.
    /// </summary>
    public static string StringAt502() => StringCache[56] ?? LoadString(56, "StringAt502");
    public static string StringAt503() => StringCache[57] ?? LoadString(57, "StringAt503");
    public static string StringAt504() => StringCache[58] ?? LoadString(58, "StringAt504");
    public static string StringAt505() => StringCache[59] ?? LoadString(59, "StringAt505");
    public static string StringAt506() => StringCache[60] ?? LoadString(60, "StringAt506");
    public static string StringAt495() => StringCache[61] ?? LoadString(61, "StringAt495");
    public static string StringAt496() => StringCache[62] ?? LoadString(62, "StringAt496");
    public static string StringAt497() => StringCache[63] ?? LoadString(63, "StringAt497");
    public static string StringAt498() => StringCache[64] ?? LoadString(64, "StringAt498");
    public static string StringAt499() => StringCache[65] ?? LoadString(65, "StringAt499");
    /// <summary>
    /// StringAt501 (slot 66) comes before StringAt500 (slot 67); their keys still differ, so each
    /// gets its own value.
    /// </summary>
    public static string StringAt501() => StringCache[66] ?? LoadString(66, "StringAt501");
    public static string StringAt500() => StringCache[67] ?? LoadString(67, "StringAt500");
    /// <summary>
    /// StringAt393 at slot 68 is followed by StringAt514 to StringAt517 (slots 69 to 72) and then
    /// by StringAt507 at slot 73.
    /// </summary>
    public static string StringAt393() => StringCache[68] ?? LoadString(68, "StringAt393");
    public static string StringAt514() => StringCache[69] ?? LoadString(69, "StringAt514");
    public static string StringAt515() => StringCache[70] ?? LoadString(70, "StringAt515");
    public static string StringAt516() => StringCache[71] ?? LoadString(71, "StringAt516");
    public static string StringAt517() => StringCache[72] ?? LoadString(72, "StringAt517");
    public static string StringAt507() => StringCache[73] ?? LoadString(73, "StringAt507");
    public static string StringAt508() => StringCache[74] ?? LoadString(74, "StringAt508");
    /// <summary>
    /// StringAt62, StringAt172 and StringAt88 take slots 75, 78 and 80 among the 500s, with the
    /// same lazy fill as every other entry.
    /// </summary>
    public static string StringAt62() => StringCache[75] ?? LoadString(75, "StringAt62");
    public static string StringAt509() => StringCache[76] ?? LoadString(76, "StringAt509");
    public static string StringAt510() => StringCache[77] ?? LoadString(77, "StringAt510");
    public static string StringAt172() => StringCache[78] ?? LoadString(78, "StringAt172");
    public static string StringAt511() => StringCache[79] ?? LoadString(79, "StringAt511");
    public static string StringAt88() => StringCache[80] ?? LoadString(80, "StringAt88");
    public static string StringAt512() => StringCache[81] ?? LoadString(81, "StringAt512");
    public static string StringAt513() => StringCache[82] ?? LoadString(82, "StringAt513");
    /// <summary>
    /// StringAt518 to StringAt526 fill slots 83 to 91, the last slots of the array.
    /// </summary>
    public static string StringAt518() => StringCache[83] ?? LoadString(83, "StringAt518");
    public static string StringAt519() => StringCache[84] ?? LoadString(84, "StringAt519");
    public static string StringAt520() => StringCache[85] ?? LoadString(85, "StringAt520");
    public static string StringAt521() => StringCache[86] ?? LoadString(86, "StringAt521");
    public static string StringAt522() => StringCache[87] ?? LoadString(87, "StringAt522");
    public static string StringAt523() => StringCache[88] ?? LoadString(88, "StringAt523");
    public static string StringAt524() => StringCache[89] ?? LoadString(89, "StringAt524");
    public static string StringAt525() => StringCache[90] ?? LoadString(90, "StringAt525");
    public static string StringAt526() => StringCache[91] ?? LoadString(91, "StringAt526");

    /// <summary>
    /// Assigns and returns in one expression, so the caller receives the string just stored. For
    /// example, StringAt433() first sets slot 1 to "Resources.StringTable.StringAt433". If two
    /// threads make the first call together, both build equal strings and the later write stays, so
    /// callers see the same text either way.
    /// </summary>
    private static string LoadString(int index, string key)
    {
        // The prefix plus the getter's own key keeps every value in this table distinct, because
        // no two getters pass the same key.
        return StringCache[index] = "Resources.StringTable." + key;
    }
}
