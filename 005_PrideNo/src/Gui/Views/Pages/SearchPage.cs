using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// Search history and hot keywords.
/// </summary>
public sealed partial class SearchPage : Page
{
    public SearchPage()
    {
        var viewModel = App.GetService<SearchRecommendViewModel>();
        DataContext = viewModel;
        var panel = new StackPanel();
        panel.Children.Add(new ListView { ItemsSource = viewModel.HistoryKeywords });
        panel.Children.Add(new ListView { ItemsSource = viewModel.HotKeywords });
        Content = panel;
    }
}
