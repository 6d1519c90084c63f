using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages.Mine;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The user's own page (navigation parameter: the sub page to open, or null): the account of
/// <see cref="UserViewModel"/> at the top and the user's wallpapers below.
/// </summary>
public sealed partial class MinePage : Page
{
    public MinePage()
    {
        InitializeComponent();
        DataContext = App.GetService<UserViewModel>();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        contentFrame.Navigate(typeof(MineWallpaperPage), e.Parameter);
        base.OnNavigatedTo(e);
    }
}
