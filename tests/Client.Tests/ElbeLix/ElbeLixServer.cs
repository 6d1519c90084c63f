using System.Net;
using System.Net.WebSockets;
using Client.Tests.Common;
using Newtonsoft.Json;

namespace Client.Tests.ElbeLix;

/// <summary>
/// The one local server (127.0.0.1) the ElbeLix tests point the program's API and push hosts at:
/// before the first use of AppEnviroments, the environments settings file selects the custom
/// environment with this server as logic API (HTTP) and push server (WebSocket). Each test sets
/// the answer it needs; the server stops by itself after two minutes.
/// </summary>
internal static class ElbeLixServer
{
    private static readonly Lazy<LocalHttpServer> Server = new(Start);

    public static Func<HttpListenerRequest, (int Status, byte[] Body)> Handler { get; set; } =
        _ => LocalHttpServer.Text(404, "{}");

    public static Func<WebSocket, Task> WebSocketHandler { get; set; } = _ => Task.CompletedTask;

    public static LocalHttpServer Instance => Server.Value;

    private static LocalHttpServer Start()
    {
        var server = new LocalHttpServer(request => Handler(request), ws => WebSocketHandler(ws), TimeSpan.FromMinutes(2));
        EnvironmentFile.Write(JsonConvert.SerializeObject(new
        {
            SelectedEnv = "Custom",
            CustomLogicApi = server.BaseUrl,
            CustomLogicPush = "ws://127.0.0.1:" + server.Port + "/push"
        }));
        return server;
    }
}
