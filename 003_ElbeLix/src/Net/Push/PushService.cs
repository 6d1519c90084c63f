/*
 * Keeps one WebSocket connection to the push server for a logged-in user or a visitor. The public
 * ConnectAsync builds the auth request, and the private overload connects, sends it, starts
 * PushNotificationService and reads until the socket closes. Each complete text message is split
 * into op and data JSON and passed to OpMessageHandler. Failures other than cancellation reconnect
 * after a delay that grows by one second per attempt. _webSocket is set only between
 * authentication and close, so Send works only then, and Cancel stops the loop through the shared
 * token source.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.App;
using Common.UI.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace ElbeLix.Net.Push;

public class ResultPushData
{
    [JsonProperty(PropertyName = "debug")]
    public bool Debug;

    [JsonProperty(PropertyName = "req_op")]
    public string ReqOp;
}

public class PushService
{
    /// <summary>
    /// Called on the receive loop with the op string and the data JSON text; if it throws, the
    /// exception is logged and reading goes on.
    /// </summary>
    public Action<string, string> OpMessageHandler;

    CancellationTokenSource _cancellationTokenSource;
    private ClientWebSocket _webSocket;

    public void Cancel()
    {
        // Signals the token that the connect and receive calls were given. The field is cleared so
        // the next ConnectAsync creates a new source.
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource = null;
    }

    public async Task ConnectAsync()
    {
        Log.Debug($"PushService ConnectAsync");
        var iUserTokenReader = App.GetService<Common.Interface.IUserTokenReader, UserTokenReaderImpl>();
        // Does nothing without a login or a visitor session; when both hold, the login identity is
        // used and is_visitor is false.
        if (iUserTokenReader.IsLogin() || iUserTokenReader.IsVisitor())
        {
            if (_cancellationTokenSource == null)
            {
                _cancellationTokenSource = new CancellationTokenSource();
            }
            // Starts at attempt 1 and returns only when the connection loop ends without
            // scheduling another retry.
            await ConnectAsync(1, AppEnviroments.LogicPush,
                new AuthRequest(
                    iUserTokenReader.IsLogin() ? iUserTokenReader.GetUserId() : iUserTokenReader.GetVisitorId(),
                    iUserTokenReader.IsLogin() ? iUserTokenReader.GetToken() : iUserTokenReader.GetVisitorToken(),
                    iUserTokenReader.GetDeviceId(),
                    !iUserTokenReader.IsLogin()), _cancellationTokenSource.Token);
        }
        Log.Debug($"PushService ConnectAsync over");
    }

    void HandlePushMessage(string message)
    {
        try
        {
            var pdata = JObject.Parse(message);
            var op = pdata.Value<string>("op");
            // JToken.ToString indents the text: {"op":"x","data":{"a":1}} gives op "x" and a
            // multi-line {"a": 1}; a missing data key gives "{}".
            var sdata = pdata["data"]?.ToString() ?? "{}";
            OpMessageHandler(op, sdata);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "PushService got one invalid message");
        }
    }

    async Task ConnectAsync(int retry, string url, AuthRequest request, CancellationToken cancellationToken)
    {
        // Decides whether to reconnect after cleanup. It stays false when the receive loop ends
        // without an exception, so a normal close by the server is not retried.
        bool flag = false;
        using (var webSocket = new ClientWebSocket())
        {
            try
            {
                try
                {
                    await webSocket.ConnectAsync(new Uri(url), cancellationToken);
                    await SendAsync(webSocket, request, cancellationToken);
                    // Set only after the auth message is sent, so Send cannot write ahead of
                    // authentication.
                    _webSocket = webSocket;
                    App.GetService<PushNotificationService>().Start();
                    // A successful connect resets the backoff, so a later drop starts again at one
                    // second.
                    retry = 1;
                    await ReceiveMessages(webSocket, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    flag = false;
                    Log.Information("PushService is cancelled");
                }
                catch (Exception ex1)
                {
                    // Retries while retry is below 30: attempt 29 fails, waits 29 s and makes
                    // attempt 30; if that one fails too, reconnecting stops.
                    flag = retry < 30;
                    Log.Error("PushService throw one exception\n{Exception}", ex1);
                }
            }
            finally
            {
                await CloseAsync(webSocket);
                Log.Debug($"PushService closed");
            }
            // Cleared after close, so Send is a no-op until the next connection is up.
            _webSocket = null;
            if (flag)
            {
                // Linear backoff: after attempt 3 fails, it waits 3000 ms before attempt 4.
                long rsec = 1000 * retry;
                Log.Debug($"PushService retry after {rsec} milliseconds");
                await Task.Delay(TimeSpan.FromMilliseconds(rsec));
                await ConnectAsync(retry + 1, url, request, cancellationToken);
            }
        }
    }

    public async Task Send(AbstractMessage message)
    {
        if (_webSocket != null)
        {
            await SendAsync(_webSocket, message, _cancellationTokenSource.Token);
        }
    }

    async Task ReceiveMessages(ClientWebSocket webSocket, CancellationToken cancellationToken)
    {
        string message = string.Empty;
        var receiveBuffer = new byte[1024];
        var decoder = Encoding.UTF8.GetDecoder();
        while (webSocket.State == WebSocketState.Open)
        {
            // Each read fills at most the 1024-byte buffer, and result.Count tells how many bytes
            // arrived.
            WebSocketReceiveResult result = await webSocket.ReceiveAsync(new ArraySegment<byte>(receiveBuffer), cancellationToken);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                Log.Information($"PushService got close command");
                await CloseAsync(webSocket);
                // CloseAsync aborts the socket, so the state is no longer Open and the loop exits.
                continue;
            }

            // Frames are appended until EndOfMessage; the decoder keeps a UTF-8 character split
            // across two 1024-byte reads until its remaining bytes arrive.
            var chars = new char[decoder.GetCharCount(receiveBuffer, 0, result.Count, result.EndOfMessage)];
            decoder.GetChars(receiveBuffer, 0, result.Count, chars, 0, result.EndOfMessage);
            message += new string(chars);
            // For example, a 2500-byte message arrives as reads of 1024, 1024 and 452 bytes, and
            // only the last one has EndOfMessage set.
            if (result.EndOfMessage)
            {
                Log.Information($"PushService new Message: " + message);
                HandlePushMessage(message);
                message = string.Empty;
            }
        }
    }

    async Task SendAsync(ClientWebSocket webSocket, AbstractMessage message, CancellationToken cancellationToken)
    {
        await SendAsync(webSocket, message.ToString(), cancellationToken);
    }


    async Task SendAsync(ClientWebSocket webSocket, string message, CancellationToken cancellationToken)
    {
        // Length counts chars, not the UTF-8 bytes that are actually sent.
        Log.Debug($"WSPush Send: {webSocket.State} {message.Length}");
        // When the socket isn't open, nothing is sent and the caller is not told.
        if (webSocket.State == WebSocketState.Open)
        {
            // The whole message goes out as one text frame with endOfMessage set.
            await webSocket.SendAsync(CreateBuff(message), WebSocketMessageType.Text, true, cancellationToken);
        }
    }

    async Task CloseAsync(ClientWebSocket webSocket)
    {
        if (webSocket.State == WebSocketState.Open)
        {
            // Passes CancellationToken.None so the close handshake still runs after the shared
            // token has been cancelled.
            await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, cancellationToken: CancellationToken.None);
        }

        //不要删除abort操作，有时receiveAsync会一直阻塞，导致程序不退出
        webSocket.Abort();
    }

    ArraySegment<byte> CreateBuff(byte[] buffer)
    {
        return new ArraySegment<byte>(buffer);
    }

    ArraySegment<byte> CreateBuff(string str)
    {
        // Encodes as UTF-8 to match the Text frame type used by the send.
        return CreateBuff(Encoding.UTF8.GetBytes(str));
    }
}
