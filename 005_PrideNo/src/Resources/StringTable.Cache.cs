/*
 * Keeps the loaded text of the string table's entries in two caches. Indexed entries live in a
 * fixed array of 3685 slots and are reached through the numbered accessors; named entries live in
 * a concurrent dictionary and are reached through the named ones. Each numbered accessor reads its
 * slot first and calls LoadString only while the slot is null, and LoadString fills the slot
 * before returning, so an entry is built once and then served from the array. Named entries are
 * built on their first request and are kept under their name.
 */
using System.Collections.Concurrent;

namespace Resources
{
    /// <summary>
    /// The cache and the load the accessors of StringTable.cs and StringTable.GetString.cs call, and the
    /// accessors the callers use that neither file defines. The table's data (the packed entries the
    /// offsets point into) is not in the repository: with no data present an entry yields a
    /// placeholder made from its own key (its index or name), so values stay distinct and stable.
    /// </summary>
    internal partial class StringTable
    {
        /// <summary>One slot per entry index; null means "not loaded yet".</summary>
        private static readonly string[] StringCache = new string[3685];

        /// <summary>Slots of the entries known only by name.</summary>
        private static readonly ConcurrentDictionary<string, string> NamedCache = new();

        /// <summary>Loads entry <paramref name="index"/> (at offset for length in the data) and stores it in its slot.</summary>
        private static string LoadString(int index, int offset, int length)
        {
            // Offset and length are not read here: the text depends only on the index. Entry 2076
            // becomes "StringTable#2076" whatever offset it is loaded with, and every index yields
            // a different string.
            string value = "StringTable#" + index;
            // The store must happen before the return so the accessor's next call finds the slot
            // filled. The index must lie in 0 to 3684; a larger or negative index throws
            // IndexOutOfRangeException here. If two threads reach an empty slot at once, both
            // build and store the same text, so the slot ends with equal content either way.
            StringCache[index] = value;
            return value;
        }

        /// <summary>
        /// Used by the accessors, which know only the index. It passes zero for offset and length,
        /// and since the three-argument load ignores them, the result equals a load of the same
        /// index with any other offset.
        /// </summary>
        private static string LoadString(int index) => LoadString(index, 0, 0);

        /// <summary>
        /// Passes all three arguments unchanged to LoadString, so it fills the same slot and
        /// returns the same text as a direct load of that index.
        /// </summary>
        private static string cvw(int index, int offset, int length) => LoadString(index, offset, length);

        /// <summary>
        /// GetOrAdd returns the stored text when the name is already present; otherwise it adds
        /// "StringTable." followed by the name, so AllOptionKey yields "StringTable.AllOptionKey".
        /// Under contention the factory may run on more than one thread, but the dictionary keeps
        /// one value per name and the factory's result depends only on the name. The static lambda
        /// captures nothing, so no closure is allocated per call.
        /// </summary>
        private static string LoadNamed(string name) => NamedCache.GetOrAdd(name, static n => "StringTable." + n);

