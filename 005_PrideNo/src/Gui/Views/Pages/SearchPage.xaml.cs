using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages.SearchResult;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// Search history and hot keywords; a click searches the keyword as the window's search box does:
/// the typed (shown) text goes into the history, the results page opens for the keyword.
/// </summary>
public sealed partial class SearchPage : Page
{
    private readonly SearchRecommendViewModel viewModel;

    public SearchPage()
    {
        viewModel = App.GetService<SearchRecommendViewModel>();
        InitializeComponent();
        DataContext = viewModel;
        ResourceExtensions.LocalizeContent(ClearHistoryButton);
        Loaded += (_, _) => viewModel.GetHotSearchKeywordsCommand.Execute(null);
    }

    private void OnHistoryClick(object sender, ItemClickEventArgs e)
    {
        var keyword = (string)e.ClickedItem;
        Search(keyword, keyword);
    }

    private void OnHotKeywordClick(object sender, ItemClickEventArgs e)
    {
        var hotKeyword = (HotKeywordViewModel)e.ClickedItem;
        Search(hotKeyword.ShownKeyword, hotKeyword.Keyword);
    }

    private void OnClearHistoryClick(object sender, RoutedEventArgs e)
    {
        viewModel.ClearHistory();
    }

    private void Search(string shown, string keyword)
    {
        viewModel.AddHistoryKeyWord(shown);
        Frame.Navigate(typeof(SearchResultPage1), keyword);
    }
}
