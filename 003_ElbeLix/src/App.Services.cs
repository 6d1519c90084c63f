using Common.Rpc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ElbeLix;

public partial class App
{
    /// <summary>
    /// Built once on first use; every service is a singleton.
    /// </summary>
    private static readonly IHost appHost = Host.CreateDefaultBuilder().ConfigureServices((host, services) =>
    {
        services.
            AddHttpClient().
            AddSingleton<RpcClientPool>()
            ;
    }).Build();

    private static bool IsFristOpenAfterBoot()
    {
        return false;
    }
}
