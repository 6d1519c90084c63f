using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using PrideNo.Gui.UserControls;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// One category tab of the index page: its recommended wallpapers, loaded page by page by its own
/// <see cref="SuggestionViewModel"/>, with the category's banners, ranking, tags and filters above
/// them. The index page unregisters and drops the view model when it evicts the tab.
/// </summary>
public sealed partial class SuggestionPage : Page
{
    private SuggestionViewModel? viewModel;

    /// <summary>
    /// The feed's filters (only for the categories whose loading view shows them); a change
    /// reloads the feed with the chosen values.
    /// </summary>
    private readonly FilterViewModel? filterViewModel;

    public SuggestionPage(SuggestionViewModel viewModel)
    {
        this.viewModel = viewModel;
        InitializeComponent();
        DataContext = viewModel;
        ResourceExtensions.LocalizeContent(ShowGuideButton, CloseGuideButton, RetryBannerButton, FiltersToggle, ResetFiltersButton, RetryButton);
        foreach (var tag in viewModel.Tags ?? [])
        {
            tag.PropertyChanged += OnTagChanged;
        }
        FilterPanel.Visibility = viewModel.FiltersExpanded ? Visibility.Visible : Visibility.Collapsed;
        if (viewModel.LoadingViewModel.ShowFilters)
        {
            filterViewModel = new FilterViewModel();
            filterViewModel.FilterItems.CollectionChanged += OnFilterItemsChanged;
            OnFilterItemsChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            filterViewModel.FilterChanged += (_, values) => ApplyFilters(values);
        }
        else
        {
            FilterRow.Visibility = Visibility.Collapsed;
        }
        Loaded += (_, _) => this.viewModel?.RefreshIfEmptyCommand.Execute(null);
        Unloaded += OnUnloaded;
    }

    public void UnregisterEvents()
    {
        WallpaperGrid.ItemsSource = null;
        foreach (var tag in viewModel?.Tags ?? [])
        {
            tag.PropertyChanged -= OnTagChanged;
        }
    }

    public void RemoveViewModel()
    {
        viewModel = null;
        DataContext = null;
    }

    private void OnWallpaperClick(object sender, ItemClickEventArgs e)
    {
        viewModel?.DetailClick(((WallpaperItemViewModel)e.ClickedItem).WallpaperInfo.Id);
    }

    private void OnWallpaperContainerChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
    {
        if (!args.InRecycleQueue)
        {
            viewModel?.AddExposeItem(args.ItemIndex, args.ItemIndex);
        }
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        viewModel?.ReportExposeItemsCommand.Execute(null);
        viewModel?.ReportExposeItemsUnloadCommand.Execute(null);
    }

    private void OnBannerClick(object sender, ItemClickEventArgs e)
    {
        ((BannerViewModel)e.ClickedItem).BannerClickedCommand.Execute(null);
    }

    private void OnRankClick(object sender, ItemClickEventArgs e)
    {
        viewModel?.RankClick(viewModel.Ranks!.IndexOf((RankViewModel)e.ClickedItem));
    }

    private void OnShowGuideClick(object sender, RoutedEventArgs e)
    {
        _ = viewModel?.ShowGuideAsync(true);
    }

    private async void OnCloseGuideClick(object sender, RoutedEventArgs e)
    {
        if (viewModel == null) return;
        await viewModel.CloseGuideAsync();
        viewModel.UpdateShowCategoryGuideBtn();
    }

    private void OnTagChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (viewModel != null && e.PropertyName == nameof(WallpaperTagItemViewModel.IsSelected))
        {
            viewModel.SelectedTags = viewModel.Tags!.Where(tag => tag.IsSelected).ToList();
            viewModel.RefreshCommand.Execute(null);
        }
    }

    private void OnFiltersToggleClick(object sender, RoutedEventArgs e)
    {
        viewModel?.ToggleExpanded();
        FilterPanel.Visibility = viewModel?.FiltersExpanded == true ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Filters arrive one by one (or are all there already, from an earlier fetch): single-choice
    /// filters are a combo box over their options, the others a multi-select drop-down.
    /// </summary>
    private void OnFilterItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action != NotifyCollectionChangedAction.Add)
        {
            FilterPanel.Children.Clear();
        }
        foreach (WallpaperFilterItemViewModel item in e.NewItems ?? filterViewModel!.FilterItems)
        {
            if (item.Multiple)
            {
                FilterPanel.Children.Add(new MultiSelectDropDown { ItemSource = item });
                continue;
            }
            var choice = new ComboBox { ItemsSource = item.Options, DisplayMemberPath = nameof(WallpaperFilterOptionItemViewModel.Name) };
            choice.SetBinding(Selector.SelectedIndexProperty, new Binding
            {
                Path = new PropertyPath(nameof(WallpaperFilterItemViewModel.SelectedIndex)),
                Mode = BindingMode.TwoWay,
                Source = item,
            });
            FilterPanel.Children.Add(choice);
        }
    }

    /// <summary>
    /// Resetting raises no filter change (FilterViewModel.ResetAll), so the feed takes the reset
    /// values here.
    /// </summary>
    private void OnResetFiltersClick(object sender, RoutedEventArgs e)
    {
        filterViewModel?.ResetAll();
        ApplyFilters(filterViewModel?.GetAllFilterValues());
    }

    private void ApplyFilters(Dictionary<string, object>? values)
    {
        if (viewModel == null) return;
        viewModel.SelectedFilters = values;
        viewModel.FiltersHasChanged = filterViewModel?.HasChanges == true;
        viewModel.RefreshCommand.Execute(null);
    }
}
