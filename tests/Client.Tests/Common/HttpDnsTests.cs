/*
 * Checks HttpDnsManager: Init fetches a Base64-encoded JSON server list from Env.HttpDnsListUrl in
 * the background, and HttpDnsHook's handler still reaches a local host afterwards.
 */
using global::Common.Net;
using global::Common.Net.HttpDns;
using Xunit;

namespace Client.Tests.Common;

public class HttpDnsTests
{
    [Fact]
    public async Task ManagerLoadsTheServerListAndTheHookedClientStillReachesTheHost()
    {
        var listJson = "{\"mainland\":[\"127.0.0.1\"]}";
        // The list endpoint answers with the Base64 of the JSON, not the raw JSON.
        var listBody = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(listJson));
        using var server = new LocalHttpServer(req => req.Url!.AbsolutePath == "/dnslist"
            ? LocalHttpServer.Text(200, listBody)
            : LocalHttpServer.Text(200, "hello"));
        Env.HttpDnsListUrl = server.BaseUrl + "dnslist";

        HttpDnsManager.Init();
        // Init does not wait for the list, so the test polls up to 50 × 100 ms for the request to
        // arrive.
        for (var i = 0; i < 50 && !server.Requests.Contains("/dnslist"); i++)
        {
            await Task.Delay(100);
        }
        using var client = new HttpClient(HttpDnsHook.CreateHandler());
        var body = await client.GetStringAsync(server.BaseUrl + "page");

        Assert.True(HttpDnsManager.IsOpen);
        Assert.Contains("/dnslist", server.Requests);
        Assert.Equal("hello", body);
    }

    [Fact]
    public void PickRandomIpChoosesAmongTheFirstThree()
    {
        string[] ips = ["127.0.1.1", "127.0.1.2", "127.0.1.3", "127.0.1.4", "127.0.1.5"];

        // In 200 draws, every pick must be one of the first three addresses; an empty array gives
        // null.
        var picks = Enumerable.Range(0, 200).Select(_ => HttpDnsManager.PickRandomIp(ips)).ToHashSet();

        Assert.Subset(new HashSet<string>(ips.Take(3)), picks);
        Assert.Null(HttpDnsManager.PickRandomIp([]));
    }
}
