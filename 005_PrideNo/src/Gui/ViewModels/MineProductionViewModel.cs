/*
 * Builds three fixed lists of selector options, each option an icon, text and tag triple read from
 * the shared string table. Each list holds five entries, and in every list the first entry carries
 * the default tag. The lists are filled once, when the view model is constructed, and nothing here
 * changes them later.
 */
using System.Collections.Generic;
using Resources;
namespace PrideNo.Gui.ViewModels;
using StringTable = Resources.StringTable;

public class MineProductionViewModel
{
    /// <summary>
    /// The readonly modifier only fixes which list the field points to; entries can still be added
    /// or removed by any caller.
    /// </summary>
    public readonly List<SelectorItemViewModel> LaunchTypes =
        [
            new(StringTable.CachedString2263(), StringTable.CachedString2264(), StringTable.DefaultTag()),
            new(StringTable.CachedString2265(), StringTable.StringAt1770(), StringTable.StringAt1769()),
            new(StringTable.StringAt1875(), StringTable.StringAt1768(), StringTable.StringAt1767()),
            new(StringTable.StringAt1877(), StringTable.StringAt1764(), StringTable.StringAt1759()),
            new(StringTable.CachedString2266(), StringTable.CachedString2267(), StringTable.StringAt1876())
        ];

    public readonly List<SelectorItemViewModel> WallpaperTypes =
    [
        new(StringTable.CachedString2268(), StringTable.CachedString2269(), StringTable.DefaultTag()),
        new(StringTable.CachedString2270(), StringTable.CachedString2271(), StringTable.CachedString2272()),
        new(StringTable.CachedString2273(), StringTable.CachedString2274(), StringTable.CachedString2077()),
        new(StringTable.CachedString2275(), StringTable.CachedString2276(), StringTable.CachedString2277()),
        new(StringTable.CachedString2278(), StringTable.CachedString2279(), StringTable.CachedString2280())
    ];

    /// <summary>
    /// Two pairs of entries here share an icon, so only their text and tag tell them apart.
    /// </summary>
    public readonly List<SelectorItemViewModel> RankTypes =
    [
        new(StringTable.CachedString2281(), StringTable.CachedString2282(), StringTable.DefaultTag()),
        new(StringTable.StringAt1875(), StringTable.CachedString2283(), StringTable.CachedString2284()),
        new(StringTable.StringAt1875(), StringTable.CachedString2285(), StringTable.CachedString2286()),
        new(StringTable.CachedString2287(), StringTable.CachedString2288(), StringTable.CachedString2289()),
        new(StringTable.CachedString2287(), StringTable.CachedString2290(), StringTable.CachedString2291())
    ];
}
/// <summary>
/// Argument order is icon, text, tag; passing them in another order shows the wrong string in each
/// slot.
/// </summary>
public class SelectorItemViewModel(string icon, string text, string tag)
{
    public string Icon = icon;

    public string Text = text;

    public string Tag = tag;
}
