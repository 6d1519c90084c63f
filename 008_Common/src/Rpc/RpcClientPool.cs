/*
 * Caches one StreamJsonRpc proxy per named pipe on the local machine, keeping the proxy, its
 * JsonRpc and its pipe stream in three dictionaries keyed by pipe name and guarded by one monitor.
 * ConnectToAsync serializes work per name with an async lock, returns the cached proxy while its
 * stream still reports connected, and otherwise clears any stale entry and dials the pipe with a
 * 100 ms timeout. When a JsonRpc reports disconnection, DisconnectFromAsync takes the same
 * per-name lock, removes the entry only if it still belongs to that JsonRpc, and then raises
 * DisconnectCallback.
 */
using System.IO.Pipes;
using Common.Helpers;
using StreamJsonRpc;
using Serilog;

namespace Common.Rpc;

public class RpcClientPool
{
    private readonly AsyncDuplicateLock _lock = new();
    /// <summary>
    /// Guards all three dictionaries together; it is held only briefly and never across an await.
    /// </summary>
    private readonly object _poolGate = new();
    private Dictionary<string, object> _rpcClientPool = new();
    private Dictionary<string, JsonRpc> _rpcPool = new();
    private Dictionary<string, NamedPipeClientStream> _rpcStreamPool = new();
    public Action<string>? DisconnectCallback;

    public async Task<T?> ConnectToAsync<T>(string name) where T : class
    {
        using var _ = await _lock.LockAsync(name);
        NamedPipeClientStream? clientStream = null;
        JsonRpc? rpc = null;
        try
        {
            if (CheckRpcConnection(name))
            {
                Log.Debug($"Using cached pipe connection for {TrimPipePrefix(name)}");
                lock (_poolGate) return _rpcClientPool[name] as T;
            }

            // 如果当前管道已连接，自动断开链接
            RemoveClientObject(name);

            Log.Information($"Attempting to connect to {TrimPipePrefix(name)}");
            clientStream = new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
            // With a 100 ms timeout, ConnectAsync throws TimeoutException if no server accepts in
            // time; the catch below then returns null.
            await clientStream.ConnectAsync(100);

            if (clientStream.IsConnected)
            {
                Log.Information($"Successfully connected to pipe server {TrimPipePrefix(name)}");
                rpc = new JsonRpc(clientStream);
                // The handler compares against this exact instance, so a late Disconnected event
                // from an old connection cannot evict a newer entry for the same name.
                var self = rpc;
                rpc.Disconnected += (s, e) => DisconnectFromAsync(name, self);
                // Event names are camel-cased, matching the EventNameTransform used by
                // StreamJsonRpcServer.
                var t = rpc.Attach<T>(new JsonRpcProxyOptions { EventNameTransform = CommonMethodNameTransforms.CamelCase });
                rpc.StartListening();
                lock (_poolGate)
                {
                    _rpcClientPool[name] = t;
                    _rpcPool[name] = rpc;
                    _rpcStreamPool[name] = clientStream;
                }
                return t;
            }

            // Nothing is cached here, and the caller gets null.
            return null;
        }
        catch(Exception e)
        {
            // Disposes whatever was partly built, then clears the name in case the dictionaries
            // were written before the failure.
            if (rpc != null && !rpc.IsDisposed)
            {
                rpc.Dispose();
            }
            if (clientStream != null)
            {
                clientStream.Dispose();
            }
            // 任何异常导致的退出都会连接失败， 所以可以直接 disconnect
            RemoveClientObject(name);
            Log.Error(e, $"Failed to connect to pipe server {TrimPipePrefix(name)}");
            return null;
        }
    }
    
    /// <summary>
    /// Takes the same per-name lock as ConnectToAsync, so a disconnect cannot interleave with a
    /// reconnect of that name. The cache entry is removed only while it is still source's.
    /// </summary>
    private async Task DisconnectFromAsync(string name, JsonRpc source)
    {
        try
        {
            using var _ = await _lock.LockAsync(name);
            bool current;
            lock (_poolGate) current = ReferenceEquals(_rpcPool.GetValueOrDefault(name), source);
            if (name != null && current) RemoveClientObject(name);
            // The callback fires even when the entry had already been replaced and was left in
            // place.
            DisconnectCallback?.Invoke(name);
        }
        catch (Exception e)
        {
            Log.Warning(e, $"Failed to disconnect from {TrimPipePrefix(name)}");
        }
    }

    private void RemoveClientObject(string name)
    {
        try
        {
            Log.Information($"Removed rpc client {TrimPipePrefix(name)}");
            lock (_poolGate)
            {

            var rpc = _rpcPool.GetValueOrDefault(name);
            if (rpc != null)
            {
                rpc.Dispose();
                _rpcPool.Remove(name);

            }

            var stream = _rpcStreamPool.GetValueOrDefault(name);
            if (stream != null)
            {
                stream.Dispose();
                _rpcStreamPool.Remove(name);
            }
            _rpcClientPool.Remove(name);
            }
    
        }
        catch(Exception e)
        {
            Log.Error(e, $"Failed to remove rpc client {TrimPipePrefix(name)}");
        }
    }

    public bool CheckRpcConnection(string name)
    {
        // An entry counts as live only if all three maps hold the name and its pipe stream still
        // reports IsConnected.
        lock (_poolGate)
        return _rpcClientPool.ContainsKey(name) && _rpcPool.ContainsKey(name)
                                                && _rpcStreamPool.ContainsKey(name) && _rpcStreamPool[name].IsConnected;
    }
    
    /// <summary>
    /// Strips the local pipe path prefix for log output; for example, \\.\pipe\foo is logged as
    /// foo.
    /// </summary>
    private string TrimPipePrefix(string name) => name.Replace("\\\\.\\pipe\\", "");
}
