/*
 * Exercises BaseClient request sending against a LocalHttpServer through a small subclass that
 * exposes SendAsync. A stub token reader supplies the token and device id. Each test checks the
 * headers sent, the parsed body or error fields, whether the response handler ran, and how many
 * requests reached the server under a given retry count.
 */
using global::Common.Interface;
using global::Common.Models;
using global::Common.Net;
using Xunit;

namespace Client.Tests.Common;

public class BaseClientTests
{
    /// <summary>
    /// The body shape the success test deserialises; its property names match the JSON keys.
    /// </summary>
    public class Item
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// Hands out a fresh HttpClient for every name.
    /// </summary>
    private sealed class Factory : IHttpClientFactory
    {
        public HttpClient CreateClient(string name) => new();
    }

    /// <summary>
    /// A fixed identity: login state follows Token alone, the device id is always device-1, and no
    /// refresh succeeds.
    /// </summary>
    private sealed class Tokens : IUserTokenReader
    {
        public string Token = "";
        public void Refresh() { }
        public bool TryRefresh() => false;
        public void ClearVisitorInfo() { }
        public bool IsVisitor() => false;
        public bool IsLogin() => Token != "";
        public string GetDeviceId() => "device-1";
        public string GetVisitorId() => "";
        public string GetUserId() => "";
        public string GetToken() => Token;
        public string GetUUOnceToken() => "";
        public string GetVisitorToken() => "";
        public TokenInfoResp GetTokenInfo() => null;
        public VisitorInfoResp GetVisitorInfo() => null;
    }

    private sealed class Client : BaseClient
    {
        /// <summary>
        /// The handler may be null; the error test passes one that records code, message and HTTP
        /// status and returns true.
        /// </summary>
        public Client(string host, Tokens tokens, HandleApiResponse handler) : base(new Factory(), tokens, host, handler) { }

        /// <summary>
        /// AutoApi builds the URL from the short api name; with a token set, the path ends in
        /// /auth/items.
        /// </summary>
        public Task<ApiResponse<T>> Get<T>(string api, int retry = 0) =>
            SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, AutoApi(api)), retry);
    }

    [Fact]
    public async Task RequestCarriesTokenAndDeviceAndParsesTheData()
    {
        string auth = null, device = null;
        using var server = new LocalHttpServer(req =>
        {
            auth = req.Headers["Authorization"];
            device = req.Headers["wep-device-id"];
            return LocalHttpServer.Text(200, "{\"Name\":\"wall\",\"Count\":3}");
        });
        var client = new Client(server.BaseUrl, new Tokens { Token = "tok" }, null);

        var resp = await client.Get<Item>("items");

        Assert.True(resp.IsSuccess);
        Assert.Equal(200, resp.HttpCode);
        Assert.Equal("wall", resp.Data.Name);
        Assert.Equal(3, resp.Data.Count);
        // The token goes out as a bearer Authorization header and the device id in wep-device-id.
        Assert.Equal("Bearer tok", auth);
        Assert.Equal("device-1", device);
        Assert.EndsWith("/auth/items", server.Requests.Single());
    }

    [Fact]
    public async Task ErrorBodyGivesServerCodeAndDetailAndCallsTheHandlerOnce()
    {
        using var server = new LocalHttpServer(_ => LocalHttpServer.Text(403, "{\"Code\":40301,\"Message\":\"denied\",\"detail\":\"no access\"}"));
        var calls = new List<(int, string, int)>();
        var client = new Client(server.BaseUrl, new Tokens(), (code, msg, http, url, ex) => { calls.Add((code, msg, http)); return true; });

        // retry is 2, but a body that carries a server Code is not retried: exactly one request
        // arrives.
        var resp = await client.Get<Item>("items", retry: 2);

        Assert.False(resp.IsSuccess);
        Assert.Equal(40301, resp.ErrCode);
        // ErrMsg comes from the detail field, not from Message.
        Assert.Equal("no access", resp.ErrMsg);
        Assert.Equal(new[] { (40301, "no access", 403) }, calls);
        Assert.Single(server.Requests);
    }

    [Fact]
    public async Task ErrorWithoutCodeIsBadRequestAndIsRetried()
    {
        using var server = new LocalHttpServer(_ => LocalHttpServer.Text(502, "<html>bad gateway</html>"));
        var client = new Client(server.BaseUrl, new Tokens(), null);

        // A 502 with a non-JSON body maps to CODE_BAD_REQUEST and is retried, so retry 1 gives 2
        // requests.
        var resp = await client.Get<Item>("items", retry: 1);

        Assert.Equal(ApiErrors.CODE_BAD_REQUEST, resp.ErrCode);
        Assert.Equal(502, resp.HttpCode);
        Assert.Equal(2, server.Requests.Count);
    }
}
