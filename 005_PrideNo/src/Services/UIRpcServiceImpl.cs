/*
 * Implements the UI-side RPC service that another process calls into, and turns each call into
 * work on the UI thread: wallpaper property readiness, upgrade prompts, navigation, window
 * activation, exit, login reset, dialogs and toasts. Most methods queue a closure with
 * ThreadPoolUtils.RunInUiThread and return a finished task at once, so the caller does not wait
 * for the UI work. Incoming JSON events and carousel notifications become typed events posted on
 * the in-process EventBusService. The instance also subscribes to that bus, so it can relay token
 * changes through TokenChanged and react to RPC client disconnects.
 */
using Common;
using Common.Helpers;
using Common.Models;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Rpc.RpcErrors;
using Common.Services;
using Common.UI.Events;
using Common.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Rpc;
using PrideNo.Utils;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;

namespace PrideNo.Services
{
    public class UIRpcServiceImpl : IUIRpcService
    {
        /// <summary>
        /// Raised with the current login info each time the bus delivers a TokenInfoChangedEvent;
        /// the argument is null when nobody is logged in.
        /// </summary>
        public event EventHandler<UserLoginInfo> TokenChanged;

        public UIRpcServiceImpl()
        {
            // Registering here is what lets the OnEvent overloads below receive bus events; the
            // finalizer unregisters the same instance.
            App.GetService<EventBusService>().Register(this);
        }
        ~UIRpcServiceImpl()
        {
            Log.Information("UIRpcServiceImpl is being destructed!");
            App.GetService<EventBusService>().Unregister(this);
        }

        /// <summary>
        /// Returns null rather than an empty object when logged out, so callers must check for
        /// null. The method contains no await and completes synchronously.
        /// </summary>
        public async Task<UserLoginInfo> GetUserLoginInfo()
        {
            if (!LoginHelper.IsLogin())
                return null;

            return new UserLoginInfo
            {
                UserId = LoginHelper.getUserId(),
                Token = LoginHelper.getLoginToken()
            };
        }

        /// <summary>
        /// Being async void, an exception thrown by a TokenChanged subscriber does not reach the
        /// code that posted the bus event.
        /// </summary>
        public async void OnEvent(TokenInfoChangedEvent param)
        {
            // Copying the delegate to a local means a subscriber removed between the check and the
            // call cannot cause a null invocation.
            EventHandler<UserLoginInfo> handler = TokenChanged;
            if (handler != null)
            {
                var loginInfo = await GetUserLoginInfo();
                handler(this, loginInfo);
            }
        }
        public async void OnEvent(RpcClientDisconnectEvent param)
        {
            ThreadPoolUtils.RunInUiThread(() =>
            {
                // Only a disconnect of the client named "evsaria-wallpaper" matters here;
                // WallpaperProcessStart connects under the same name. Disconnects of any other
                // client are ignored.
                if (param.Name == "evsaria-wallpaper")
                {
                    WallpaperPropertyHelper.DisconnectAll();
                }
            });
        }

        /// <summary>
        /// 准备就绪，可以获取属性值
        /// </summary>
        /// <returns></returns>
        public async Task UserPropertiesDataReady(string window, string pkg, string id)
        {
            // The thread name is logged before the hop to the UI thread, so it records the thread
            // that delivered the RPC call.
            Serilog.Log.Information("WALLPAPER_PROPERTY: 属性数据准备完毕 {Id}，时间戳{TimeStamp}，线程{ThreadName}", id, TimeUtils.TimeStamp(), Thread.CurrentThread.Name);
            ThreadPoolUtils.RunInUiThread(() =>
            {
                // Data readiness is set against the window argument; UserPropertiesUiReady sets
                // the matching UI flag for the same window.
                WallpaperPropertyHelper.SetDataReady(window);
            });
        }

        /// <summary>
        /// 通知UI界面接收准备
        /// </summary>
        /// <returns></returns>
        public async Task UserPropertiesUiReady(string window, string pkg, string id)
        {
            Serilog.Log.Information("WALLPAPER_PROPERTY: UI界面准备完毕 {Id}，时间戳{TimeStamp}，线程{ThreadName}", id, TimeUtils.TimeStamp(), Thread.CurrentThread.Name);
            ThreadPoolUtils.RunInUiThread(() =>
            {
                Serilog.Log.Information("WALLPAPER_PROPERTY: UI界面注册监听完毕，可以执行脚本了" + id);
                WallpaperPropertyHelper.SetUIReady(window);
                // The wallpaper id is reported as ready only while that service reports IsRunning;
                // otherwise only the window flag is set.
                if (App.GetService<ReviewService>().IsRunning)
                {
                    App.GetService<ReviewService>().SetSceneWallpaperReady(id);
                }
            });
        }

