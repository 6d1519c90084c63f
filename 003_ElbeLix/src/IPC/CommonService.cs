/*
 * Serves calls from another process by routing them into this app's services. JSON events from the
 * front end are rebuilt as typed objects and posted on the internal event bus, and upgrade checks
 * and cancels are passed to the upgrade services. Plugin upgrade progress is relayed back through
 * this object's own event. The newest installed launcher version above a given number is found and
 * announced to the UI over RPC.
 */
using System.Diagnostics;
using Common;
using Common.Extensions;
using Common.Helpers;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.Utils;
using ElbeLix;
using ElbeLix.Services;
using Newtonsoft.Json.Linq;
using Serilog;
using WallpaperRender;

namespace IPC
{
    using App = ElbeLix.App;

    internal class CommonService: IGarneVioCommonService
    {
        public async Task UIProcessStart()
        {
            // Opens an RPC client to the UI on the pipe named in the launch arguments; the
            // connected client is awaited but not used.
            var uiRpc = App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(Args.Args.ServerPipeName);
            var result = await uiRpc;
        }

        public Task ForwardToInnerEventBus(string type, object e)
        {
            // Payloads that are not a JObject are skipped and the call still completes.
            if (e is JObject obj)
            {
                var start = TimeUtils.TimeStamp();

                // 寻找所有已经加载的程序集
                var ts = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(x => x.GetType(type))
                    .FirstOrDefault(x => x != null);
                // The type name is tried against every loaded assembly and the first match wins,
                // so it must be a name GetType can resolve; if nothing matches, the event is
                // logged and dropped.
                if (ts == null)
                {
                    Log.Information($"找不到前端传递过来的类型{type}");
                    return Task.CompletedTask;
                }

                // Deserializes the JSON into the resolved runtime type before posting it to the
                // event bus.
                var token = obj.ToObject(ts);
                App.GetService<EventBusService>().PostEvent(token, false);
                Log.Information($"{{Launcher}} 外部进程通信接收到前端事件传递{type}, " +
                                $"耗时: {TimeUtils.TimeStamp() - start}");
            }
            return Task.CompletedTask;
        }

        public Task CheckUpgrade()
        {
            App.GetService<UpgradeService>().CheckUpgrade();
            return Task.CompletedTask;
        }

        public async Task<CheckPluginUpgradeResp> CheckPluginUpgrade(PluginInformation info)
        {
            var service = App.GetService<PluginsUpgradeService>();
            // Removing the handler before adding it keeps a single subscription however often this
            // is called, so each progress report is forwarded once.
            service.PluginUpgradeInfomationChanged -= PluginsUpgradeServiceOnPluginUpgradeProgressChanged;
            service.PluginUpgradeInfomationChanged += PluginsUpgradeServiceOnPluginUpgradeProgressChanged;
            var result = await service.CheckPluginUpgrade(info);

            return new CheckPluginUpgradeResp()
            {
                Result = result.Item1,
                ErrorMsg = result.Item2
            };
        }

        public Task CancelPluginsUpgrade()
        {
            App.GetService<PluginsUpgradeService>().Cancel();
            return Task.CompletedTask;
        }

        public event EventHandler<PluginUpgradeInformation>? PluginUpgradeProgressChanged;

        private void PluginsUpgradeServiceOnPluginUpgradeProgressChanged(object? sender, PluginUpgradeInformation e)
        {
            PluginUpgradeProgressChanged?.Invoke(this, e);
        }
        
        public async Task<int> ProcId()
        {
            var id = Process.GetCurrentProcess().Id;
            return id;
        }

        public async Task CheckLatestVersion(int versionNumber)
        {
            try
            {
                var vs = LauncherRepository.LauncherVersions();
                // Sorting ascending and then dropping versions at or below the given number leaves
                // only newer ones: [5, 3, 8] with 4 becomes [5, 8].
                vs.Sort();
                vs.RemoveAll(x => x <= versionNumber);

                Log.Information("[Launcher]已安装Launcher版本队列:{Versions}", vs.JsonStringify());
                
                int target = -1;
                // The last existing entry in ascending order wins, so target is the highest
                // version that exists; with [5, 8] and 8 missing, target is 5.
                for (var i = 0; i < vs.Count; i++)
                {
                    if (LauncherHelper.VersionExists(vs[i]))
                    {
                        target = vs[i];
                    }
                }
                if (target < 0)
                {
                    Log.Information("当前无已安装的有效启动器版本: {Versions}", vs.JsonStringify());
                    return;
                }
            
                var information = LauncherRepository.VersionInformation(target);
                var uiRpc = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(Args.Args.ServerPipeName);
                // If no UI connection is returned, no upgrade notice is sent.
                if (uiRpc != null)
                {
                    var info = new UpgradeInformation()
                    {
                        VersionCode = information.VersionNumber,
                        VersionName = information.VersionName,
                        VersionDescription = information.VersionTips,
                    };
                    await uiRpc.SilentUpgradeReady(info);
                }
            }
            catch (Exception e)
            {
                // Any failure in the check is logged and not rethrown, so the caller's task
                // completes normally.
                Log.Error(e, $"在进行版本号检查的时候发生错误");
            }
        }
    }
}
