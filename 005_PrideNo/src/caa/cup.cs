/*
 * Hands out 67 named strings, each cached after first use: an accessor returns its slot in cell
 * when set, and otherwise calls Load, which builds the text from the prefix "cup." and the
 * accessor's name, stores it in that slot and returns it. No call order is needed; the first call
 * to any accessor fills only that accessor's slot. There is no locking, so two threads making the
 * same first call may both run Load, but each writes an equal string, so every caller sees the
 * same text.
 */
namespace caa
{
    /// <summary>
    /// PrideNo's hidden-string table named by its callers (Program, the card skeleton animation (AnimatedVisuals/CardLoading.cs),
    /// the wallpaper detail and suggestion view models). The table's data is not in the repository:
    /// each accessor reads its cache slot and otherwise loads its entry, which, with no data present,
    /// is a placeholder made from the accessor's own name (distinct and stable).
    /// </summary>
    internal static class cup
    {
        /// <summary>
        /// One slot per accessor, indices 0 to 66 each used by exactly one accessor; a null slot
        /// means that entry has not been loaded yet.
        /// </summary>
        private static readonly string[] cell = new string[67];

        /// <summary>
        /// Stores before returning, so the accessor's next call finds the slot set and skips Load;
        /// an index outside 0 to 66 throws IndexOutOfRangeException.
        /// </summary>
        private static string Load(int index, string key)
        {
            // For example Bw() yields "cup.Bw"; the text depends only on key, so it is the same on
            // every run.
            string value = "cup." + key;
            cell[index] = value;
            return value;
        }

        /// <summary>
        /// Each accessor pairs an index with its own name, and the two must match, since a wrong
        /// index would fill or read another accessor's slot and return that accessor's text.
        /// </summary>
        public static string Bw() => cell[0] ?? Load(0, nameof(Bw));
        public static string EC() => cell[1] ?? Load(1, nameof(EC));
        public static string Ve() => cell[2] ?? Load(2, nameof(Ve));
        public static string WS() => cell[3] ?? Load(3, nameof(WS));
        public static string Wo() => cell[4] ?? Load(4, nameof(Wo));
        public static string Ws() => cell[5] ?? Load(5, nameof(Ws));
        /// <summary>
        /// aCR and aCr differ only in case; C# names are case-sensitive, so nameof gives "cup.aCR"
        /// and "cup.aCr", two distinct strings in slots 6 and 7.
        /// </summary>
        public static string aCR() => cell[6] ?? Load(6, nameof(aCR));
        public static string aCr() => cell[7] ?? Load(7, nameof(aCr));
        public static string aFV() => cell[8] ?? Load(8, nameof(aFV));
        public static string aFt() => cell[9] ?? Load(9, nameof(aFt));
        public static string aH() => cell[10] ?? Load(10, nameof(aH));
        public static string aHE() => cell[11] ?? Load(11, nameof(aHE));
        public static string aHF() => cell[12] ?? Load(12, nameof(aHF));
        public static string aHG() => cell[13] ?? Load(13, nameof(aHG));
        public static string aHH() => cell[14] ?? Load(14, nameof(aHH));
        public static string aHI() => cell[15] ?? Load(15, nameof(aHI));
        public static string aHJ() => cell[16] ?? Load(16, nameof(aHJ));
        public static string aHe() => cell[17] ?? Load(17, nameof(aHe));
        public static string aHf() => cell[18] ?? Load(18, nameof(aHf));
        public static string aHg() => cell[19] ?? Load(19, nameof(aHg));
        public static string aHh() => cell[20] ?? Load(20, nameof(aHh));
        public static string aHi() => cell[21] ?? Load(21, nameof(aHi));
        public static string abo() => cell[22] ?? Load(22, nameof(abo));
        public static string acB() => cell[23] ?? Load(23, nameof(acB));
        public static string aco() => cell[24] ?? Load(24, nameof(aco));
        public static string agJ() => cell[25] ?? Load(25, nameof(agJ));
        public static string agK() => cell[26] ?? Load(26, nameof(agK));
        public static string agL() => cell[27] ?? Load(27, nameof(agL));
        public static string agc() => cell[28] ?? Load(28, nameof(agc));
        public static string agj() => cell[29] ?? Load(29, nameof(agj));
        public static string agk() => cell[30] ?? Load(30, nameof(agk));
        public static string agl() => cell[31] ?? Load(31, nameof(agl));
        public static string dr() => cell[32] ?? Load(32, nameof(dr));
        public static string eH() => cell[33] ?? Load(33, nameof(eH));
        /// <summary>
        /// Slot 34; like every accessor here it takes no arguments and returns a non-null string,
        /// since Load never returns null.
        /// </summary>
        public static string h() => cell[34] ?? Load(34, nameof(h));
        public static string ju() => cell[35] ?? Load(35, nameof(ju));
        public static string pb() => cell[36] ?? Load(36, nameof(pb));
        public static string qM() => cell[37] ?? Load(37, nameof(qM));
        public static string qq() => cell[38] ?? Load(38, nameof(qq));
        public static string rW() => cell[39] ?? Load(39, nameof(rW));
        public static string vM() => cell[40] ?? Load(40, nameof(vM));
        public static string wg() => cell[41] ?? Load(41, nameof(wg));
        public static string xM() => cell[42] ?? Load(42, nameof(xM));
        public static string xN() => cell[43] ?? Load(43, nameof(xN));
        public static string xO() => cell[44] ?? Load(44, nameof(xO));
        public static string xP() => cell[45] ?? Load(45, nameof(xP));
        public static string xQ() => cell[46] ?? Load(46, nameof(xQ));
        public static string xR() => cell[47] ?? Load(47, nameof(xR));
        public static string xS() => cell[48] ?? Load(48, nameof(xS));
        public static string xT() => cell[49] ?? Load(49, nameof(xT));
        public static string xl() => cell[50] ?? Load(50, nameof(xl));
        public static string xm() => cell[51] ?? Load(51, nameof(xm));
        public static string xn() => cell[52] ?? Load(52, nameof(xn));
        public static string xo() => cell[53] ?? Load(53, nameof(xo));
        public static string xp() => cell[54] ?? Load(54, nameof(xp));
        public static string xq() => cell[55] ?? Load(55, nameof(xq));
        public static string xr() => cell[56] ?? Load(56, nameof(xr));
        public static string xs() => cell[57] ?? Load(57, nameof(xs));
        public static string xt() => cell[58] ?? Load(58, nameof(xt));
        public static string xw() => cell[59] ?? Load(59, nameof(xw));
        public static string yk() => cell[60] ?? Load(60, nameof(yk));
        public static string zQ() => cell[61] ?? Load(61, nameof(zQ));
        public static string zp() => cell[62] ?? Load(62, nameof(zp));
        public static string zy() => cell[63] ?? Load(63, nameof(zy));
        public static string eh() => cell[64] ?? Load(64, nameof(eh));
        public static string eI() => cell[65] ?? Load(65, nameof(eI));
        /// <summary>
        /// YT takes the last slot, 66; a further accessor needs cell enlarged beyond 67 entries, or
        /// its Load call throws.
        /// </summary>
        public static string YT() => cell[66] ?? Load(66, nameof(YT));
    }
}
