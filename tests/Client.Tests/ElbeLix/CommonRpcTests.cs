using global::Common.Rpc;
using global::Common.Rpc.Interfaces;
using global::ElbeLix.Services;
using IPC;
using Newtonsoft.Json.Linq;
using Xunit;
using ElbeLixApp = global::ElbeLix.App;

namespace Client.Tests.ElbeLix;

public class PingEvent
{
    public string Text { get; set; }
}

public class PingListener
{
    public readonly TaskCompletionSource<string> Received = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public void OnEvent(PingEvent e)
    {
        Received.TrySetResult(e.Text);
    }
}

/// <summary>
/// The common RPC service (the second server BackgroundController starts) answering a client from
/// Common's RpcClientPool over its named pipe.
/// </summary>
[Collection("ElbeLix")]
public class CommonRpcTests
{
    private static async Task<IGarneVioCommonService> ConnectAsync(string pipe)
    {
        var pool = ElbeLixApp.GetService<RpcClientPool>();
        IGarneVioCommonService client = null;
        for (var i = 0; i < 50 && client == null; i++)
        {
            client = await pool.ConnectToAsync<IGarneVioCommonService>(pipe);
            if (client == null) await Task.Delay(100);
        }
        Assert.NotNull(client);
        return client;
    }

    [Fact]
    public async Task CommonServiceAnswersOverItsPipe()
    {
        lock (typeof(PushTests))
        {
            if (ElbeLixApp.Current == null) _ = new ElbeLixApp(0, null, () => { });
        }
        var pipe = "elbelix-tests-common-" + Guid.NewGuid().ToString("N");
        new StreamJsonRpcServer<CommonService>().StartRpcServer(pipe, new CommonService());
        var listener = new PingListener();
        var bus = ElbeLixApp.GetService<EventBusService>();
        bus.Register(listener);
        try
        {
            var client = await ConnectAsync(pipe);

            Assert.Equal(Environment.ProcessId, await client.ProcId());

            // A bus event from the UI arrives as JSON with its type name and is posted on this
            // process's bus.
            await client.ForwardToInnerEventBus(typeof(PingEvent).FullName, JObject.FromObject(new PingEvent { Text = "hello" }));
            Assert.Equal("hello", await listener.Received.Task.WaitAsync(TimeSpan.FromSeconds(10)));

            // With no UI process listening and no newer launcher installed, both calls complete
            // without effect.
            await client.UIProcessStart();
            await client.CheckLatestVersion(1);
        }
        finally
        {
            bus.Unregister(listener);
            StreamJsonRpcServer<CommonService>.StopRpcServer();
        }
    }
}
