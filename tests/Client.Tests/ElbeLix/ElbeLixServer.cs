using System.Net;
using System.Net.Sockets;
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
    private static readonly Lazy<Listener> Server = new(Start);

    public static Func<HttpListenerRequest, (int Status, byte[] Body)> Handler { get; set; } =
        _ => LocalHttpServer.Text(404, "{}");

    public static Func<WebSocket, Task> WebSocketHandler { get; set; } = _ => Task.CompletedTask;

    public static Listener Instance => Server.Value;

    public sealed class Listener
    {
        private readonly HttpListener _listener = new();
        private readonly CancellationTokenSource _lifetime = new(TimeSpan.FromMinutes(2));

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}/";
        public List<string> Requests { get; } = new();

        public Listener()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _lifetime.Token.Register(() => { try { _listener.Stop(); } catch (ObjectDisposedException) { } });
            _ = Task.Run(ServeAsync);
        }

        private async Task ServeAsync()
        {
            while (!_lifetime.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => HandleAsync(context));
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            lock (Requests)
            {
                Requests.Add(context.Request.Url!.PathAndQuery);
            }
            try
            {
                if (context.Request.IsWebSocketRequest)
                {
                    var ws = await context.AcceptWebSocketAsync(null);
                    await WebSocketHandler(ws.WebSocket);
                    return;
                }
                var (status, body) = Handler(context.Request);
                context.Response.StatusCode = status;
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
            catch (Exception)
            {
                try { context.Response.Abort(); } catch (Exception) { }
            }
        }
    }

    private static Listener Start()
    {
        var server = new Listener();
        EnvironmentFile.Write(JsonConvert.SerializeObject(new
        {
            SelectedEnv = "Custom",
            CustomLogicApi = server.BaseUrl,
            CustomLogicPush = "ws://127.0.0.1:" + server.Port + "/push"
        }));
        return server;
    }
}
