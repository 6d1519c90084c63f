/*
 * Drives the push client against the local WebSocket server while signed in as a visitor.
 * EnsureApp creates the app once and rewrites settings.json to a visitor identity. RunPushAsync
 * installs a socket handler that sends one push after the client's first message and records
 * everything the client sends. It then wires PushService to PushMessageHandleService and waits
 * until the test's done predicate holds. Each test then checks what the client sent back, what
 * reached the event bus or the UI pipe, or what the local HTTP server received.
 */
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using Client.Tests.Common;
using global::Common.Helpers;
using global::Common.Interface;
using global::Common.UI.Services;
using global::ElbeLix.Net.Push;
using global::ElbeLix.Services;
using Newtonsoft.Json.Linq;
using Xunit;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

/// <summary>
/// Push messages from a local WebSocket server reaching their handlers, joined as the start joins
/// them (PushService.OpMessageHandler = PushMessageHandleService.HandleMessage), signed in as a
/// visitor.
/// </summary>
[Collection("ElbeLix")]
public class PushTests
{
    private static readonly object AppLock = new();

    /// <summary>
    /// Signed-in credentials are removed and visitor ones are set, so the auth message carries
    /// "visitor-1" as its user_id.
    /// </summary>
    private static void EnsureApp()
    {
        lock (AppLock)
        {
            if (ElbeLixApp.Current == null)
            {
                _ = new ElbeLixApp(0, null, () => { });
            }
        }
        var settings = Path.Combine(DirectoryHelper.WriteLocation(), "settings.json");
        Directory.CreateDirectory(Path.GetDirectoryName(settings)!);
        // The existing settings are kept, and only the identity keys are swapped.
        var json = File.Exists(settings) ? JObject.Parse(File.ReadAllText(settings)) : new JObject();
        json.Remove("UserId");
        json.Remove("Token");
        json["VisitorId"] = "visitor-1";
        json["VisitorToken"] = "visitor-token";
        File.WriteAllText(settings, json.ToString());
        // Refresh has the token reader take up the rewritten identity before the push connection
        // authenticates.
        ElbeLixApp.GetService<IUserTokenReader, UserTokenReaderImpl>().Refresh();
    }

