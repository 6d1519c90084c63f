using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages.Mine;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views.Pages.Web;

/// <summary>
/// Where the production list opens: its query and the offset to scroll to (null: the top).
/// </summary>
public record ScrollParam(Dictionary<string, string> Dict, double? Y);

/// <summary>
/// The user's productions (navigation parameter: a <see cref="ScrollParam"/> or the query): the
/// status, type and order choices of <see cref="MineProductionViewModel"/> over the list of
/// <see cref="SubProductionSource"/> (its title first, then each production with its state).
/// </summary>
public sealed partial class ProductionPage : Page
{
    private readonly MineProductionViewModel filters = new();
    private readonly IncrementalLoadingCollection<SubProductionSource, object> productions;
    private double? scrollTo;

    public ProductionPage()
    {
        InitializeComponent();
        productions = new(24, GetFilterParams, onEndLoading: OnPageLoaded);
        FillChoices(launchTypeBox, filters.LaunchTypes);
        FillChoices(wallpaperTypeBox, filters.WallpaperTypes);
        FillChoices(rankTypeBox, filters.RankTypes);
        gridView.ItemTemplateSelector = new NewOrProductionItemTemplateSelector
        {
            NewTemplate = (DataTemplate)Resources["NewTemplate"],
            ProductionTemplate = (DataTemplate)Resources["ProductionTemplate"]
        };
        gridView.ItemsSource = productions;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        scrollTo = (e.Parameter as ScrollParam)?.Y;
        base.OnNavigatedTo(e);
    }

    private static void FillChoices(ComboBox box, List<SelectorItemViewModel> choices)
    {
        foreach (var choice in choices)
        {
            box.Items.Add(choice.Text);
        }
        box.SelectedIndex = 0;
    }

    private static string ChosenTag(ComboBox box, List<SelectorItemViewModel> choices) => choices[box.SelectedIndex < 0 ? 0 : box.SelectedIndex].Tag;

    private object GetFilterParams() => new ProductionFilterParams
    {
        StatusType = ChosenTag(launchTypeBox, filters.LaunchTypes),
        Formats = ChosenTag(wallpaperTypeBox, filters.WallpaperTypes),
        Order = ChosenTag(rankTypeBox, filters.RankTypes)
    };

    private void OnFilterChanged(object sender, SelectionChangedEventArgs e)
    {
        // The choices are set once before the page is shown; the list loads itself then.
        if (IsLoaded)
        {
            _ = productions.RefreshAsync();
        }
    }

    /// <summary>After the first page: the offset the navigation asked for, once.</summary>
    private Task OnPageLoaded(int page, bool success)
    {
        if (scrollTo is { } y && VisualTreeHelper.GetChildrenCount(gridView) > 0 &&
            VisualTreeHelper.GetChild(gridView, 0) is Border { Child: ScrollViewer scrollViewer })
        {
            scrollViewer.ChangeView(null, y, null, true);
            scrollTo = null;
        }
        return Task.CompletedTask;
    }
}
