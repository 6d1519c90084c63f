using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages.SearchResult;

/// <summary>
/// Search results for a keyword (navigation parameter: the keyword); the main window changes the
/// keyword in place while the page is shown.
/// </summary>
public sealed partial class SearchResultPage1 : Page
{
    public SearchResultViewModel ViewModel { get; private set; } = new();

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is string keyword)
        {
            ViewModel = new SearchResultViewModel(keyword);
        }
        DataContext = ViewModel;
        base.OnNavigatedTo(e);
    }

    public void ChangeKeyword(string keyword)
    {
        ViewModel.UpdateKeyword(keyword);
    }
}
