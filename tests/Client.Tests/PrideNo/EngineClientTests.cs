using Client.Tests.Common;
using global::Common.Interface;
using Newtonsoft.Json.Linq;
using PrideNo.Helpers;
using PrideNo.Gui.ViewModels;
using PrideNo.Net;
using PrideNo.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// App's EngineClient (built by App's host on the configured API server, with App's error handler)
/// against the local server.
/// </summary>
public class EngineClientTests
{
    [Fact]
    public async Task SearchIsSentWithItsQuery_AndTheListIsParsedIntoItsModel()
    {
        PrideNoServer.Use();
        string query = null;
        PrideNoServer.Handler = request =>
        {
            if (!request.Url!.AbsolutePath.EndsWith("/GetWallpapersSearch")) return PrideNoServer.Default(request);
            query = request.Url.Query;
            // The server's fields are _id, name and free, with total 41; the asserts below check
            // they land in Id, Name, Free and Data.Total.
            return LocalHttpServer.Text(200,
                "{\"records\":[{\"_id\":\"w1\",\"name\":\"Sea\",\"free\":true},{\"_id\":\"w2\",\"name\":\"Sky\",\"free\":false}],\"total\":41}");
        };
        try
        {
            // Keyword sea, page 2 and size 20 must come out in the query string as keyword, page
            // and page_size, in that order.
            var resp = await UiApp.GetService<EngineClient>().GetWallpapersBySearch("sea", 2, 20);

            Assert.True(resp.IsSuccess);
            Assert.Equal("?keyword=sea&page=2&page_size=20", query);
            Assert.Equal(41, resp.Data.Total);
            Assert.Equal(new[] { "w1", "w2" }, resp.Data.Records.Select(r => r.Id));
            Assert.Equal("Sky", resp.Data.Records[1].Name);
            Assert.True(resp.Data.Records[0].Free);
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
        }
    }

    [Fact]
    public async Task TokenInvalidAnswer_SignsTheUserOut()
    {
        // Signs a user in first, so the 401 below has a session and a stored token to clear.
        await PrideNoServer.SignInAsync("user-ti", "token-ti");
        var user = UiApp.GetService<UserViewModel>();
        Assert.True(user.IsLogin);
        PrideNoServer.Handler = request => request.Url!.AbsolutePath.EndsWith("/UsersMe")
            ? LocalHttpServer.Text(401, "{\"Code\":40101,\"Message\":\"token invalid\"}")
            : PrideNoServer.Default(request);
        try
        {
            var resp = await UiApp.GetService<EngineClient>().GetUsersMe();

            // The answer's Code is exposed as ErrCode; on 40101 the login flag, the token info and
            // the stored token are all cleared.
            Assert.Equal(40101, resp.ErrCode);
            Assert.False(user.IsLogin);
            Assert.Null(user.TokenInfo);
            Assert.True(string.IsNullOrEmpty(UiApp.GetService<IUserTokenReader>().GetToken()));
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
        }
    }

    [Fact]
    public async Task VisitorTokenInvalidAnswer_LogsInAsAVisitorAgain()
    {
        PrideNoServer.Use();
        var user = UiApp.GetService<UserViewModel>();
        // Logs out first, so no signed-in user is left over from another test.
        LoginHelper.Logout();
        var settings = UiApp.GetService<LogicSettingService>();
        // JSON that turns ENABLE_VISITOR on in the main-domain group; SyncGroups below fetches it
        // from /GetCustomizeSettings.
        var group = "{\"" + LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN + "\":{\"" + LogicSettingKV.ENABLE_VISITOR + "\":\"1\"}}";
        string deviceSent = null;
        var rejected = 0;
        PrideNoServer.Handler = request =>
        {
            var path = request.Url!.AbsolutePath;
            if (path.EndsWith("/GetCustomizeSettings")) return LocalHttpServer.Text(200, group);
            // Only the old visitor token is refused, so requests made with the new token fall
            // through to the default answers.
            if (path.EndsWith("/GetVisitorSetting") && request.Headers["Authorization"] == "Bearer vtoken-old")
            {
                Interlocked.Increment(ref rejected);
                return LocalHttpServer.Text(401, "{\"Code\":40102,\"Message\":\"visitor token invalid\"}");
            }
            if (path.EndsWith("/VisitorLogin"))
            {
                // The device_id sent in the VisitorLogin body is captured, to compare with the
                // device id held by the token provider.
                deviceSent = (string)JObject.Parse(new StreamReader(request.InputStream).ReadToEnd())["device_id"];
                return LocalHttpServer.Text(200, "{\"visitor_id\":\"visitor-new\",\"token\":\"vtoken-new\"}");
            }
            return PrideNoServer.Default(request);
        };
        var tokens = UiApp.GetService<IUserTokenReader, UserTokenProvider>();
        try
        {
            await settings.SyncGroups(LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN);
            // Seeds the token store with the old visitor id and token, which the handler refuses.
            tokens.UpdateVisitorInfo("visitor-old", "vtoken-old");

            // Becoming a visitor fetches the visitor's settings, which the server refuses for the old token.
            user.RefreshVisitorInfo(false);

            // The new token is stored first; the visitor is refreshed from it after.
            for (var i = 0; i < 50 && !(user.IsVisitor && user.VisitorInfo?.VisitorId == "visitor-new"); i++) await Task.Delay(100);
            // Exactly one refusal: the handler only refuses the old token.
            Assert.Equal(1, rejected);
            Assert.Equal("vtoken-new", tokens.GetVisitorToken());
            Assert.True(user.IsVisitor);
            Assert.Equal("visitor-new", user.VisitorInfo.VisitorId);
            Assert.Equal(tokens.GetDeviceId(), deviceSent);
        }
        finally
        {
            // Visitor login off again for the other tests.
            PrideNoServer.Handler = request => request.Url!.AbsolutePath.EndsWith("/GetCustomizeSettings")
                ? LocalHttpServer.Text(200, "{}")
                : PrideNoServer.Default(request);
            // Must run while the {} handler is installed, before the next line restores Default.
            await settings.SyncGroups(LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN);
            PrideNoServer.Handler = PrideNoServer.Default;
            user.ClearVisitorInfo();
        }
    }

    [Fact]
    public async Task AFailedErrorReport_IsNotReportedAgain()
    {
        PrideNoServer.Use();
        var reports = 0;
        // The server is down: every request, the error report included, is answered with an error.
        PrideNoServer.Handler = request =>
        {
            // Counts report posts whose body contains the 50001 code.
            if (request.Url!.AbsolutePath.EndsWith("/PostClientErrorAsync")
                && new StreamReader(request.InputStream).ReadToEnd().Contains("50001"))
                Interlocked.Increment(ref reports);
            return LocalHttpServer.Text(500, "{\"Code\":50001,\"Message\":\"down\"}");
        };
        try
        {
            var resp = await UiApp.GetService<EngineClient>().GetWallpaperCategories();
            Assert.Equal(50001, resp.ErrCode);
            // The three-second pause gives any report, including a report of the failed report,
            // time to reach the handler before the count below.
            await Task.Delay(3000);
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
        }

        // The failed request is reported once; the failing report itself is not reported again.
        Assert.Equal(1, reports);
    }
}
