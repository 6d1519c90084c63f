using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// Another user's profile and productions (navigation parameter: the user id): the profile from a
/// <see cref="GuestUserViewModel"/>, the works page by page from a <see cref="GuestProductionViewModel"/>;
/// a work opens its detail.
/// </summary>
public sealed partial class GuestsPage : Page
{
    private GuestProductionViewModel? productionViewModel;

    public GuestsPage()
    {
        InitializeComponent();
        ResourceExtensions.LocalizeContent(VerifiedBox, RetryButton);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is string userId)
        {
            var viewModel = new GuestUserViewModel(userId);
            DataContext = viewModel;
            viewModel.GetUserProfileCommand.Execute(null);
            productionViewModel = new GuestProductionViewModel(userId);
            WorksGrid.DataContext = productionViewModel;
            productionViewModel.RefreshCommand.Execute(null);
        }
        base.OnNavigatedTo(e);
    }

    private void OnWorkClick(object sender, ItemClickEventArgs e)
    {
        productionViewModel?.DetailClick(((WallpaperItemViewModel)e.ClickedItem).WallpaperInfo.Id);
    }
}
