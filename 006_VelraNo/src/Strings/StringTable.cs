namespace Strings
{
    /// <summary>
    /// VelraNo's hidden string table (argument keys and separator, log templates, window title and
    /// icon, analytics names, log file name, Accept header). Each accessor reads its cache slot, then
    /// loads the entry. The table's data is not in the repository, so LoadString fills the slot with
    /// a placeholder made from the accessor's own name: distinct and stable, never the hidden text.
    /// </summary>
    internal static class StringTable
    {
        private static readonly string[] StringCache = new string[44];

        public static string GetString13() => StringCache[13] ?? LoadString(13);
        public static string GetString14() => StringCache[14] ?? LoadString(14);
        public static string GetString15() => StringCache[15] ?? LoadString(15);
        public static string GetString16() => StringCache[16] ?? LoadString(16);
        public static string GetString17() => StringCache[17] ?? LoadString(17);
        public static string GetString18() => StringCache[18] ?? LoadString(18);
        public static string GetString19() => StringCache[19] ?? LoadString(19);
        public static string GetString20() => StringCache[20] ?? LoadString(20);
        public static string GetString21() => StringCache[21] ?? LoadString(21);
        public static string GetString22() => StringCache[22] ?? LoadString(22);
        public static string GetString23() => StringCache[23] ?? LoadString(23);
        public static string GetString24() => StringCache[24] ?? LoadString(24);
        public static string GetString25() => StringCache[25] ?? LoadString(25);
        public static string GetString26() => StringCache[26] ?? LoadString(26);
        public static string GetString27() => StringCache[27] ?? LoadString(27);
        public static string GetString28() => StringCache[28] ?? LoadString(28);
        public static string GetString29() => StringCache[29] ?? LoadString(29);
        public static string GetString30() => StringCache[30] ?? LoadString(30);
        public static string GetString31() => StringCache[31] ?? LoadString(31);
        public static string GetString32() => StringCache[32] ?? LoadString(32);
        public static string GetString33() => StringCache[33] ?? LoadString(33);
        public static string GetString34() => StringCache[34] ?? LoadString(34);
        public static string GetString35() => StringCache[35] ?? LoadString(35);
        public static string GetString36() => StringCache[36] ?? LoadString(36);
        public static string GetString38() => StringCache[38] ?? LoadString(38);
        public static string GetString39() => StringCache[39] ?? LoadString(39);
        public static string GetString40() => StringCache[40] ?? LoadString(40);
        public static string GetString41() => StringCache[41] ?? LoadString(41);
        public static string GetString42() => StringCache[42] ?? LoadString(42);
        public static string GetString43() => StringCache[43] ?? LoadString(43);

        private static string LoadString(int index)
        {
            return StringCache[index] = "GetString" + index;
        }
    }
}
