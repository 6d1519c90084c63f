/*
 * Holds one hot keyword entry for data binding: its position, a display label, and the keyword
 * itself.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class HotKeywordViewModel
{
    [ObservableProperty]
    public int _index;
    [ObservableProperty]
    public string _indexIcon;
    [ObservableProperty]
    public string _shownKeyword;
    [ObservableProperty]
    public string _keyword;

    public HotKeywordViewModel(int index, string shownKeyword, string keyword)
    {
        Index = index;
        // Wraps the one-based position between two fixed characters, so index 0 shows as 1.
        IndexIcon = $"\ue920{index + 1}\ue922";
        // Falls back to the keyword when no display text is given.
        ShownKeyword = shownKeyword ?? keyword;
        Keyword = keyword;
    }
}
