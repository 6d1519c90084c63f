using System.Net;
using System.Net.WebSockets;
using Client.Tests.Common;
using global::Common.App;
using global::Common.Models;
using Newtonsoft.Json;
using PrideNo.Gui.ViewModels;
using PrideNo.Net.Push;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// The one local server (127.0.0.1) the PrideNo tests point the UI process's API and push hosts
/// at. App's EngineClient is a singleton built on AppEnviroments.LogicApi when first resolved, so
/// this must be started before the first App.GetService call that reaches EngineClient (call
/// <see cref="Use"/> first). Each test sets the answers it needs; unset requests get 200 "{}".
/// The server stops by itself after five minutes.
/// </summary>
internal static class PrideNoServer
{
    private static readonly Lazy<LocalHttpServer> Server = new(Start);

    public static readonly Func<HttpListenerRequest, (int Status, byte[] Body)> Default = _ => LocalHttpServer.Text(200, "{}");

    public static Func<HttpListenerRequest, (int Status, byte[] Body)> Handler { get; set; } = Default;

    /// <summary>Holds a push connection open until the client closes it (at most 30 s).</summary>
    public static readonly Func<WebSocket, Task> IdlePush = async ws =>
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        try
        {
            await ReceiveUntilClosedAsync(ws, timeout.Token);
        }
        catch (Exception)
        {
        }
    };

    /// <summary>
    /// Reads until the client closes, and answers its close as a push server does: the client's close waits for that
    /// answer (a connection cancelled before its auth was sent is closed that way).
    /// </summary>
    public static async Task ReceiveUntilClosedAsync(WebSocket ws, CancellationToken token)
    {
        var buffer = new byte[4096];
        while (ws.State == WebSocketState.Open)
        {
            if ((await ws.ReceiveAsync(buffer, token)).MessageType == WebSocketMessageType.Close)
            {
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }
        }
    }

    public static Func<WebSocket, Task> WebSocketHandler { get; set; } = IdlePush;

    private static LocalHttpServer Start()
    {
        var server = new LocalHttpServer(request => Handler(request), ws => WebSocketHandler(ws), TimeSpan.FromMinutes(5));
        return server;
    }

    /// <summary>
    /// Starts the server and (again, if another part's tests pointed them elsewhere meanwhile)
    /// points the environment settings at it.
    /// </summary>
    public static LocalHttpServer Use()
    {
        var server = Server.Value;
        var api = "http://127.0.0.1:" + server.Port;
        if (AppEnviroments.LogicApi != api)
        {
            EnvironmentFile.Write(JsonConvert.SerializeObject(new
            {
                SelectedEnv = "Custom",
                CustomLogicApi = api,
                CustomLogicPush = "ws://127.0.0.1:" + server.Port + "/push"
            }));
        }
        return server;
    }

    public static int Count(string pathEnd)
    {
        var server = Server.Value;
        lock (server.Requests) return server.Requests.Count(r => r.Split('?')[0].EndsWith(pathEnd));
    }

    /// <summary>
    /// Signs in the way the login page does (UserViewModel.SaveTokenInfo: stores the token, opens
    /// the push connection, fetches the profile). Unless asked to keep it, the push connection is
    /// cancelled again.
    /// </summary>
    public static async Task SignInAsync(string userId, string token, bool keepPush = false)
    {
        Use();
        await UiApp.GetService<UserViewModel>().SaveTokenInfoCommand
            .ExecuteAsync(new TokenInfoResp { UserId = userId, Token = token });
        if (!keepPush)
        {
            UiApp.GetService<PushService>().ConnectCommand.Cancel();
        }
    }

    /// <summary>Signs out again (UserViewModel.Logout), so later tests start signed out.</summary>
    public static void SignOut() => global::PrideNo.Helpers.LoginHelper.Logout();
}
