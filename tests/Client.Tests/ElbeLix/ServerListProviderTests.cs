/*
 * Tests SmartJsonServerListProvider against the local server's SteamCmServers answer. Creating the
 * provider fetches and keeps the list, so the test counts backend calls. Each "host:port" endpoint
 * becomes a server record with host, port and protocol. A result that is not an array yields no
 * provider.
 */
using Client.Tests.Common;
using global::ElbeLix.Services;
using SteamKit2.Discovery;
using Xunit;

namespace Client.Tests.ElbeLix;

[Collection("ElbeLix")]
public class ServerListProviderTests
{
    [Fact]
    public async Task ProviderMapsTheBackendJsonListAndKeepsIt()
    {
        var server = ElbeLixServer.Instance;
        var calls = 0;
        ElbeLixServer.Handler = request =>
        {
            if (!request.Url!.AbsolutePath.EndsWith("SteamCmServers")) return LocalHttpServer.Text(404, "{}");
            // Only SteamCmServers requests are counted, so the final check sees backend fetches
            // alone.
            calls++;
            return LocalHttpServer.Text(200,
                "{\"result\":[{\"endpoint\":\"cm1.example:443\",\"type\":\"WebSockets\",\"load\":3}," +
                "{\"endpoint\":\"cm2.example:27017\",\"type\":\"netfilter\"}]}");
        };

        var provider = await SmartJsonServerListProvider.TryCreateAsync();
        Assert.NotNull(provider);
        var records = (await provider.FetchServerListAsync()).ToList();

        Assert.Equal(2, records.Count);
        // "WebSockets" maps to the WebSocket protocol flag, and "cm1.example:443" splits into its
        // host and port.
        Assert.Equal(("cm1.example", 443, ProtocolTypes.WebSocket), (records[0].Host, records[0].Port, records[0].ProtocolTypes));
        Assert.Equal(("cm2.example", 27017), (records[1].Host, records[1].Port));
        // A type other than WebSockets, such as "netfilter", leaves the WebSocket flag unset.
        Assert.False(records[1].ProtocolTypes.HasFlag(ProtocolTypes.WebSocket));
        // The list fetched while creating the provider is cached, so the backend is asked once.
        Assert.Equal(1, calls);
    }

    [Fact]
    public async Task NoProviderWhenTheBackendListIsNotAnArray()
    {
        _ = ElbeLixServer.Instance;
        // Here "result" is an object rather than an array, so TryCreateAsync returns null instead
        // of a provider.
        ElbeLixServer.Handler = _ => LocalHttpServer.Text(200, "{\"result\":{\"endpoint\":\"x\"}}");

        Assert.Null(await SmartJsonServerListProvider.TryCreateAsync());
    }
}
