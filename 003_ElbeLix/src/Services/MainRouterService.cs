using Common.Rpc;
using Common.Rpc.Interfaces;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Routes deep links to the UI process, which owns the pages; with no UI process connected the
/// link is dropped (logged).
/// </summary>
public class MainRouterService
{
    public async void NavigateTo(string deepLink)
    {
        try
        {
            var ui = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
            if (ui == null)
            {
                Log.Warning("Deep link {Link} not routed: the UI process is not connected", deepLink);
                return;
            }
            await ui.NavigateToPageByDeepLink(deepLink);
        }
        catch (Exception e)
        {
            Log.Error(e, "Deep link {Link} not routed", deepLink);
        }
    }
}
