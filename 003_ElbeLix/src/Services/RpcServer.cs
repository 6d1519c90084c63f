using System.IO.Pipes;
using Common.Utils;
using Serilog;
using StreamJsonRpc;

namespace ElbeLix.Services;

/// <summary>
/// Calls into the renderer (scene engine) process by method name over its named pipe
/// (<see cref="IpcIdentifiers.SENGINE_SERVICE_PIPENAME"/>), for requests that have no typed contract.
/// </summary>
public class RpcServer
{
    public static RpcServer Instance { get; } = new();

    private readonly SemaphoreSlim _lock = new(1, 1);
    private JsonRpc? _rpc;

    /// <summary>
    /// Invokes <paramref name="method"/> with one argument; null when the renderer is not reachable
    /// or the call fails.
    /// </summary>
    public async Task<string?> CallRendererProcessAsync(string method, object? arg)
    {
        await _lock.WaitAsync();
        try
        {
            if (_rpc == null || _rpc.IsDisposed)
            {
                var stream = new NamedPipeClientStream(".", IpcIdentifiers.SENGINE_SERVICE_PIPENAME, PipeDirection.InOut, PipeOptions.Asynchronous);
                await stream.ConnectAsync(3000);
                _rpc = JsonRpc.Attach(stream);
            }

            return await _rpc.InvokeAsync<string?>(method, arg);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "CallRendererProcessAsync {method} failed", method);
            _rpc?.Dispose();
            _rpc = null;
            return null;
        }
        finally
        {
            _lock.Release();
        }
    }
}