        /// <summary>
        /// Worked trace: the first call finds slot 1111 null and calls LoadString(1111), which
        /// calls LoadString(1111, 0, 0). That stores "StringTable#1111" in the slot and returns it,
        /// and every later call returns the slot's value without a load. Each accessor reads the
        /// slot whose number its name ends with.
        /// </summary>
        public static string CachedString1111() => StringCache[1111] ?? LoadString(1111);
        public static string CachedString2076() => StringCache[2076] ?? LoadString(2076);
        /// <summary>
        /// Adjacent indices such as 2076 and 2077 occupy separate slots and load independently:
        /// calling one accessor never fills the other's slot.
        /// </summary>
        public static string CachedString2077() => StringCache[2077] ?? LoadString(2077);
        public static string CachedString2105() => StringCache[2105] ?? LoadString(2105);
        public static string CachedString2106() => StringCache[2106] ?? LoadString(2106);
        public static string CachedString2107() => StringCache[2107] ?? LoadString(2107);
        public static string CachedString2108() => StringCache[2108] ?? LoadString(2108);
        public static string CachedString2114() => StringCache[2114] ?? LoadString(2114);
        public static string CachedString2125() => StringCache[2125] ?? LoadString(2125);
        public static string CachedString2185() => StringCache[2185] ?? LoadString(2185);
        public static string CachedString2241() => StringCache[2241] ?? LoadString(2241);
        public static string CachedString2243() => StringCache[2243] ?? LoadString(2243);
        public static string CachedString2244() => StringCache[2244] ?? LoadString(2244);
        public static string CachedString2245() => StringCache[2245] ?? LoadString(2245);
        public static string CachedString2263() => StringCache[2263] ?? LoadString(2263);
        public static string CachedString2264() => StringCache[2264] ?? LoadString(2264);
        public static string CachedString2265() => StringCache[2265] ?? LoadString(2265);
        public static string CachedString2266() => StringCache[2266] ?? LoadString(2266);
        public static string CachedString2267() => StringCache[2267] ?? LoadString(2267);
        public static string CachedString2268() => StringCache[2268] ?? LoadString(2268);
        public static string CachedString2269() => StringCache[2269] ?? LoadString(2269);
        public static string CachedString2270() => StringCache[2270] ?? LoadString(2270);
        public static string CachedString2271() => StringCache[2271] ?? LoadString(2271);
        public static string CachedString2272() => StringCache[2272] ?? LoadString(2272);
        public static string CachedString2273() => StringCache[2273] ?? LoadString(2273);
        public static string CachedString2274() => StringCache[2274] ?? LoadString(2274);
        public static string CachedString2275() => StringCache[2275] ?? LoadString(2275);
        public static string CachedString2276() => StringCache[2276] ?? LoadString(2276);
        public static string CachedString2277() => StringCache[2277] ?? LoadString(2277);
        public static string CachedString2278() => StringCache[2278] ?? LoadString(2278);
        public static string CachedString2279() => StringCache[2279] ?? LoadString(2279);
        public static string CachedString2280() => StringCache[2280] ?? LoadString(2280);
        public static string CachedString2281() => StringCache[2281] ?? LoadString(2281);
        public static string CachedString2282() => StringCache[2282] ?? LoadString(2282);
        public static string CachedString2283() => StringCache[2283] ?? LoadString(2283);
        public static string CachedString2284() => StringCache[2284] ?? LoadString(2284);
        public static string CachedString2285() => StringCache[2285] ?? LoadString(2285);
        public static string CachedString2286() => StringCache[2286] ?? LoadString(2286);
        public static string CachedString2287() => StringCache[2287] ?? LoadString(2287);
        public static string CachedString2288() => StringCache[2288] ?? LoadString(2288);
        public static string CachedString2289() => StringCache[2289] ?? LoadString(2289);
        public static string CachedString2290() => StringCache[2290] ?? LoadString(2290);
        public static string CachedString2291() => StringCache[2291] ?? LoadString(2291);
        public static string CachedString2305() => StringCache[2305] ?? LoadString(2305);
        public static string CachedString2306() => StringCache[2306] ?? LoadString(2306);
        public static string CachedString2307() => StringCache[2307] ?? LoadString(2307);
        public static string CachedString2308() => StringCache[2308] ?? LoadString(2308);
        public static string CachedString2309() => StringCache[2309] ?? LoadString(2309);
        public static string CachedString2310() => StringCache[2310] ?? LoadString(2310);
        public static string CachedString2311() => StringCache[2311] ?? LoadString(2311);
        public static string CachedString2312() => StringCache[2312] ?? LoadString(2312);
        public static string CachedString2313() => StringCache[2313] ?? LoadString(2313);
        public static string CachedString2314() => StringCache[2314] ?? LoadString(2314);
        public static string CachedString2315() => StringCache[2315] ?? LoadString(2315);
        public static string CachedString2316() => StringCache[2316] ?? LoadString(2316);
        public static string CachedString2317() => StringCache[2317] ?? LoadString(2317);
        public static string CachedString2318() => StringCache[2318] ?? LoadString(2318);
        public static string CachedString2319() => StringCache[2319] ?? LoadString(2319);
        public static string CachedString2320() => StringCache[2320] ?? LoadString(2320);
        public static string CachedString2321() => StringCache[2321] ?? LoadString(2321);
        public static string CachedString2322() => StringCache[2322] ?? LoadString(2322);
        public static string CachedString2323() => StringCache[2323] ?? LoadString(2323);
        public static string CachedString2324() => StringCache[2324] ?? LoadString(2324);
        public static string CachedString2325() => StringCache[2325] ?? LoadString(2325);
        public static string CachedString2326() => StringCache[2326] ?? LoadString(2326);
        public static string CachedString2327() => StringCache[2327] ?? LoadString(2327);
        public static string CachedString2328() => StringCache[2328] ?? LoadString(2328);
        public static string CachedString2329() => StringCache[2329] ?? LoadString(2329);
        public static string CachedString2334() => StringCache[2334] ?? LoadString(2334);
        /// <summary>
        /// The GetString, StringAt and StringEntry groups use the same read-then-load pattern as
        /// the CachedString group and the same single array; only the name prefix differs, so the
        /// text an index yields does not depend on which group reads it.
        /// </summary>
        public static string GetString2535() => StringCache[2535] ?? LoadString(2535);
        public static string GetString2536() => StringCache[2536] ?? LoadString(2536);
        public static string GetString2537() => StringCache[2537] ?? LoadString(2537);
        public static string GetString2538() => StringCache[2538] ?? LoadString(2538);
        public static string GetString2539() => StringCache[2539] ?? LoadString(2539);
        public static string GetString2540() => StringCache[2540] ?? LoadString(2540);
        public static string GetString2541() => StringCache[2541] ?? LoadString(2541);
        public static string GetString2542() => StringCache[2542] ?? LoadString(2542);
        public static string GetString2543() => StringCache[2543] ?? LoadString(2543);
        public static string GetString2544() => StringCache[2544] ?? LoadString(2544);
        public static string GetString2545() => StringCache[2545] ?? LoadString(2545);
        public static string GetString2546() => StringCache[2546] ?? LoadString(2546);
        public static string GetString2547() => StringCache[2547] ?? LoadString(2547);
        public static string GetString2548() => StringCache[2548] ?? LoadString(2548);
        public static string GetString2549() => StringCache[2549] ?? LoadString(2549);
        public static string GetString2550() => StringCache[2550] ?? LoadString(2550);
        public static string GetString2551() => StringCache[2551] ?? LoadString(2551);
        public static string GetString2552() => StringCache[2552] ?? LoadString(2552);
        public static string GetString2553() => StringCache[2553] ?? LoadString(2553);
        public static string GetString2554() => StringCache[2554] ?? LoadString(2554);
        public static string GetString2555() => StringCache[2555] ?? LoadString(2555);
        public static string GetString2556() => StringCache[2556] ?? LoadString(2556);
        public static string GetString2557() => StringCache[2557] ?? LoadString(2557);
        public static string GetString2558() => StringCache[2558] ?? LoadString(2558);
        public static string GetString2559() => StringCache[2559] ?? LoadString(2559);
        public static string GetString2560() => StringCache[2560] ?? LoadString(2560);
        public static string GetString2682() => StringCache[2682] ?? LoadString(2682);
        public static string GetString2683() => StringCache[2683] ?? LoadString(2683);
        public static string GetString2684() => StringCache[2684] ?? LoadString(2684);
        public static string GetString2688() => StringCache[2688] ?? LoadString(2688);
        public static string GetString2689() => StringCache[2689] ?? LoadString(2689);
        public static string GetString2690() => StringCache[2690] ?? LoadString(2690);
        public static string StringAt1759() => StringCache[1759] ?? LoadString(1759);
        public static string StringAt1764() => StringCache[1764] ?? LoadString(1764);
        public static string StringAt1767() => StringCache[1767] ?? LoadString(1767);
        public static string StringAt1768() => StringCache[1768] ?? LoadString(1768);
        public static string StringAt1769() => StringCache[1769] ?? LoadString(1769);
        public static string StringAt1770() => StringCache[1770] ?? LoadString(1770);
        public static string StringAt1777() => StringCache[1777] ?? LoadString(1777);
        public static string StringAt1779() => StringCache[1779] ?? LoadString(1779);
        public static string StringAt1809() => StringCache[1809] ?? LoadString(1809);
        public static string StringAt1860() => StringCache[1860] ?? LoadString(1860);
        public static string StringAt1875() => StringCache[1875] ?? LoadString(1875);
        public static string StringAt1876() => StringCache[1876] ?? LoadString(1876);
        public static string StringAt1877() => StringCache[1877] ?? LoadString(1877);
        public static string StringAt2044() => StringCache[2044] ?? LoadString(2044);
        /// <summary>
        /// The two highest indices read by any accessor here, 3394 and 3401, still lie below the
        /// array's last valid slot, 3684.
        /// </summary>
        public static string StringEntry3394() => StringCache[3394] ?? LoadString(3394);
        public static string StringEntry3401() => StringCache[3401] ?? LoadString(3401);
        /// <summary>
        /// From here on each accessor passes its own method name, taken by nameof, to LoadNamed.
        /// Renaming a method therefore changes both its key and its text.
        /// </summary>
        public static string AllOptionKey() => LoadNamed(nameof(AllOptionKey));
        public static string BannerDialogErrorMessage() => LoadNamed(nameof(BannerDialogErrorMessage));
        public static string DefaultTag() => LoadNamed(nameof(DefaultTag));
        public static string DelayKey() => LoadNamed(nameof(DelayKey));
        /// <summary>
        /// EI and ES follow the same rule as every named accessor: EI returns "StringTable.EI" and
        /// ES returns "StringTable.ES".
        /// </summary>
        public static string EI() => LoadNamed(nameof(EI));
        public static string ES() => LoadNamed(nameof(ES));
        /// <summary>
        /// PU and Pu are separate entries because the dictionary compares string keys with the
        /// default ordinal, case-sensitive comparison, so they yield "StringTable.PU" and
        /// "StringTable.Pu". The same holds for QY and Qy and for QZ and Qz.
        /// </summary>
        public static string PU() => LoadNamed(nameof(PU));
        public static string Pu() => LoadNamed(nameof(Pu));
        public static string QL() => LoadNamed(nameof(QL));
        public static string QY() => LoadNamed(nameof(QY));
        public static string QZ() => LoadNamed(nameof(QZ));
        public static string Qy() => LoadNamed(nameof(Qy));
        public static string Qz() => LoadNamed(nameof(Qz));
        public static string dr() => LoadNamed(nameof(dr));
        /// <summary>
        /// qA to qK (11 names) and qa to qj (10 names) are 21 separate keys, each built on first
        /// call as "StringTable." plus the name. For example, qa gives "StringTable.qa" and qA
        /// gives "StringTable.qA".
        /// </summary>
        public static string qA() => LoadNamed(nameof(qA));
        public static string qB() => LoadNamed(nameof(qB));
        public static string qC() => LoadNamed(nameof(qC));
        public static string qD() => LoadNamed(nameof(qD));
        public static string qE() => LoadNamed(nameof(qE));
        public static string qF() => LoadNamed(nameof(qF));
        public static string qG() => LoadNamed(nameof(qG));
        public static string qH() => LoadNamed(nameof(qH));
        public static string qI() => LoadNamed(nameof(qI));
        public static string qJ() => LoadNamed(nameof(qJ));
        public static string qK() => LoadNamed(nameof(qK));
        public static string qa() => LoadNamed(nameof(qa));
        public static string qb() => LoadNamed(nameof(qb));
        public static string qc() => LoadNamed(nameof(qc));
        public static string qd() => LoadNamed(nameof(qd));
        public static string qe() => LoadNamed(nameof(qe));
        public static string qf() => LoadNamed(nameof(qf));
        public static string qg() => LoadNamed(nameof(qg));
        public static string qh() => LoadNamed(nameof(qh));
        public static string qi() => LoadNamed(nameof(qi));
        /// <summary>
        /// Nothing removes entries from either cache, so a name's or an index's text stays the same
        /// for the life of the process once built.
        /// </summary>
        public static string qj() => LoadNamed(nameof(qj));
    }
}
