using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// Phone login (navigation parameter: the tip shown above the form, or null).
/// </summary>
public sealed partial class LoginPage : Page
{
    private readonly TextBlock tip = new();

    public LoginPage()
    {
        DataContext = App.GetService<UserLoginViewModel>();
        Content = tip;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        tip.Text = e.Parameter as string ?? string.Empty;
        base.OnNavigatedTo(e);
    }
}
