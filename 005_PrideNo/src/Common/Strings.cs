namespace Common
{
    /// <summary>
    /// The hidden-string table PrideNo's wallpaper service client reads as Common.Strings (CS). Its
    /// data is not in the repository: each entry is cached in its slot on first read and, with no
    /// data present, loads as a placeholder made from its own name.
    /// </summary>
    internal static class Strings
    {
        private static readonly string[] StringCache = new string[19];

        private static string LoadString(int index, string key)
        {
            string value = "CS." + key;
            StringCache[index] = value;
            return value;
        }

        public static string Dx => StringCache[0] ?? LoadString(0, nameof(Dx));
        public static string Pb => StringCache[1] ?? LoadString(1, nameof(Pb));
        public static string PG => StringCache[2] ?? LoadString(2, nameof(PG));
        public static string Pc => StringCache[3] ?? LoadString(3, nameof(Pc));
        public static string AE => StringCache[4] ?? LoadString(4, nameof(AE));
        public static string PF => StringCache[5] ?? LoadString(5, nameof(PF));
        public static string Pd => StringCache[6] ?? LoadString(6, nameof(Pd));
        public static string PJ => StringCache[7] ?? LoadString(7, nameof(PJ));
        public static string Pf => StringCache[8] ?? LoadString(8, nameof(Pf));
        public static string PK => StringCache[9] ?? LoadString(9, nameof(PK));
        public static string Pg => StringCache[10] ?? LoadString(10, nameof(Pg));
        public static string Ck => StringCache[11] ?? LoadString(11, nameof(Ck));
        public static string Ik => StringCache[12] ?? LoadString(12, nameof(Ik));
        public static string Cl => StringCache[13] ?? LoadString(13, nameof(Cl));
        public static string PE => StringCache[14] ?? LoadString(14, nameof(PE));
        public static string AC => StringCache[15] ?? LoadString(15, nameof(AC));
        public static string AD => StringCache[16] ?? LoadString(16, nameof(AD));
        public static string AB => StringCache[17] ?? LoadString(17, nameof(AB));
        public static string AA => StringCache[18] ?? LoadString(18, nameof(AA));
    }
}
