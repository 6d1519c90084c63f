/*
 * Starts an echo service on a fresh named pipe, connects to it through RpcClientPool and checks
 * the call result, the pool's connection check and that a second connect returns the same proxy.
 * Stopping the server in finally is static, so it runs even when an assertion fails.
 */
using global::Common.Rpc;
using Xunit;

namespace Client.Tests.Common;

public interface IEchoRpc
{
    Task<string> EchoAsync(string text);
}

public class EchoRpc : IEchoRpc
{
    public Task<string> EchoAsync(string text) => Task.FromResult("echo:" + text);
}

public class RpcTests
{
    [Fact]
    public async Task PoolCallsTheNamedPipeServerAndReusesTheConnection()
    {
        // A new Guid in the pipe name keeps repeated or parallel runs from meeting an older
        // server.
        var pipe = "client-tests-rpc-" + Guid.NewGuid().ToString("N");
        var server = new StreamJsonRpcServer<EchoRpc>();
        server.StartRpcServer(pipe, new EchoRpc());
        var pool = new RpcClientPool();
        try
        {
            IEchoRpc proxy = null;
            // ConnectToAsync yields null until the server accepts, so this retries up to 50 times
            // 100 ms apart, about 5 s in all.
            for (var i = 0; i < 50 && proxy == null; i++)
            {
                proxy = await pool.ConnectToAsync<IEchoRpc>(pipe);
                if (proxy == null) await Task.Delay(100);
            }

            Assert.NotNull(proxy);
            Assert.Equal("echo:hi", await proxy.EchoAsync("hi"));
            Assert.True(pool.CheckRpcConnection(pipe));
            Assert.Same(proxy, await pool.ConnectToAsync<IEchoRpc>(pipe));
        }
        finally
        {
            StreamJsonRpcServer<EchoRpc>.StopRpcServer();
        }
    }
}
