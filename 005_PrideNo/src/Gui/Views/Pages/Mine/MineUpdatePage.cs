using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.Views.Pages.Web;

namespace PrideNo.Gui.Views.Pages.Mine;

/// <summary>
/// The user's uploaded wallpapers and their review state: the production list, its status choice first.
/// </summary>
public sealed partial class MineUpdatePage : Page
{
    private readonly Frame contentFrame = new();

    public MineUpdatePage()
    {
        Content = contentFrame;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        contentFrame.Navigate(typeof(ProductionPage), null);
        base.OnNavigatedTo(e);
    }
}
