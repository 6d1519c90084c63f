/*
 * Tests login flows in UserViewModel and UserLoginViewModel against canned answers, reading and
 * writing the shared token store through UserTokenProvider. SignedOut clears the user, token and
 * visitor state so a test starts unauthenticated. VisitorSwitch builds the settings answer for the
 * visitor switch, which SyncGroups loads before the view model is created.
 */
using global::Common.Interface;
using global::Common.Models;
using global::PrideNo.Gui.ViewModels;
using global::PrideNo.Net.Push;
using global::PrideNo.Services;
using Newtonsoft.Json;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// Login: the visitor login the server's settings switch on, the check of a one-time sign-in token,
/// and logout, against the local server. (The code request's resend countdown runs on a WinUI
/// DispatcherTimer and is not run here.)
/// </summary>
public class LoginTests
{
    private static UserTokenProvider Tokens => UiApp.GetService<IUserTokenReader, UserTokenProvider>();

    private static void SignedOut()
    {
        Tokens.UserId = null;
        Tokens.Token = null;
        Tokens.UpdateVisitorInfo(null, null);
    }

    /// <summary>
    /// Serialises {group: {key: value}} as the body of /GetCustomizeSettings; in these tests "1"
    /// turns visitor login on and "0" leaves it off.
    /// </summary>
    private static (string, int, string) VisitorSwitch(string value) => ("/GetCustomizeSettings", 200, JsonConvert.SerializeObject(
        new Dictionary<string, Dictionary<string, string>> { [LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN] = new() { [LogicSettingKV.ENABLE_VISITOR] = value } }));

    [Fact]
    public async Task Visitor_login_stores_the_servers_visitor_token()
    {
        SignedOut();
        Answers.Set(VisitorSwitch("1"), ("/VisitorLogin", 200, """{"visitor_id":"v-1","token":"vt-1"}"""), ("/GetVisitorSetting", 200, "{}"));
        // The settings are synced before the view model acts so that the visitor command sees the
        // switch value.
        await UiApp.GetService<LogicSettingService>().SyncGroups(LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN);
        var user = new UserViewModel();
        Assert.True(user.IsUnlogin);

        await user.GetVisitorInfoCommand.ExecuteAsync(null);

        Assert.True(user.IsVisitor);
        Assert.False(user.IsUnlogin);
        Assert.Equal("v-1", user.VisitorInfo.VisitorId);
        Assert.Equal("vt-1", Tokens.GetVisitorToken());
        Assert.Contains(Answers.To("/VisitorLogin"), r => r.StartsWith("POST "));
    }

    [Fact]
    public async Task Visitor_login_stays_off_unless_the_server_switches_it_on()
    {
        SignedOut();
        Answers.Set(VisitorSwitch("0"), ("/VisitorLogin", 200, """{"visitor_id":"v-2","token":"vt-2"}"""));
        await UiApp.GetService<LogicSettingService>().SyncGroups(LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN);
        var user = new UserViewModel();

        await user.GetVisitorInfoCommand.ExecuteAsync(null);

        Assert.True(user.IsUnlogin);
        // With the switch at "0" no visitor login request is sent at all, even though an answer
        // for it is set.
        Assert.Empty(Answers.To("/VisitorLogin"));
    }

    [Fact]
    public async Task One_time_token_of_an_unregistered_account_asks_for_its_phone()
    {
        Tokens.UUOnceToken = "once-1";
        Answers.Set(("/CheckOnceToken", 200, """{"has_registered":false,"phone":"13812345678"}"""));
        var login = new UserLoginViewModel();

        await login.CheckUUloginStatusAsync();

        Assert.True(login.UuLaunch);
        Assert.Equal("13812345678", login.UuPhone);
        // The displayed phone is expected to differ from the stored raw number.
        Assert.NotEqual(login.UuPhone, login.DisplayUUPhone);
        Assert.Equal("once-1", Tokens.UUOnceToken);
    }

    [Fact]
    public async Task A_used_one_time_token_is_dropped()
    {
        Tokens.UUOnceToken = "once-2";
        Answers.Set(("/CheckOnceToken", 400, """{"Code":40104,"Message":"used"}"""));
        // UuLaunch and UuPhone are preset so the test can show that a rejected token clears them
        // along with the stored one-time token.
        var login = new UserLoginViewModel { UuLaunch = true, UuPhone = "13812345678" };

        await login.CheckUUloginStatusAsync();

        Assert.False(login.UuLaunch);
        Assert.True(string.IsNullOrEmpty(login.UuPhone));
        Assert.True(string.IsNullOrEmpty(Tokens.UUOnceToken));
    }

    [Fact]
    public void Phone_history_keeps_the_five_latest_numbers_newest_first_across_runs()
    {
        var login = new UserLoginViewModel();
        // History persists across view model instances, so it is emptied first.
        foreach (var phone in login.HistoryPhones.ToList()) login.DeleteHistory(phone);

        foreach (var phone in new[] { "1", "2", "3", "4", "5", "6", "3" }) login.AddHistoryPhone("1380000000" + phone);

        // Adding 1 to 6 keeps 6, 5, 4, 3, 2 (1 drops off to hold five). Adding 3 again moves it to
        // the front instead of duplicating it, and the latest number becomes the stored phone.
        var expected = new[] { "13800000003", "13800000006", "13800000005", "13800000004", "13800000002" };
        Assert.Equal(expected, login.HistoryPhones);
        Assert.Equal(expected, new UserLoginViewModel().HistoryPhones);
        Assert.Equal("13800000003", UiApp.GetService<IUserInfoReader, UserInfoProvider>().Phone);
    }

    [Fact]
    public async Task Logout_ends_the_session_on_the_server_and_forgets_the_token()
    {
        SignedOut();
        Answers.Set(("/UsersMe", 200, """{"nickname":"Mika"}"""), ("/PaymentUsersInfo", 200, "{}"), ("/Token", 200, "{}"),
            VisitorSwitch("0"));
        // The app's one user view model (the push client reads the session from it).
        var user = UiApp.GetService<UserViewModel>();
        // Answers for /UsersMe and /PaymentUsersInfo are set for this call; /UsersMe supplies the
        // display name checked next.
        await user.SaveTokenInfoCommand.ExecuteAsync(new TokenInfoResp { UserId = "u-1", Token = "t-1" });
        Assert.True(user.IsLogin);
        Assert.Equal("Mika", user.DisplayName);

        user.Logout();

        Assert.False(user.IsLogin);
        Assert.Null(user.TokenInfo);
        Assert.True(string.IsNullOrEmpty(Tokens.GetToken()));
        // The DELETE on /Token arrives after Logout returns, so the test polls up to about 5 s for
        // it.
        for (var i = 0; i < 100 && Answers.To("/Token").Count == 0; i++) await Task.Delay(50);
        Assert.Contains(Answers.To("/Token"), r => r.StartsWith("DELETE "));
        // Cancels the push service's connect command so that it does not keep running after the
        // test.
        UiApp.GetService<PushService>().ConnectCommand.Cancel();
    }
}
