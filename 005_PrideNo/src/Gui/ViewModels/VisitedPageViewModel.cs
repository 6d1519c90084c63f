/*
 * Holds page state (index category, mine tab, search tab and key) as fields that the
 * CommunityToolkit generator turns into change-notifying properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class VisitedPageViewModel
{
    /// <summary>
    /// Starts null despite its non-nullable type, so it reads null until assigned.
    /// </summary>
    [ObservableProperty]
    private string _indexPageCategoryId = null!;

    [ObservableProperty]
    private string _indexPageCategoryName = null!;

    [ObservableProperty]
    private int _minePageTabIndex;

    [ObservableProperty]
    private string _minePageTabTitle = null!;

    [ObservableProperty]
    private string _searchTabTitle = null!;
    [ObservableProperty]
    private string _searchKey = null!;
}
