/*
 * Hosts a named-pipe JSON-RPC server. StartRpcServer loops: it creates a new pipe instance, waits
 * for a client, hands the connected stream to HandleRpcServerClientAsync without awaiting it, and
 * then loops again. Each client therefore gets its own JsonRpc session over the same target
 * object. The cancellation source is static per closed generic type, so StopRpcServer ends the
 * accept loops of every StartRpcServer call on that T.
 */
using System.IO.Pipes;
using Serilog;
using StreamJsonRpc;

namespace Common.Rpc
{
    /// <summary>
    /// 管道rpc服务端，可以实现多个server
    /// </summary>
    public class StreamJsonRpcServer<T>
    {
        public static void StopRpcServer()
        {
            Log.Information("Stop rpc server");
            cts.Cancel();
        }

        private static CancellationTokenSource cts = new CancellationTokenSource();
        
        public async void StartRpcServer(string name, T server)
        {
            var connectionCount = 0;
            while (!cts.IsCancellationRequested)
            {
                Log.Information($"Starting rpc server for {name}");
                NamedPipeServerStream? serverStream = null;
                try
                {
                    // 直接在类中创建并管理管道
                    serverStream = new NamedPipeServerStream(name, PipeDirection.InOut, -1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    
                    // The -1 instance count lets a new listener open while earlier sessions still
                    // hold their pipes; cancellation makes this wait throw, which is logged below
                    // before the loop condition exits.
                    await serverStream.WaitForConnectionAsync(cts.Token);
                    _ = HandleRpcServerClientAsync(server, serverStream, ++connectionCount);
                }
                catch (Exception ex)
                {
                    // 发生错误时释放资源
                    serverStream?.Dispose();
                    Log.Error(ex, $"Error in rpc server for {name} and need to restart");
                }

                serverStream = null;
            }

            Log.Information($"Rpc server for {name} stopped");
        }

        private async Task HandleRpcServerClientAsync(T server, NamedPipeServerStream stream, int index)
        {
            // rpc的管道保持打开状态，可能会空占管道
            Log.Information($"开始处理第 {index} 个管道服务器客户端连接");
            // The using disposes the session once Completion ends, whether the client disconnected
            // or the session faulted.
            using var rpcServer = new JsonRpc(stream, stream);
            rpcServer.AddLocalRpcTarget(server,
                new JsonRpcTargetOptions { EventNameTransform = CommonMethodNameTransforms.CamelCase });
            rpcServer.StartListening();
            Log.Information($"第 {index} 个管道服务器客户端RPC服务已启动");
            await rpcServer.Completion;
            Log.Information($"第 {index} 个管道服务器客户端 RPC 会话已正常终止");
        }
    }
}
