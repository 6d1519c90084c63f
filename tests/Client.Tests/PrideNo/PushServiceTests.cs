using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json.Linq;
using PrideNo.Net.Push;
using PrideNo.Services;
using Xunit;
using PrideNoApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// The push client as sign-in starts it (UserViewModel.OnLogin → PushService.ConnectCommand), with
/// its handler joined as the start joins it (OpMessageHandler = PushMessageHandleService.HandleMessage),
/// against a local WebSocket server. (The bus hands the parsed push to its listeners on the UI
/// thread only, which does not exist here; the handler is wrapped to see what it is given.)
/// </summary>
public class PushServiceTests
{
    [Fact]
    public async Task SignInAuthenticatesOnThePushServer_AndAPushReachesTheHandlerWithItsKindAndData()
    {
        PrideNoServer.Use();
        var clientMessages = new List<JObject>();
        var closed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var connections = 0;
        PrideNoServer.WebSocketHandler = async ws =>
        {
            if (Interlocked.Increment(ref connections) > 1) return;
            var buffer = new byte[8192];
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            try
            {
                var auth = await ws.ReceiveAsync(buffer, timeout.Token);
                lock (clientMessages) clientMessages.Add(JObject.Parse(Encoding.UTF8.GetString(buffer, 0, auth.Count)));
                var push = "{\"op\":\"result\",\"data\":{\"req_op\":\"user_logs_upload\",\"debug\":true}}";
                await ws.SendAsync(Encoding.UTF8.GetBytes(push), WebSocketMessageType.Text, true, timeout.Token);
                while (ws.State == WebSocketState.Open)
                {
                    if ((await ws.ReceiveAsync(buffer, timeout.Token)).MessageType == WebSocketMessageType.Close) break;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                closed.TrySetResult();
            }
        };
        var handled = new TaskCompletionSource<(string Op, string Data)>(TaskCreationOptions.RunContinuationsAsynchronously);
        var push = PrideNoApp.GetService<PushService>();
        Action<string, string> handle = PrideNoApp.GetService<PushMessageHandleService>().HandleMessage;
        push.OpMessageHandler = (op, data) =>
        {
            handled.TrySetResult((op, data));
            handle(op, data);
        };
        try
        {
            // An earlier sign-in's cancelled connection may still be winding down.
            for (var i = 0; i < 100 && push.ConnectCommand.IsRunning; i++) await Task.Delay(100);
            await PrideNoServer.SignInAsync("user-push", "token-push", keepPush: true);

            var (op, data) = await handled.Task.WaitAsync(TimeSpan.FromSeconds(15));
            Assert.Equal(PushOperations.RESULT, op);
            Assert.Equal("user_logs_upload", (string)JObject.Parse(data)["req_op"]);

            var auth = clientMessages.Single();
            Assert.Equal("auth", (string)auth["op"]);
            Assert.Equal("user-push", (string)auth["data"]!["uid"]);
            Assert.Equal("token-push", (string)auth["data"]!["token"]);

            // Cancelling the command (as Logout does) closes the connection, and it is not opened again.
            push.ConnectCommand.Cancel();
            await closed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            for (var i = 0; i < 50 && push.ConnectCommand.IsRunning; i++) await Task.Delay(100);
            Assert.False(push.ConnectCommand.IsRunning);
            Assert.Equal(1, connections);
        }
        finally
        {
            push.ConnectCommand.Cancel();
            push.OpMessageHandler = handle;
            PrideNoServer.WebSocketHandler = PrideNoServer.IdlePush;
        }
    }
}
