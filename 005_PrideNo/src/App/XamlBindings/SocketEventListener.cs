/*
 * Subscribes to the System.Net.Sockets event source at Informational level and writes the first
 * payload of each DebugMessage1 event to the Serilog log. Before logging, TryFormatSocketAddress
 * tries to turn that payload into address:port text. It accepts text that already parses as an
 * IPEndPoint, or a comma-separated list of byte values after a "Free:<digits>" prefix. Any other
 * text passes through unchanged, and errors in formatting or logging are swallowed so event
 * delivery continues.
 */
using Common;
using Newtonsoft.Json;
using Serilog;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Net.WebSockets;
using System.Text.RegularExpressions;
using WinUIEx;

namespace App.XamlBindings;

internal sealed class SocketEventListener : EventListener
{
    private const string NetSocketsSourceName = "System.Net.Sockets";

    protected override void OnEventSourceCreated(EventSource eventSource)
    {
        // Only this source is enabled by the listener, so events from other sources created in the
        // process are not subscribed.
        if (eventSource.Name == NetSocketsSourceName)
            EnableEvents(eventSource, EventLevel.Informational);
    }

    protected override void OnEventWritten(EventWrittenEventArgs eventData)
    {
        if (eventData.EventName != "DebugMessage1")
            return;

        try
        {
            /* DebugMessage1 是诊断消息，Payload[0] 可能是套接字地址的原始结构格式。
             * 把结构部分解析成可读的 IP:Port 再写入日志。
             * 解析不了时回退到原文，不影响原始日志。
             */
            var raw = eventData.Payload?.Count > 0 ? eventData.Payload[0]?.ToString() : null;
            // Falls back to the raw payload text when formatting yields null, and to an empty
            // string when there is no payload at all.
            var pretty = TryFormatSocketAddress(raw) ?? raw ?? "";
            Log.Information("Event: {name} | {message} ", pretty);
        }
        catch
        {
            // 旁路日志失败不影响 DebugMessage1 事件本身的监听行为。
        }
    }

    private static string? TryFormatSocketAddress(string? raw)
    {
        if (raw is null)
            return null;

        try
        {
            // 已经是 .NET 解析好的 IPEndPoint 格式，直接复用。
            if (System.Net.IPEndPoint.TryParse(raw, out var endPoint))
            {
                var addr = endPoint.Address.IsIPv4MappedToIPv6 ? endPoint.Address.MapToIPv4() : endPoint.Address;
                return $"{addr}:{endPoint.Port}";
            }

            var m = Regex.Match(raw, @"Free:\d+\s+(.*)$");
            if (!m.Success)
                return raw; // 形态不符就原样返回，不影响原始诊断数据的可追溯性。

            var parts = m.Groups[1].Value.Split(',');
            // Fewer than 22 values cannot cover the index range 6..22 used below, so the text is
            // kept as is.
            if (parts.Length < 22)
                return raw;

            // byte.Parse throws on a non-numeric entry or one above 255, and the catch then
            // returns the raw text.
            var bytes = Array.ConvertAll(parts, s => byte.Parse(s.Trim()));
            // The first two values form the port, high byte first; for example, 1,187 gives (1 <<
            // 8) | 187 = 443.
            var port = (bytes[0] << 8) | bytes[1];
            // Values at indices 6 through 21 give 16 bytes, which the IPAddress constructor treats
            // as an IPv6 address.
            var ip = new System.Net.IPAddress(bytes[6..22]);

            if (ip.IsIPv4MappedToIPv6)
                ip = ip.MapToIPv4();

            return $"{ip}:{port}";
        }
        catch
        {
            return raw;
        }
    }
}
