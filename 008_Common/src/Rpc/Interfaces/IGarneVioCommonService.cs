using Common.Rpc.Models;
using Common.Services;

namespace Common.Rpc.Interfaces;

/// <summary>
/// RPC contract of ElbeLix's second ("common") server, served by IPC.CommonService and called by
/// the UI process.
/// </summary>
public interface IGarneVioCommonService
{
    Task UIProcessStart();

    Task ForwardToInnerEventBus(string type, object e);

    Task CheckUpgrade();

    Task<CheckPluginUpgradeResp> CheckPluginUpgrade(PluginInformation info);

    Task CancelPluginsUpgrade();

    event EventHandler<PluginUpgradeInformation> PluginUpgradeProgressChanged;

    Task<int> ProcId();

    Task CheckLatestVersion(int versionNumber);
}
