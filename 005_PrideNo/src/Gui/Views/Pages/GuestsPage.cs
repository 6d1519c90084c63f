using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// Another user's profile and productions (navigation parameter: the user id).
/// </summary>
public sealed partial class GuestsPage : Page
{
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is string userId)
        {
            var viewModel = new GuestUserViewModel(userId);
            DataContext = viewModel;
            viewModel.GetUserProfileCommand.Execute(null);
        }
        base.OnNavigatedTo(e);
    }
}
