/*
 * Keeps a logged-in WebSocket connection to the push server and passes each incoming message to
 * OpMessageHandler. ConnectCommand, generated from ConnectAsync, or ConnectTestCommand checks
 * login and calls ConnectToServerAsync. That method connects, sends an AuthRequest with the user
 * id and token, then reads until the socket leaves the Open state. Failures other than
 * cancellation reconnect after a growing delay, and DisConnectAsync cancels the command's token to
 * end the loop.
 */
using CommunityToolkit.Mvvm.Input;
using Common.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PrideNo.Helpers;
using System.Net.Http;

namespace PrideNo.Net.Push;

public partial class PushService
{
    /// <summary>
    /// Receives the op string and the data as JSON text; it must be assigned before messages
    /// arrive, or each message only logs an error.
    /// </summary>
    public Action<string, string> OpMessageHandler = null;

    public PushService()
    {
        ConnectTestCommand = new AsyncRelayCommand(ConnectTestAsync, CanConnectTest);
    }

    /// <summary>
    /// Command for testing the connection
    /// </summary>
    public AsyncRelayCommand ConnectTestCommand { get; }

    private async Task ConnectTestAsync(CancellationToken ct)
    {
        Log.Debug($"Connect to Push");
        if (LoginHelper.IsLogin())
        {
            await ConnectToServerAsync(1, AppEnviroments.LogicPush, LoginHelper.getUserId(), LoginHelper.getLoginToken(), ct);
        }
        // Reached after the connection ends, and also when no user is logged in.
        Console.WriteLine($"ConnectTest success");
    }

    private bool CanConnectTest()
    {
        // Keeps the test command disabled while a run is still going.
        return !ConnectTestCommand.IsRunning;
    }

    private void OnReceiveMsg(string msg)
    {
        try
        {
            var jsonObject = JObject.Parse(msg);

            var opValue = jsonObject.Value<string>("op");
            // A missing op gives null, while a missing data field throws; either exception is
            // logged here instead of ending the receive loop.
            var dataValue = jsonObject["data"].ToString();

            OpMessageHandler(opValue, dataValue);
        }
        catch (Exception ex)
        {
            Log.Error(ex, nameof(OnReceiveMsg));
        }
    }

    /// <summary>
    /// Command for establishing a connection with automatic reconnection.
    /// </summary>
    [RelayCommand]
    private async Task ConnectAsync(CancellationToken ct)
    {
        Log.Debug($"Connect to Push");
        if (LoginHelper.IsLogin())
        {
            await ConnectToServerAsync(1, AppEnviroments.LogicPush, LoginHelper.getUserId(), LoginHelper.getLoginToken(), ct);
        }
        Log.Debug($"Connect Closed");
    }

    /// <summary>
    /// Ends the connection that ConnectCommand keeps open: cancelling it stops the receive loop.
    /// </summary>
    public Task DisConnectAsync()
    {
        // Works because ConnectAsync takes a CancellationToken, so the generated command holds a
        // token it can cancel.
        ConnectCommand.Cancel();
        return Task.CompletedTask;
    }
    
    #region private

    private async Task ConnectToServerAsync(int reTryCount, string url, string uid, string token, CancellationToken ct = default)
    {
        var shouldRetry = false;
        using var client = new ClientWebSocket();

        try
        {
            // Connect to the WebSocket server
            await client.ConnectAsync(new Uri(url), ct);

            // Authenticate
            await SendMessageAsync(client, new AuthRequest(uid, token), ct);
            // Resetting after a successful auth send means a later drop waits only 1000 ms before
            // the first reconnect.
            reTryCount = 1;

            // Start listening for messages
            await ReceiveMessagesAsync(client, ct);
        }
        catch (TaskCanceledException taskCanceledException)
        {
            _ = taskCanceledException;
            Log.Information($"PushConnect Cancel Connected");
            await CloseWebSocketConnectionAsync(client);
        }
        catch (WebSocketException)
        {
            // At a count of 30 retrying stops, so an unbroken run of failures gives 30 attempts,
            // 29 of them retries.
            shouldRetry = reTryCount < 30;
        }
        catch (IOException)
        {
            shouldRetry = reTryCount < 30;
        }
        catch (Exception)
        {
            shouldRetry = reTryCount < 30;
        }
        finally
        {
            await CloseWebSocketConnectionAsync(client);
            Log.Debug($"PushConnect End Connected");
        }

        // If authentication failed or connection closed unexpectedly, try to reconnect
        if (shouldRetry)
        {
            // The wait grows one second per attempt: a failure on attempt 3 waits 3000 ms, the
            // last retry waits 29000 ms.
            long dur = 1000 * reTryCount;
            Log.Debug($"Wait {dur}ms for Reconnecting");
            // A cancel during the wait ends it, and the next connect then sees the cancelled token.
            await Task.Delay(TimeSpan.FromMilliseconds(dur), ct).ContinueWith(_ => { });
            await ConnectToServerAsync(reTryCount + 1, url, uid, token, ct);
        }
    }

    private async Task ReceiveMessagesAsync(ClientWebSocket ws, CancellationToken ct)
    {
        var receivedMessage = string.Empty;
        var buffer = new byte[1024];
        var decoder = Encoding.UTF8.GetDecoder();
        while (ws.State == WebSocketState.Open)
        {
            var result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), ct);

            if (result.MessageType == WebSocketMessageType.Close)
            {
                Log.Information("Closing the WebSocket...");
                await CloseWebSocketConnectionAsync(ws);
                // Closing takes the socket out of Open, so continue leaves through the while check
                // instead of reading again.
                continue;
            }

            // The decoder keeps a character cut by the end of a read for the next read.
            var chars = new char[decoder.GetCharCount(buffer, 0, result.Count)];
            receivedMessage += new string(chars, 0, decoder.GetChars(buffer, 0, result.Count, chars, 0));

            // A message larger than the 1024-byte buffer spans several reads, for example 2500
            // bytes as 1024, 1024 and 452, joined here until the final one.
            if (result.EndOfMessage)
            {
                Log.Information("Received: " + receivedMessage);
                OnReceiveMsg(receivedMessage);

                // Clear the collected text for the next message
                receivedMessage = string.Empty;
            }
        }
    }

    private async Task SendMessageAsync(ClientWebSocket ws, AbstractMessage msg, CancellationToken ct)
    {
        await SendMessageAsync(ws, msg.ToString(), ct);
    }

    private async Task SendMessageAsync(ClientWebSocket ws, string message, CancellationToken ct)
    {
        var devMsg = $"WebSocket State: {ws.State} to Send: {message}";
        Log.Debug(devMsg);
        // When the socket is not Open, the message is dropped without an error.
        if (ws.State == WebSocketState.Open)
        {
            await ws.SendAsync(StringToByteArray(message), WebSocketMessageType.Text, true, ct);
        }
    }

    private async Task CloseWebSocketConnectionAsync(ClientWebSocket ws)
    {
        if (ws.State == WebSocketState.Open)
        {
            // CancellationToken.None lets the close handshake run even when the caller's token is
            // already cancelled.
            await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
        }
        // Abort runs whether or not the handshake ran, leaving the socket in the Aborted state.
        ws.Abort();
    }

    private ArraySegment<byte> StringToByteArray(byte[] arr)
    {
        return new ArraySegment<byte>(arr);
    }

    private ArraySegment<byte> StringToByteArray(string str)
    {
        return StringToByteArray(Encoding.UTF8.GetBytes(str));
    }

    #endregion
}
