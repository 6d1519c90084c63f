using System.IO.Pipes;
using Serilog;
using StreamJsonRpc;

namespace Common.Rpc;

/// <summary>
/// One JSON-RPC connection to a named-pipe server (StreamJsonRpcServer), as a proxy of
/// <typeparamref name="T"/>; used by PrideNo's wallpaper service client. Connects like RpcClientPool:
/// a failed or cancelled connect yields null.
/// </summary>
public class StreamJsonRpcClient<T> where T : class
{
    private NamedPipeClientStream? _stream;
    private JsonRpc? _rpc;

    public async Task<T?> ConnectToAsync(string name, CancellationToken cancellationToken)
    {
        Disconnect();
        try
        {
            _stream = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
            await _stream.ConnectAsync(1000, cancellationToken);
            _rpc = new JsonRpc(_stream);
            var proxy = _rpc.Attach<T>(new JsonRpcProxyOptions { EventNameTransform = CommonMethodNameTransforms.CamelCase });
            _rpc.StartListening();
            return proxy;
        }
        catch (Exception e)
        {
            Log.Warning(e, "Failed to connect to pipe server {0}", name);
            Disconnect();
            return null;
        }
    }

    public bool IsConnected()
    {
        return _rpc != null && !_rpc.IsDisposed && _stream is { IsConnected: true };
    }

    public void Disconnect()
    {
        _rpc?.Dispose();
        _rpc = null;
        _stream?.Dispose();
        _stream = null;
    }
}
