using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// One category tab of the index page: its recommended wallpapers, loaded page by page by its own
/// <see cref="SuggestionViewModel"/>. The index page unregisters and drops the view model when it
/// evicts the tab.
/// </summary>
public sealed partial class SuggestionPage : Page
{
    private SuggestionViewModel? viewModel;

    public SuggestionPage(SuggestionViewModel viewModel)
    {
        this.viewModel = viewModel;
        DataContext = viewModel;
        Content = new GridView { ItemsSource = viewModel.LoadingCollection };
    }

    public void UnregisterEvents()
    {
        if (Content is GridView gridView)
        {
            gridView.ItemsSource = null;
        }
    }

    public void RemoveViewModel()
    {
        viewModel = null;
        DataContext = null;
    }
}
