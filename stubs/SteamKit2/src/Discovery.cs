// Stand-in for SteamKit2's server discovery types (SteamKit2.Discovery): only the members the client
// calls. A server record is an endpoint ("host:port") with the protocols it speaks.
namespace SteamKit2.Discovery;

/// <summary>
/// Protocols a Steam CM server accepts.
/// </summary>
[Flags]
public enum ProtocolTypes
{
    Tcp = 1,
    Udp = 2,
    WebSocket = 4
}

/// <summary>
/// One Steam CM server: its host, port and protocols.
/// </summary>
public class ServerRecord
{
    public string Host { get; }

    public int Port { get; }

    public ProtocolTypes ProtocolTypes { get; }

    private ServerRecord(string host, int port, ProtocolTypes protocolTypes)
    {
        Host = host;
        Port = port;
        ProtocolTypes = protocolTypes;
    }

    /// <summary>
    /// A WebSocket server from "host:port" (port 443 when none is given).
    /// </summary>
    public static ServerRecord CreateWebSocketServer(string address)
    {
        var (host, port) = Split(address, 443);
        return new ServerRecord(host, port, ProtocolTypes.WebSocket);
    }

    /// <summary>
    /// A TCP/UDP server from "host:port", the host resolved by DNS when connecting.
    /// </summary>
    public static ServerRecord CreateDnsSocketServer(string address)
    {
        var (host, port) = Split(address, 27017);
        return new ServerRecord(host, port, ProtocolTypes.Tcp | ProtocolTypes.Udp);
    }

    private static (string Host, int Port) Split(string address, int defaultPort)
    {
        var index = address.LastIndexOf(':');
        if (index > 0 && int.TryParse(address.Substring(index + 1), out var port))
        {
            return (address.Substring(0, index), port);
        }
        return (address, defaultPort);
    }

    public override string ToString() => $"{Host}:{Port} ({ProtocolTypes})";
}

/// <summary>
/// Where SteamKit2 gets its server list from.
/// </summary>
public interface IServerListProvider
{
    DateTime LastServerListRefresh { get; }

    Task<IEnumerable<ServerRecord>> FetchServerListAsync();

    Task UpdateServerListAsync(IEnumerable<ServerRecord> endpoints);
}