    /// <summary>
    /// Serves one push connection: sends <paramref name="push"/> after the client's auth message,
    /// records every client message, and closes once <paramref name="done"/> says so (and, when
    /// given, <paramref name="holdUntil"/> holds or 10 s passed).
    /// </summary>
    private static async Task<List<JObject>> RunPushAsync(string push, Func<List<JObject>, bool> done, Func<bool> holdUntil = null)
    {
        // The server and its environments file must exist before EnsureApp can create the app, so
        // the app points at this server.
        _ = ElbeLixServer.Instance;
        EnsureApp();
        var received = new List<JObject>();
        // Continuations run asynchronously, so the awaiting test does not resume inline on the
        // socket handler's thread.
        var finished = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        ElbeLixServer.WebSocketHandler = async ws =>
        {
            var buffer = new byte[8192];
            var sent = false;
            // The 20 s limit ends a receive or send that never completes, so the handler cannot
            // hang forever.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    var result = await ws.ReceiveAsync(buffer, timeout.Token);
                    if (result.MessageType == WebSocketMessageType.Close) break;
                    lock (received) received.Add(JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count)));
                    // The push is sent exactly once, after the first client message, which is the
                    // auth message.
                    if (!sent)
                    {
                        sent = true;
                        await ws.SendAsync(Encoding.UTF8.GetBytes(push), WebSocketMessageType.Text, true, timeout.Token);
                    }
                    bool isDone;
                    // The predicate sees the list under the same lock that the test uses when it
                    // copies the list.
                    lock (received) isDone = done(received);
                    if (isDone)
                    {
                        // After done holds, holdUntil gets up to 100 × 100 ms = 10 s so side
                        // effects such as bus events or uploads finish before the socket closes.
                        for (var i = 0; holdUntil != null && !holdUntil() && i < 100; i++)
                        {
                            await Task.Delay(100);
                        }
                        finished.TrySetResult();
                        break;
                    }
                }
            }
            finally
            {
                // Completing in finally also covers a closed socket, a timeout or an exception, so
                // the test's wait ends.
                finished.TrySetResult();
            }
        };

        var pushService = ElbeLixApp.GetService<PushService>();
        pushService.OpMessageHandler = ElbeLixApp.GetService<PushMessageHandleService>().HandleMessage;
        // The connection runs on its own; progress is seen only through finished.
        _ = pushService.ConnectAsync();
        // If the handler does not finish within 30 s, WaitAsync throws TimeoutException.
        await finished.Task.WaitAsync(TimeSpan.FromSeconds(30));
        // Cancel stops the push service, so the next test connects afresh.
        pushService.Cancel();
        lock (received) return received.ToList();
    }

    [Fact]
    public async Task OperationPushIsAcknowledgedByItsTaskId()
    {
        // The run ends once the client acknowledges the push.
        var received = await RunPushAsync(
            "{\"op\":\"operation_push\",\"data\":{\"task_id\":\"task-7\",\"title\":\"T\",\"subtitle\":\"S\",\"tag\":\"new\",\"image\":\"i.png\",\"url\":\"https://x.example\"}}",
            messages => messages.Any(m => (string)m["op"] == "push_ack"));

        Assert.Equal("auth", (string)received[0]["op"]);
        Assert.Equal("visitor-1", (string)received[0]["data"]!["user_id"]);
        var ack = received.Single(m => (string)m["op"] == "push_ack");
        Assert.Equal("task-7", (string)ack["data"]!["task_id"]);
    }

    /// <summary>
    /// The card's "setting" action, which JalvoRo sends to the server's message window once a push
    /// connection is up, opens the client's settings page in the UI process. The message window is
    /// Windows-only: the text is handed to the window's receiver (WndMessageService), which raises
    /// it to the handler the connection registered.
    /// </summary>
    [Fact]
    public async Task CardSettingActionOpensTheClientSettings()
    {
        await RunPushAsync(
            "{\"op\":\"operation_push\",\"data\":{\"task_id\":\"task-8\",\"title\":\"T\",\"subtitle\":\"S\",\"tag\":\"new\",\"image\":\"i.png\",\"url\":\"https://x.example\"}}",
            messages => messages.Any(m => (string)m["op"] == "push_ack"));
        // The deep-link task is taken before the action is raised, so the link cannot arrive
        // before anyone waits for it.
        var deepLink = UiProcessStandIn.Started.NextDeepLink();

        // OnCopyData is private, so reflection hands it the text "setting" as the message window
        // would.
        typeof(WndMessageService).GetMethod("OnCopyData", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(ElbeLixApp.GetService<WndMessageService>(), ["setting"]);

        Assert.Equal(global::ElbeLix.UiConsts.DeepLinkSettings, await deepLink.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    public class ErrorPushListener
    {
        public readonly TaskCompletionSource<ErrorPushData> Received = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void OnEvent(ErrorPushData e) => Received.TrySetResult(e);
    }

    [Fact]
    public async Task ErrorPushIsPostedToTheEventBus()
    {
        EnsureApp();
        var listener = new ErrorPushListener();
        // The listener is registered before the push is sent, so the posted ErrorPushData cannot
        // be missed.
        ElbeLixApp.GetService<EventBusService>().Register(listener);

        // The run is done after the auth message but is held open until the listener has received
        // the event, for 10 s at most.
        await RunPushAsync("{\"op\":\"error\",\"data\":{\"errcode\":true,\"errmsg\":\"bad token\"}}",
            messages => messages.Count >= 1, () => listener.Received.Task.IsCompleted);

        Assert.Equal("bad token", (await listener.Received.Task.WaitAsync(TimeSpan.FromSeconds(10))).ErrMsg);
    }

    [Fact]
    public void OperationPushBecomesTheCardTextJalvoRoReads()
    {
        // Title, Subtitle, Tag and Image are joined with "\n" in that order, as the expected text
        // shows.
        var text = PushNotificationService.ToNotificationText(new OperationPushData
        {
            Title = "Title", Subtitle = "Sub", Tag = "new", Image = "C:\\a.png"
        });

        Assert.Equal("Title\nSub\nnew\nC:\\a.png", text);
    }

    [Fact]
    public async Task UploadLogPushZipsTheLogFolderAndPostsItToTheGivenServer()
    {
        var server = ElbeLixServer.Instance;
        var uploads = new ConcurrentBag<byte[]>();
        // Only /upload records the body and checks the Upload_Token header; every other path,
        // including /Uploaded, gets 200 with "{}".
        ElbeLixServer.Handler = request =>
        {
            if (request.Url!.AbsolutePath == "/upload")
            {
                using var ms = new MemoryStream();
                request.InputStream.CopyTo(ms);
                uploads.Add(ms.ToArray());
                Assert.Equal("up-token", request.Headers["Upload_Token"]);
                return LocalHttpServer.Text(200, "{\"packId\":\"pack-1\"}");
            }
            return LocalHttpServer.Text(200, "{}");
        };
        var logDir = LogHelper.GetLogDir();
        Directory.CreateDirectory(logDir);
        File.WriteAllText(Path.Combine(logDir, "wallpaper_test.log"), "log line");

        // The window runs from one hour before to one hour after now, so it covers the log file
        // written just above.
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var push = "{\"op\":\"upload_log\",\"data\":{\"user_id\":\"u1\",\"start_time\":" + (now - 3600) +
                   ",\"end_time\":" + (now + 3600) + ",\"token\":\"up-token\",\"url\":\"" + server.BaseUrl + "upload\"}}";
        // The run ends after two client messages, held until a request path starting with
        // /Uploaded has reached the server.
        await RunPushAsync(push, messages => messages.Count >= 2, () =>
        {
            lock (server.Requests) return server.Requests.Any(r => r.StartsWith("/Uploaded"));
        });

        var zip = Assert.Single(uploads);
        // A zip archive starts with the bytes 'P' 'K', so the upload is checked to be a zip.
        Assert.Equal((byte)'P', zip[0]);
        Assert.Equal((byte)'K', zip[1]);
        Assert.Contains(server.Requests, r => r.StartsWith("/Uploaded"));
    }
}
