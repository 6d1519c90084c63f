/*
 * Serves one connection at a time in a loop started by the constructor. For each connection it
 * reads the request head byte by byte up to the blank line, takes the host from the Host header,
 * answers, and closes. The test thread shares FailingHosts and RequestHosts with this loop, and
 * the loop locks RequestHosts while adding to it.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Client.Tests.VelraNo;

/// <summary>
/// A bounded HTTP/1.1 server on 127.0.0.1 for the download tests: answers each GET with the body
/// (or 503 for the hosts in <see cref="FailingHosts"/>), closes every connection, records the Host
/// header of each request and stops by itself after 30 s or when disposed.
/// </summary>
internal sealed class LocalHttpServer : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which Port reads back after Start.
    /// </summary>
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    /// <summary>
    /// The token cancels itself after 30 s, which ends the loop even if Dispose is never called.
    /// </summary>
    private readonly CancellationTokenSource _stop = new(TimeSpan.FromSeconds(30));
    private readonly byte[] _body;

    public LocalHttpServer(byte[] body)
    {
        _body = body;
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
    public HashSet<string> FailingHosts { get; } = new(StringComparer.OrdinalIgnoreCase);
    public List<string> RequestHosts { get; } = new();

    private async Task ServeAsync()
    {
        try
        {
            while (!_stop.IsCancellationRequested)
            {
                using var client = await _listener.AcceptTcpClientAsync(_stop.Token);
                var stream = client.GetStream();
                var head = new StringBuilder();
                var buffer = new byte[1];
                // Reading one byte at a time stops exactly at the blank line that ends the head,
                // and also stops when the client closes early and the read returns 0.
                while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(buffer, _stop.Token) == 1)
                    head.Append((char)buffer[0]);
                var hostLine = head.ToString().Split("\r\n").FirstOrDefault(l => l.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) ?? "Host: ";
                // Drops any port, so "Host: localhost:5000" records "localhost"; a missing header
                // records an empty name.
                var host = hostLine.Substring(5).Trim().Split(':')[0];
                lock (RequestHosts) RequestHosts.Add(host);
                var fail = FailingHosts.Contains(host);
                var header = fail
                    ? "HTTP/1.1 503 Service Unavailable\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                    : $"HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: {_body.Length}\r\nConnection: close\r\n\r\n";
                // The response carries Connection: close, and the using disposes the client, so
                // each request gets its own connection.
                await stream.WriteAsync(Encoding.ASCII.GetBytes(header), _stop.Token);
                if (!fail) await stream.WriteAsync(_body, _stop.Token);
            }
        }
        catch (OperationCanceledException) { }
        catch (ObjectDisposedException) { }
        finally { _listener.Stop(); }
    }

    public void Dispose()
    {
        _stop.Cancel();
        // Cancelling ends a pending accept or read; the loop catches the cancellation and stops
        // the listener in its finally block.
        _listener.Stop();
    }
}
