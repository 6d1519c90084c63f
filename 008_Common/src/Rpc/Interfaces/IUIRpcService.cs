using Common.Models;
using Common.Rpc.Models;
using Common.Services;
using Common.Rpc.RpcErrors;

namespace Common.Rpc.Interfaces;

/// <summary>
/// RPC contract of the UI process (PrideNo), served over its named pipe and called by the
/// wallpaper server process (ElbeLix).
/// </summary>
public interface IUIRpcService
{
    event EventHandler<UserLoginInfo> TokenChanged;

    Task<UserLoginInfo> GetUserLoginInfo();

    Task UserPropertiesDataReady(string window, string pkg, string id);

    Task UserPropertiesUiReady(string window, string pkg, string id);

    Task SilentUpgradeReady(UpgradeInformation info);

    Task PluginSilentUpgradeReady(PluginUpgradeInformation info);

    Task WallpaperProcessStart();

    Task ForwardToInnerEventBus(string type, object e);

    Task NavigateToPageByDeepLink(string link);

    Task ActivateMainWindow();

    Task ExitApplication();

    Task ErrorNotification(RpcErrorCode errCode);

    Task ShowBatteryDialog();

    Task NotifyWallpaperCarousel(NotifyWallpaperCarouselEvent ev);

    Task ShowCommonToast(ApplyErrorLevel level, string message);
}
