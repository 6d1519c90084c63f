/*
 * Serves the UI's RPC service on a fresh named pipe and connects through the App's RpcClientPool.
 * It checks that GetUserLoginInfo gives the signed-in user and token, then null after logout.
 */
using global::Common.Rpc;
using global::Common.Rpc.Interfaces;
using PrideNo.Helpers;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// App's IUIRpcService (UIRpcServiceImpl) served over a named pipe by Common's RPC server, as
/// AppLifeCycle.StartRpcServer serves it, and called through Common's RpcClientPool.
/// </summary>
public class UIRpcServiceTests
{
    [Fact]
    public async Task UIServiceAnswersTheSignedInUserOverItsPipe_AndNoneOnceSignedOut()
    {
        await PrideNoServer.SignInAsync("user-rpc", "token-rpc");
        // A random pipe name keeps any other server from already listening on it.
        var pipe = "prideno-tests-ui-" + Guid.NewGuid().ToString("N");
        new StreamJsonRpcServer<IUIRpcService>().StartRpcServer(pipe, UiApp.GetService<IUIRpcService>());
        try
        {
            var pool = UiApp.GetService<RpcClientPool>();
            IUIRpcService client = null;
            // Connecting is retried until the pool returns a client: at most 50 tries, 100 ms
            // apart, about 5 s in all.
            for (var i = 0; i < 50 && client == null; i++)
            {
                client = await pool.ConnectToAsync<IUIRpcService>(pipe);
                if (client == null) await Task.Delay(100);
            }
            Assert.NotNull(client);

            var info = await client.GetUserLoginInfo();
            Assert.Equal("user-rpc", info.UserId);
            Assert.Equal("token-rpc", info.Token);

            // Logout changes the same service instance the pipe serves, so the next call over the
            // pipe sees no user.
            LoginHelper.Logout();
            Assert.Null(await client.GetUserLoginInfo());
        }
        finally
        {
            StreamJsonRpcServer<IUIRpcService>.StopRpcServer();
        }
    }
}
