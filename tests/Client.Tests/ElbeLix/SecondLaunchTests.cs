using System.Reflection;
using global::Common.Helpers;
using global::Common.Models;
using global::Common.Rpc;
using global::Common.Rpc.Interfaces;
using global::Common.Rpc.Models;
using global::Common.Rpc.RpcErrors;
using global::Common.Services;
using Xunit;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

/// <summary>
/// Stands in for the UI process on its pipe: records the deep links it is sent. One is started for
/// all tests (a stopped server of a type cannot start again in the process).
/// </summary>
public class UiProcessStandIn : IUIRpcService
{
    private static readonly Lazy<UiProcessStandIn> Instance = new(() =>
    {
        var ui = new UiProcessStandIn();
        new StreamJsonRpcServer<UiProcessStandIn>().StartRpcServer(global::wr.agv.kI(), ui);
        return ui;
    });

    public static UiProcessStandIn Started => Instance.Value;

    private TaskCompletionSource<string> DeepLink = new(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>
    /// The next deep link the stand-in is sent.
    /// </summary>
    public Task<string> NextDeepLink()
    {
        DeepLink = new(TaskCreationOptions.RunContinuationsAsynchronously);
        return DeepLink.Task;
    }

#pragma warning disable CS0067
    public event EventHandler<UserLoginInfo> TokenChanged;
#pragma warning restore CS0067

    public Task NavigateToPageByDeepLink(string link)
    {
        DeepLink.TrySetResult(link);
        return Task.CompletedTask;
    }

    public Task<UserLoginInfo> GetUserLoginInfo() => Task.FromResult<UserLoginInfo>(null);
    public Task UserPropertiesDataReady(string window, string pkg, string id) => Task.CompletedTask;
    public Task UserPropertiesUiReady(string window, string pkg, string id) => Task.CompletedTask;
    public Task SilentUpgradeReady(UpgradeInformation info) => Task.CompletedTask;
    public Task PluginSilentUpgradeReady(PluginUpgradeInformation info) => Task.CompletedTask;
    public Task WallpaperProcessStart() => Task.CompletedTask;
    public Task ForwardToInnerEventBus(string type, object e) => Task.CompletedTask;
    public Task ActivateMainWindow() => Task.CompletedTask;
    public Task ExitApplication() => Task.CompletedTask;
    public Task ErrorNotification(RpcErrorCode errCode) => Task.CompletedTask;
    public Task ShowBatteryDialog() => Task.CompletedTask;
    public Task NotifyWallpaperCarousel(NotifyWallpaperCarouselEvent ev) => Task.CompletedTask;
    public Task ShowCommonToast(ApplyErrorLevel level, string message) => Task.CompletedTask;
}

/// <summary>
/// A second launch's command line, handed to the running instance's controller (its B), routes the
/// new deep link to the UI process.
/// </summary>
[Collection("ElbeLix")]
public class SecondLaunchTests
{
    /// <summary>
    /// A hidden-string accessor of Common (internal); with no table data it yields its placeholder.
    /// </summary>
    private static string Hidden(string table, string accessor)
    {
        return (string)typeof(CmdArgs).Assembly.GetType(table, true)!
            .GetMethod(accessor, BindingFlags.Public | BindingFlags.Static)!.Invoke(null, null);
    }

    [Fact]
    public async Task SecondLaunchRoutesItsDeepLinkThroughTheController()
    {
        lock (typeof(PushTests))
        {
            if (ElbeLixApp.Current == null) _ = new ElbeLixApp(0, null, () => { });
        }
        var deepLink = UiProcessStandIn.Started.NextDeepLink();
        // App.Start creates the controller and runs its Windows-only start stages (Initialize,
        // Launch) before it keeps it; here the controller's handler for a later launch
        // (HandleSecondLaunch) is called with the command line parsed as App.OnInstanceInvoked
        // parses it.
        var link = Hidden("Resources.StringTable", "StringAt496") + "wallpaper/" + Guid.NewGuid().ToString("N");
        new global::ElbeLix.BackgroundController(0).HandleSecondLaunch(ServerArgs.FromCmdArgs(CmdArgs.Parse(["--" + Hidden("la.pa", "cE") + "=" + link])));

        Assert.Equal(link, await deepLink.WaitAsync(TimeSpan.FromSeconds(10)));
    }
}
