using Common.Net.HttpDns;
using Serilog;
using System.Net;
using System.Net.Sockets;

namespace Common.Net;

/// <summary>
/// HttpClient DNS 拦截钩子
/// 通过自定义 ConnectCallback 在连接建立前用 HTTPDNS 替换域名为 IP
/// </summary>
public static class HttpDnsHook
{
    /// <summary>
    /// 创建带 HTTPDNS 支持的 SocketsHttpHandler
    /// </summary>
    public static SocketsHttpHandler CreateHandler()
    {
        // The callback replaces name resolution for every connection this handler opens; the pool
        // reuses a socket for up to two idle minutes, so a fresh lookup happens only when a new
        // connection is needed.
        return new SocketsHttpHandler
        {
            ConnectCallback = async (context, cancellationToken) =>
            {
                var originalHost = context.DnsEndPoint.Host;
                var port = context.DnsEndPoint.Port;

                // 尝试通过 HTTPDNS 解析，失败则降级
                string? resolvedIp = null;
                // TickCount64 is a millisecond counter, so the difference gives elapsed
                // milliseconds for the log line.
                var swDns = Environment.TickCount64;
                try
                {
                    // Any exception here, including cancellation, is logged and leaves resolvedIp
                    // null, which sends the connection to the system resolver.
                    var ips = await HttpDnsManager.ResolveAsync(originalHost, cancellationToken);
                    // A null or empty result also leaves resolvedIp null and takes the
                    // system-resolver path.
                    resolvedIp = HttpDnsManager.PickRandomIp(ips);
                    var dnsTime = (long)(Environment.TickCount64 - swDns);
                    Log.Information("[HttpDnsHook] 解析耗时: {Host} -> {Ip}, 耗时 {Ms}ms, 候选IP数={Count}",
                        originalHost, resolvedIp ?? "无", dnsTime, ips?.Length ?? 0);
                }
                catch (Exception ex)
                {
                    var dnsTime = (long)(Environment.TickCount64 - swDns);
                    Log.Warning(ex, "[HttpDnsHook] 解析耗时: {Host}, 耗时 {Ms}ms", originalHost, dnsTime);
                }

                // 总是创建 socket
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Disables Nagle batching so small request writes are sent without delay.
                socket.NoDelay = true;

                try
                {
                    // The socket is IPv4-only, so a resolved address must parse as IPv4 for this
                    // connect to work.
                    if (resolvedIp != null)
                    {
                        // 直接连接到解析出的 IP
                        await socket.ConnectAsync(new IPEndPoint(IPAddress.Parse(resolvedIp), port), cancellationToken);
                        Log.Information("[HttpDnsHook] 连接建立: {Host} -> {Ip}:{Port}", originalHost, resolvedIp, port);
                    }
                    else
                    {
                        // 降级：使用原始域名（走系统 DNS）
                        await socket.ConnectAsync(context.DnsEndPoint, cancellationToken);
                        Log.Debug("[HttpDnsHook] 使用系统DNS连接: {Host}", originalHost);
                    }
                }
                catch
                {
                    // Until the stream takes ownership, a failed connect would otherwise leak the
                    // socket.
                    socket.Dispose();
                    throw;
                }

                // ownsSocket makes disposing the stream close the socket when the pool drops the
                // connection.
                return new NetworkStream(socket, ownsSocket: true);
            },
            PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
            MaxConnectionsPerServer = 20,
        };
    }
}
