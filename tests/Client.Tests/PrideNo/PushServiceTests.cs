using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json.Linq;
using PrideNo.Net.Push;
using PrideNo.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// The push client as sign-in starts it (UserViewModel.OnLogin → PushService.ConnectCommand), with
/// its handler joined as the start joins it (OpMessageHandler = PushMessageHandleService.HandleMessage),
/// against a local WebSocket server. (The bus hands the parsed push to its listeners on the UI
/// thread only, which does not exist here; the handler is wrapped to see what it is given.)
/// </summary>
public class PushServiceTests
{
    private sealed record PushRun(string Op, string Data, JObject Auth, int Connections);

    /// <summary>
    /// Signs in, serves the push connection it opens (sends <paramref name="pushText"/> after the auth
    /// message), takes what the handler is given, then cancels the connection as Logout does and
    /// waits for it to close.
    /// </summary>
    private static async Task<PushRun> RunPushAsync(string pushText)
    {
        PrideNoServer.Use();
        JObject authMessage = null;
        var closed = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var connections = 0;
        PrideNoServer.WebSocketHandler = async ws =>
        {
            if (Interlocked.Increment(ref connections) > 1)
            {
                // Only the first connection is served; a later one is closed, which ends it without a retry.
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                return;
            }
            var buffer = new byte[8192];
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            try
            {
                var auth = await ws.ReceiveAsync(buffer, timeout.Token);
                authMessage = JObject.Parse(Encoding.UTF8.GetString(buffer, 0, auth.Count));
                await ws.SendAsync(Encoding.UTF8.GetBytes(pushText), WebSocketMessageType.Text, true, timeout.Token);
                await PrideNoServer.ReceiveUntilClosedAsync(ws, timeout.Token);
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
        var push = UiApp.GetService<PushService>();
        Action<string, string> handle = UiApp.GetService<PushMessageHandleService>().HandleMessage;
        push.OpMessageHandler = (op, data) =>
        {
            handled.TrySetResult((op, data));
            handle(op, data);
        };
        try
        {
            // An earlier sign-in's connection (or its retries) must have ended, or the sign-in's connect is dropped.
            push.ConnectCommand.Cancel();
            await (push.ConnectCommand.ExecutionTask ?? Task.CompletedTask).ContinueWith(_ => { });
            await PrideNoServer.SignInAsync("user-push", "token-push", keepPush: true);

            var (op, data) = await handled.Task.WaitAsync(TimeSpan.FromSeconds(15));
            push.ConnectCommand.Cancel();
            await closed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // Cancelling the command (as Logout does) ends it.
            await push.ConnectCommand.ExecutionTask!.ContinueWith(_ => { }).WaitAsync(TimeSpan.FromSeconds(10));
            return new PushRun(op, data, authMessage, connections);
        }
        finally
        {
            PrideNoServer.SignOut();
            push.ConnectCommand.Cancel();
            push.OpMessageHandler = handle;
            PrideNoServer.WebSocketHandler = PrideNoServer.IdlePush;
        }
    }

    [Fact]
    public async Task SignInAuthenticatesOnThePushServer_AndAPushReachesTheHandlerWithItsKindAndData()
    {
        var run = await RunPushAsync("{\"op\":\"result\",\"data\":{\"req_op\":\"user_logs_upload\",\"debug\":true}}");

        Assert.Equal(PushOperations.RESULT, run.Op);
        Assert.Equal("user_logs_upload", (string)JObject.Parse(run.Data)["req_op"]);
        Assert.Equal("auth", (string)run.Auth["op"]);
        Assert.Equal("user-push", (string)run.Auth["data"]!["uid"]);
        Assert.Equal("token-push", (string)run.Auth["data"]!["token"]);
        // Cancelling the command (as Logout does) closed the connection, and it was not opened again.
        Assert.Equal(1, run.Connections);
    }

    [Fact]
    public async Task APushLongerThanOneRead_KeepsItsNonAsciiTextWhole()
    {
        // About 3 KB of three-byte characters: the client reads 1 KB at a time, so reads end inside characters.
        var text = string.Concat(Enumerable.Repeat("壁纸处理失败", 170));
        var run = await RunPushAsync(new JObject
        {
            ["op"] = PushOperations.HARMONIZATION,
            ["data"] = new JObject { ["wallpaper_id"] = "w-h", ["status"] = "failed", ["error"] = text },
        }.ToString(Newtonsoft.Json.Formatting.None));

        Assert.Equal(PushOperations.HARMONIZATION, run.Op);
        Assert.Equal(text, JObject.Parse(run.Data).Value<string>("error"));
    }
}