        public Task SilentUpgradeReady(UpgradeInformation info)
        {

            Serilog.Log.Information("有静默升级任务，现在触发执行");

            ThreadPoolUtils.RunInUiThread(() =>
            {
                Serilog.Log.Information("显示静默升级提示");
                var mainUpgradeViewModel = App.GetService<MainUpgradeViewModel>();
                // The view model keeps info so the prompt can act on it later. IsNormalUpgrade is
                // false to mark this upgrade as silent rather than normal.
                mainUpgradeViewModel.SilentVersionInfo = info;
                // Example: a VersionName of "2.1" produces a tip containing 【2.1】.
                mainUpgradeViewModel.UpgradeTips = "ElbeLix有新版本" + "【" + info.VersionName + "】" + "，可以升级啦";
                mainUpgradeViewModel.UpgradeReady = true;
                mainUpgradeViewModel.IsNormalUpgrade = false;
            });

            return Task.CompletedTask;
        }
        public Task PluginSilentUpgradeReady(PluginUpgradeInformation info)
        {
            Serilog.Log.Information("有组件【{PluginName}】有新版本,可升级啦", info.PluginInfo.PluginName);

            ThreadPoolUtils.RunInUiThread(() =>
            {
                Serilog.Log.Information("显示组件升级提示");
                var mainUpgradeViewModel = App.GetService<MainUpgradeViewModel>();
                mainUpgradeViewModel.PluginVersionInfo = info;
                mainUpgradeViewModel.PluginUpgradeReady = true;
                // The version in the tip comes from info.PluginInfo.LatestVersion(), not from a
                // field on info itself.
                mainUpgradeViewModel.PluginUpgradeTips = "组件【" + info.PluginInfo.PluginDisplayName + "】" + "有新版本" + "【" + info.PluginInfo.LatestVersion().VersionInfo.VersionName + "】" + "，可以升级啦";

                // 在配置菜单的时候，配置刷新一下
                App.GetService<PluginsManageService>().UpdatePluginsInfo();
                // This is posted after UpdatePluginsInfo, so subscribers to
                // PluginVersionInfoChangedEvent see the refreshed plugin data.
                App.GetService<EventBusService>().PostEvent(new PluginVersionInfoChangedEvent(), false);
            });

            return Task.CompletedTask;
        }
        public async Task WallpaperProcessStart()
        {
            // Each step is awaited before the next begins: connect the RPC client, create the
            // WallpaperService client, then start process monitoring.
            await App.GetService<RpcClientPool>().ConnectToAsync<IGarneVioCommonService>("evsaria-wallpaper"); // 连接壁纸进程的rpc服务器端
            await App.GetService<WallpaperServiceClient>().GetClient(); // 预加载WallpaperService客户端
            App.GetService<ProcessMonitorService>().InitWallpaperProcess();// 壁纸引擎进程
        }


        /// <summary>
        /// Events arrive as a type name plus a payload; only JObject payloads are handled, and
        /// anything else is dropped without a log entry.
        /// </summary>
        public Task ForwardToInnerEventBus(string type, object e)
        {
            if (e is JObject eventJ)
            {
                // The difference between this TimeStamp and the one read after posting is logged
                // as the time spent resolving, converting and posting.
                var sw = TimeUtils.TimeStamp();
                // Assembly.GetType returns null when the assembly lacks the type, so this scans
                // every loaded assembly and takes the first that defines the full name.
                var eventType = AppDomain.CurrentDomain.GetAssemblies().Select(i => i.GetType(type)).FirstOrDefault(i => i != null);
                if(eventType == null)
                {
                    Log.Information("找不到事件类型: " + type);
                    return Task.CompletedTask;
                }
                // Json.NET deserializes the payload into the resolved runtime type before it is
                // posted like any local event.
                var eventObj = eventJ.ToObject(eventType);
                App.GetService<EventBusService>().PostEvent(eventObj, false);
                Log.Information($"接受到UI内部事件：{type}，发布内部事件总线耗时{TimeUtils.TimeStamp() - sw}ms");
            }

            return Task.CompletedTask;
        }

        public Task NavigateToPageByDeepLink(string link)
        {
            // Activation and navigation share one UI closure, so the window is brought forward
            // before the route changes.
            ThreadPoolUtils.RunInUiThread(() =>
            {
                App.GetService<MainWindow>().ActivateMainWindow();
                App.GetService<MainRouterService>().NavigateTo(link);
            });
            return Task.CompletedTask;
        }


