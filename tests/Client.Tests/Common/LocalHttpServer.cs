using System.Net;
using System.Net.Sockets;

namespace Client.Tests.Common;

/// <summary>
/// A bounded HTTP listener on 127.0.0.1 for the Common tests: answers with the handler, records
/// each request path, and stops on Dispose or after 60 seconds at the latest.
/// </summary>
public sealed class LocalHttpServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly CancellationTokenSource _lifetime = new(TimeSpan.FromSeconds(60));
    private readonly Func<HttpListenerRequest, (int Status, byte[] Body)> _handler;

    public int Port { get; }
    public string BaseUrl => $"http://127.0.0.1:{Port}/";
    public List<string> Requests { get; } = new();

    public LocalHttpServer(Func<HttpListenerRequest, (int Status, byte[] Body)> handler)
    {
        _handler = handler;
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        _lifetime.Token.Register(() => { try { _listener.Stop(); } catch (ObjectDisposedException) { } });
        _ = Task.Run(ServeAsync);
    }

    public static (int, byte[]) Text(int status, string body) => (status, System.Text.Encoding.UTF8.GetBytes(body));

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
            lock (Requests)
            {
                Requests.Add(context.Request.Url!.PathAndQuery);
            }
            var (status, body) = _handler(context.Request);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = body.Length;
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        _lifetime.Cancel();
        _listener.Close();
        _lifetime.Dispose();
    }
}
