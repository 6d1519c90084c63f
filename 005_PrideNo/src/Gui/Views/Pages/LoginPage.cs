using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// Phone login (navigation parameter: the tip shown above the form, or null): the country code,
/// the phone number (or one of the last ones), the code the server sends to it, then the login of
/// <see cref="UserLoginViewModel"/>.
/// </summary>
public sealed partial class LoginPage : Page
{
    private readonly UserLoginViewModel viewModel = App.GetService<UserLoginViewModel>();

    public LoginPage()
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.ResentHint ??= Locales.Resent_Verification_Button;
        loginButton.Content = Common.UI.Lang.MainWindow_ToLogin;
    }

    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        viewModel.TipsText = e.Parameter as string ?? string.Empty;
        base.OnNavigatedTo(e);
        await viewModel.CheckUUloginStatusAsync();
        if (viewModel.UuLaunch && string.IsNullOrEmpty(viewModel.PhoneNumber))
        {
            viewModel.PhoneNumber = viewModel.UuPhone;
        }
        await viewModel.SyncCtCodesCommand.ExecuteAsync(null);
        if (viewModel.CountryCodes is { } codes)
        {
            countryCodeBox.ItemsSource = codes.Select(c => $"{c.Name} {c.Code}").ToList();
            countryCodeBox.SelectedIndex = codes.ToList().FindIndex(c => c.Code == viewModel.CtCode);
        }
    }

    private void OnCountryCodeChanged(object sender, SelectionChangedEventArgs e)
    {
        if (countryCodeBox.SelectedIndex >= 0 && viewModel.CountryCodes is { } codes)
        {
            viewModel.CtCode = codes[countryCodeBox.SelectedIndex].Code;
        }
    }

    private void OnHistoryChanged(object sender, SelectionChangedEventArgs e)
    {
        if (historyBox.SelectedItem is string phone)
        {
            viewModel.PhoneNumber = phone;
        }
    }

    private void OnDeleteHistoryClick(object sender, RoutedEventArgs e)
    {
        if (historyBox.SelectedItem is string phone)
        {
            viewModel.DeleteHistory(phone);
        }
    }

    private void OnClearUUClick(object sender, RoutedEventArgs e) => viewModel.ClearUULoginStatus();

    /// <summary>The login with the typed code; once signed in the code countdown stops.</summary>
    private async void OnLoginClick(object sender, RoutedEventArgs e)
    {
        await viewModel.LoginCommand.ExecuteAsync(captchaBox.Text);
        if (LoginHelper.IsLogin())
        {
            viewModel.ResetTickTock();
        }
    }
}
