using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views.Pages.SearchResult;

/// <summary>
/// Search results for a keyword (navigation parameter: the keyword); the main window changes the
/// keyword in place while the page is shown. Shows the users a page at a time, the wallpapers and the
/// suggested wallpapers; a user opens their page, a wallpaper its detail.
/// </summary>
public sealed partial class SearchResultPage1 : Page
{
    public SearchResultViewModel ViewModel { get; private set; } = new();

    public SearchResultPage1()
    {
        InitializeComponent();
        ResourceExtensions.LocalizeContent(UserBackwardButton, UserForwardButton, RetryButton, SuggestionButton);
        Unloaded += (_, _) =>
        {
            if (ViewModel.LoadingCollection != null) ViewModel.ReportExposeItemsCommand.Execute(null);
        };
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is string keyword)
        {
            ViewModel = new SearchResultViewModel(keyword);
            ViewModel.RefreshUserResultCommand.Execute(null);
        }
        DataContext = ViewModel;
        base.OnNavigatedTo(e);
    }

    /// <summary>
    /// The view model only takes the new keyword (UpdateKeyword), so the page searches it again.
    /// </summary>
    public void ChangeKeyword(string keyword)
    {
        if (ViewModel.UpdateKeyword(keyword))
        {
            ViewModel.RefreshCommand.Execute(null);
            ViewModel.RefreshUserResultCommand.Execute(null);
        }
    }

    private void OnUserClick(object sender, ItemClickEventArgs e)
    {
        App.GetService<MainWindow>().GotoGuestsPage(((SearchUserResultViewModel)e.ClickedItem).UserId);
    }

    private void OnWallpaperClick(object sender, ItemClickEventArgs e)
    {
        ViewModel.DetailClick(((WallpaperItemViewModel)e.ClickedItem).WallpaperInfo.Id);
    }
}
