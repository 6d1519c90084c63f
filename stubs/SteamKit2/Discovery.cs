// Stands in for SteamKit2's SteamKit2.Discovery (IServerListProvider, ServerRecord, ProtocolTypes):
// only the members 003_ElbeLix calls, with the same meaning.
using System.Net;

namespace SteamKit2
{
    [Flags]
    public enum ProtocolTypes
    {
        Tcp = 1 << 0,
        Udp = 1 << 1,
        WebSocket = 1 << 2,
    }
}

namespace SteamKit2.Discovery
{
    /// <summary>
    /// A source of Steam CM servers that SteamKit asks for a list before connecting.
    /// </summary>
    public interface IServerListProvider
    {
        DateTime LastServerListRefresh { get; }

        Task<IEnumerable<ServerRecord>> FetchServerListAsync();

        Task UpdateServerListAsync(IEnumerable<ServerRecord> endpoints);
    }

    /// <summary>
    /// One CM server: its endpoint and the protocols it speaks.
    /// </summary>
    public class ServerRecord
    {
        private ServerRecord(EndPoint endPoint, ProtocolTypes protocolTypes)
        {
            EndPoint = endPoint;
            ProtocolTypes = protocolTypes;
        }

        public EndPoint EndPoint { get; }

        public ProtocolTypes ProtocolTypes { get; }

        /// <summary>
        /// A "host:port" address reached over TCP/UDP; throws FormatException when it has no port.
        /// </summary>
        public static ServerRecord CreateDnsSocketServer(string address)
        {
            var (host, port) = Split(address);
            return new ServerRecord(new DnsEndPoint(host, port), ProtocolTypes.Tcp | ProtocolTypes.Udp);
        }

        /// <summary>
        /// A "host[:port]" address reached over WebSocket (port 443 when none is given).
        /// </summary>
        public static ServerRecord CreateWebSocketServer(string address)
        {
            var index = address.LastIndexOf(':');
            var endPoint = index < 0
                ? new DnsEndPoint(address, 443)
                : new DnsEndPoint(address[..index], int.Parse(address[(index + 1)..]));
            return new ServerRecord(endPoint, ProtocolTypes.WebSocket);
        }

        private static (string host, int port) Split(string address)
        {
            var index = address.LastIndexOf(':');
            if (index < 0 || !int.TryParse(address[(index + 1)..], out var port))
            {
                throw new FormatException($"No port in {address}");
            }
            return (address[..index], port);
        }

        public override string ToString() => $"{EndPoint} ({ProtocolTypes})";
    }
}
