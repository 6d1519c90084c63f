/*
 * Drives the login and settings view models, resolved from App's container, against the local
 * server whose answers Answers.Set installs per request path. The login tests clear the stored
 * session first, check both the request the login sent and the session it stored, and end signed
 * out. The settings test writes the settings file through its own UserSettingsService and
 * refreshes the container's copy. It then changes the file after the page exists, to see that
 * ReloadLocalSettings rereads it.
 */
using global::Common.Display;
using global::Common.Interface;
using global::PrideNo.Gui.ViewModels;
using global::PrideNo.Helpers;
using global::PrideNo.Net.Push;
using global::PrideNo.Services;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// What the mine, login and settings pages run through their view models (taken from App's
/// container as the pages take them), against the local server.
/// </summary>
public class PagesMineTests
{
    [Fact]
    public async Task Login_page_signs_in_with_the_phone_and_the_code_sent_to_it()
    {
        // The token provider is shared through the container, so clearing it here makes the test
        // start signed out whatever an earlier test left behind.
        var tokens = UiApp.GetService<IUserTokenReader, UserTokenProvider>();
        tokens.UserId = null;
        tokens.Token = null;
        string? sent = null;
        // The /Token handler keeps the raw request body so the posted fields can be checked later;
        // /UsersMe and /PaymentUsersInfo get minimal answers because any path not listed gets 404.
        Answers.Set(("/Token", request =>
            {
                sent = new StreamReader(request.InputStream).ReadToEnd();
                return (200, """{"user_id":"u-7","token":"t-7"}""");
            }), ("/UsersMe", _ => (200, """{"nickname":"Noa"}""")), ("/PaymentUsersInfo", _ => (200, "{}")));
        var login = UiApp.GetService<UserLoginViewModel>();
        login.PhoneNumber = "13800000077";

        // The command parameter is the code sent to the phone; it appears as "captcha" in the
        // posted JSON.
        await login.LoginCommand.ExecuteAsync("2468");

        Assert.True(LoginHelper.IsLogin());
        Assert.Equal("t-7", tokens.GetToken());
        Assert.Equal("13800000077", login.HistoryPhones[0]);
        Assert.StartsWith("POST ", Assert.Single(Answers.To("/Token")));
        Assert.Contains("\"captcha\":\"2468\"", sent);
        Assert.Contains("\"phone_number\":\"13800000077\"", sent);
        // The container and its session are shared by all tests, so the sign-in is undone here and
        // the push service's connect command cancelled before the test ends.
        LoginHelper.Logout();
        UiApp.GetService<PushService>().ConnectCommand.Cancel();
    }

    [Fact]
    public async Task Login_page_lists_the_servers_country_codes()
    {
        Answers.Set(("/CtCodes", 200, """[{"code":"+86","name":"CN"},{"code":"+852","name":"HK"}]"""));
        var login = UiApp.GetService<UserLoginViewModel>();

        await login.SyncCtCodesCommand.ExecuteAsync(null);

        // The codes must come out in the server's order, not sorted.
        Assert.Equal(new[] { "+86", "+852" }, login.CountryCodes.Select(c => c.Code));
    }

    [Fact]
    public void Settings_page_shows_the_settings_file_as_it_is_when_it_opens()
    {
        var store = new UserSettingsService();
        store.Settings.SelectedDisplay = (DisplayMonitor)UiApp.GetService<IDisplayService>().PrimaryDisplayMonitor;
        // A unique save folder means the SaveDir compared at the end cannot match a value left by
        // another test.
        store.Settings.SaveDir = "/tmp/wallpapers-" + Guid.NewGuid().ToString("N");
        store.Save<ISettingsModel>();
        // The container's settings may have been read by an earlier test, before the file named a display.
        UiApp.GetService<IUserSettingsService>().Load<ISettingsModel>();
        var page = UiApp.GetService<AppSettingsViewModel>();
        // The file changes only after the page was taken from the container, so the page can show
        // the new folder only if ReloadLocalSettings reads the file again.
        store.Settings.SaveDir += "-changed";
        store.Save<ISettingsModel>();

        page.ReloadLocalSettings();

        Assert.Equal(store.Settings.SaveDir, page.SaveDir);
    }
}
