using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Models;
using ElbeLix.Utils;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Routes deep links to the UI process, which owns the pages; with no UI process connected the UI
/// is started with the link.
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
                Log.Information("Deep link {Link}: the UI process is not connected, starting it with the link", deepLink);
                await App.GetService<ProcessManager>().CheckUIProcessAlive(new AppArgs { DeepLink = deepLink });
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
