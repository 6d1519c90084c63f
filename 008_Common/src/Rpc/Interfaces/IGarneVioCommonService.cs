namespace Common.Rpc.Interfaces;

/// <summary>
/// RPC contract of ElbeLix's second ("common") server, served by IPC.CommonService and called by
/// the UI process.
/// </summary>
public partial interface IGarneVioCommonService
{
    Task UIProcessStart();

    Task ForwardToInnerEventBus(string type, object e);

    Task CheckUpgrade();

    Task CancelPluginsUpgrade();

    Task<int> ProcId();

    Task CheckLatestVersion(int versionNumber);
}