        /// <summary>
        /// 激活主窗口
        /// </summary>
        /// <returns></returns>
        public Task ActivateMainWindow()
        {
            ThreadPoolUtils.RunInUiThread(() =>
            {
                App.GetService<MainWindow>().ActivateMainWindow();
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        /// <returns></returns>
        public Task ExitApplication()
        {
            ThreadPoolUtils.RunInUiThread(() =>
            {
                Log.Information("UIRpcServiceImpl: 收到核心服务器退出指令");
                App.ExitApplication();
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// 发生错误的事件通知
        /// </summary>
        /// <param name="errCode"></param>
        /// <returns></returns>
        public Task ErrorNotification(RpcErrorCode errCode)
        {
            // Every error code is handled the same way: a logged-in user is logged out and the
            // login check starts again. Nothing happens when nobody is logged in.
            ThreadPoolUtils.RunInUiThread(() =>
            {
                if (LoginHelper.IsLogin())
                {
                    LoginHelper.Logout();
                    LoginHelper.CheckAndTriggerLogin(null, null);
                }
            });
            return Task.CompletedTask;
        }


        /// <summary>
        /// 显示电池弹框
        /// </summary>
        /// <returns></returns>
        public Task ShowBatteryDialog()
        {
            ThreadPoolUtils.RunInUiThread(async () =>
            {
                var mainWindow = App.GetService<MainWindow>();
                // Waiting on UiReady holds a request that arrives during startup until the main
                // window is ready; the RPC call has already returned by then.
                await mainWindow.UiReady();
                Log.Information("显示电池弹框指令已经马上执行");
                WallpaperSetHelper.ShowBatteryDialog();
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// 通知传送壁纸变更消息到UI进程
        /// </summary>
        /// <param name="ev"></param>
        /// <returns></returns>
        public Task NotifyWallpaperCarousel(NotifyWallpaperCarouselEvent ev)
        {
            // Uses the idle variant of the UI-thread dispatch rather than RunInUiThread.
            ThreadPoolUtils.RunInUiThreadIdle(() =>
            {
                Log.Information("从轮播服务收到事件:{e},args:{args}", ev.ToString(), ev.Event, ev.EventArgs?.ToString());

                switch (ev.Event)
                {
                    case "SYSTEM_STARTED":
                        // Re-reads the carousel state from the registry, with 0 as the SafeInt
                        // fallback, and broadcasts it so listeners sync on startup.
                        var status = RegistryHelper.GetCarouselRegistryValue(RegConstants.REGISTRY_NAME_CAROUSEL_CARDINAL).SafeInt(0);
                        App.GetService<EventBusService>().PostEvent(new CarouselStatusChangedEvent { Status = status }, false);
                        Log.Debug("轮播壁纸状态同步完成");

                        break;

                    case "WALLPAPER_STATUS_CHANGED":
                        // Both wallpaperId and status are required, while lastWallpaperId is
                        // optional.
                        if (ev != null && ev.EventArgs != null && ev.EventArgs.ContainsKey("wallpaperId") && ev.EventArgs.ContainsKey("status"))
                        {
                            try
                            {
                                // Convert.ToInt32 throws on a non-numeric status, which the catch
                                // below logs. Example: "2" becomes (CarouselWallpaperStatus)2; the
                                // cast does no range check.
                                var status2 = Convert.ToInt32(ev.EventArgs["status"]);
                                var wallpaperChangedEvent = new CarouselWallpaperStatusChangedEvent
                                {
                                    WallpaperId = ev.EventArgs["wallpaperId"].SafeString(null),
                                    Status = (CarouselWallpaperStatus)status2
                                };

                                if (ev.EventArgs.ContainsKey("lastWallpaperId"))
                                {
                                    wallpaperChangedEvent.LastWallpaperId = ev.EventArgs["lastWallpaperId"].SafeString(null);
                                }
                                App.GetService<EventBusService>().PostEvent(wallpaperChangedEvent, false);
                            }
                            catch (Exception e)
                            {
                                Log.Error("解析事件参数失败:{e}", e.ToString());
                            }

                            // This break is reached only on the complete-arguments path;
                            // incomplete arguments fall through to the warning.
                            break;
                        }

                        Log.Warning("事件参数不完整:{args}", ev?.EventArgs?.ToString());
                        break;

                    default:
                        Log.Information("未处理的事件:{Event}", ev.Event);
                        break;
                }

            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// 展示一个通用提示弹窗
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public Task ShowCommonToast(ApplyErrorLevel level, string message)
        {
            ThreadPoolUtils.RunInUiThread(async () =>
            {
                // The level and message go straight to ToastsHelper.ShowApplyError; nothing in the
                // closure awaits.
                ToastsHelper.ShowApplyError(message, level);
            });
            return Task.CompletedTask;
        }
    }
}
