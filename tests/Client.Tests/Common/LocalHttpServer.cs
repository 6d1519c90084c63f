/*
 * Starts an HttpListener on a free loopback port and serves requests on background tasks. The
 * constructor starts the accept loop and ties the lifetime token to stopping the listener.
 * ServeAsync hands each context to HandleAsync, which records the path and then answers with the
 * handler's status and body, or passes WebSocket upgrades to the WebSocket handler. Requests is
 * the shared record, written under a lock.
 */
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;

namespace Client.Tests.Common;

/// <summary>
/// A bounded HTTP listener on 127.0.0.1 for the tests: answers each request (in its own task) with the
/// handler, hands WebSocket requests to the WebSocket handler when there is one, records each request
/// path, and stops on Dispose or after its lifetime (60 seconds unless given).
/// </summary>
public sealed class LocalHttpServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly CancellationTokenSource _lifetime;
    private readonly Func<HttpListenerRequest, (int Status, byte[] Body)> _handler;
    private readonly Func<WebSocket, Task> _webSocketHandler;

    public int Port { get; }
    public string BaseUrl => $"http://127.0.0.1:{Port}/";
    public List<string> Requests { get; } = new();

    public LocalHttpServer(Func<HttpListenerRequest, (int Status, byte[] Body)> handler,
        Func<WebSocket, Task> webSocketHandler = null, TimeSpan? lifetime = null)
    {
        _handler = handler;
        _webSocketHandler = webSocketHandler;
        // Cancels itself after the lifetime, so a test that never disposes does not leave the
        // listener running.
        _lifetime = new CancellationTokenSource(lifetime ?? TimeSpan.FromSeconds(60));
        // Binding port 0 lets the OS pick a free port; the probe is stopped so HttpListener can
        // take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        // Cancellation stops the listener, which makes the pending GetContextAsync fail and ends
        // ServeAsync; Stop after Close throws ObjectDisposedException, which is ignored.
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
                // Any failure to accept, including the listener stopping, ends the loop.
                return;
            }
            // Not awaited, so a slow handler or an open WebSocket does not block accepting the
            // next request.
            _ = Task.Run(() => HandleAsync(context));
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        lock (Requests)
        {
            // Recorded before handling, so the request is counted even if the handler throws.
            Requests.Add(context.Request.Url!.PathAndQuery);
        }
        try
        {
            if (_webSocketHandler != null && context.Request.IsWebSocketRequest)
            {
                var ws = await context.AcceptWebSocketAsync(null);
                await _webSocketHandler(ws.WebSocket);
                return;
            }
            var (status, body) = _handler(context.Request);
            context.Response.StatusCode = status;
            // The content length is set even for HEAD, where the body is not written.
            context.Response.ContentLength64 = body.Length;
            if (context.Request.HttpMethod != "HEAD")
            {
                await context.Response.OutputStream.WriteAsync(body);
            }
            context.Response.Close();
        }
        catch (Exception)
        {
            // On any error the connection is aborted, and a failing Abort is ignored.
            try { context.Response.Abort(); } catch (Exception) { }
        }
    }

    public void Dispose()
    {
        // Cancel runs the registered Stop before Close.
        _lifetime.Cancel();
        _listener.Close();
        _lifetime.Dispose();
    }
}
