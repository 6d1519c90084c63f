/*
 * Tracks whether the machine is online and raises NetworkChanged when that state flips. Three
 * sources update the shared _isOnline flag: a one-minute timer, OS address-change events and OS
 * availability events. The timer and address events run a full check through LogicSettingService.
 * Availability events take the OS value as given. NotifyNetworkChanged pauses the timer when
 * online and resumes it when offline, so polling runs only while disconnected. Separate static
 * helpers decide whether the active connection is wireless by matching the first IPv4 default
 * gateway found to an interface.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using ElbeLix.Services;
using Serilog;
using Timer = System.Threading.Timer;

namespace ElbeLix.Utils
{
    /// <summary>
    /// 网络状态管理器:主要用于检测用户当前网络状态
    /// <para>持续监听 + 事件监听 = 双重检测</para>
    /// <para>这个自动检测的状态在网络ip变更时事件触发时会存在问题：刚拔掉网线，但是自动宣布已断网</para>
    /// </summary>
    public class NetworkHelper
    {
        /// <summary>
        /// Single shared instance, built when the type initializes; the protected constructor means
        /// other code reaches it through Instance.
        /// </summary>
        private static readonly NetworkHelper _instance = new NetworkHelper();
        public event EventHandler<bool>? NetworkChanged;
        /// <summary>
        /// Fires CheckTimerCallback every 60000 ms (one minute) while offline and is paused once
        /// online; only the finalizer sets it to null.
        /// </summary>
        private Timer? _checkTimer;
        /// <summary>
        /// Last known state, shared by the timer, both event handlers and the startup check;
        /// starting at false means a first positive result from the timer or event path counts as a
        /// change and raises NetworkChanged.
        /// </summary>
        private bool _isOnline = false;
        /// <summary>
        /// A count of one lets only one event-triggered check run at a time.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        protected NetworkHelper()
        {
            // 每分钟检查一次
            _checkTimer = new Timer(CheckTimerCallback, null, 60000, 60000);
            // Both OS events stay subscribed for as long as the singleton lives.
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
            // The startup check is fire-and-forget; the constructor returns before it finishes.
            _ = CheckNetworkStatusAsync();
        }

        private async Task CheckNetworkStatusAsync()
        {
            bool isConnected = await App.GetService<LogicSettingService>().CheckNetworkAvailable();
            // Sets the state directly without raising NetworkChanged, so subscribers get no event
            // for the initial value.
            _isOnline = isConnected;
            Log.Information("定时网络状态检查完成:{_isOnline}", _isOnline);
            // Only an online result acts here; an offline result leaves the timer running as the
            // constructor set it up.
            if (_isOnline)
            {
                StopMonitoring(); // 停止定时任务
            }
        }

        private void StopMonitoring()
        {
            Log.Information("停止网络状态监控");
            if (_checkTimer == null)
            {
                return;
            }
            try
            {
                // Infinite due time and period suspend callbacks without disposing the timer, so
                // StartMonitoring can resume it later.
                _checkTimer.Change(Timeout.Infinite, Timeout.Infinite); // 暂停定时检查
            }
            catch (Exception ex)
            {
                Log.Error(ex, "停止网络状态监控");
            }
        }

        private void StartMonitoring()
        {
            Log.Information("启动网络状态监控");
            if (_checkTimer == null)
            {
                return;
            }
            try
            {
                // Resumes with a full 60 s delay before the first callback, not with an immediate
                // check.
                _checkTimer.Change(60000, 60000); // 恢复定时检查
            }
            catch (Exception ex)
            {
                Log.Error(ex, "启动网络状态监控");
            }
        }

        /// <summary>
        /// Must be async void to match the Timer callback signature; the try/catch keeps exceptions
        /// from escaping a method nobody awaits.
        /// </summary>
        private async void CheckTimerCallback(object? state)
        {
            try
            {
                Log.Information("开始执行定时网络状态检查，最大耗时10s");
                bool newStatus = await App.GetService<LogicSettingService>().CheckNetworkAvailable();
                // Only a difference from _isOnline raises the event; for example false→true stores
                // true and stops the timer through NotifyNetworkChanged.
                if (newStatus != _isOnline)
                {
                    Log.Warning("网络状态一致:{_isOnline}->{newstatus}", _isOnline, newStatus);
                    _isOnline = newStatus;
                    NotifyNetworkChanged(newStatus);
                }
                else
                {
                    Log.Information("网络状态一致:{_isOnline}=={newstatus}", _isOnline);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "检查网络状态失败");
            }
        }

        /// <summary>
        /// Address changes carry no online flag, so a full check is started without awaiting it.
        /// </summary>
        private void OnNetworkAddressChanged(object? sender, EventArgs e)
        {
            Log.Information("网络事件触发:开始检查网络状态");
            _ = CheckNetworkChangedAsync();
        }

        private async Task CheckNetworkChangedAsync()
        {
            // If a check already holds the semaphore, this event is dropped rather than queued, so
            // a burst of address events yields one check.
            if (_semaphore.CurrentCount <= 0)
            {
                return; // 已有检查正在进行
            }
            try
            {
                await _semaphore.WaitAsync();
                Log.Information("开始执行事件触发的网络状态检查，最大耗时10s");
                bool newStatus = await App.GetService<LogicSettingService>().CheckNetworkAvailable();
                if (newStatus != _isOnline)
                {
                    Log.Warning("事件检查:网络状态变化:{_isOnline}->{newstatus}", _isOnline, newStatus);
                    _isOnline = newStatus;
                    NotifyNetworkChanged(newStatus);
                }
                else
                {
                    Log.Information("事件检查:网络状态一致:{_isOnline}", _isOnline);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "检查网络状态失败");
            }
            finally
            {
                // Released in finally so a failed check does not block checks from later events.
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Uses e.IsAvailable directly instead of calling the service, so this path reflects only
        /// OS-level availability.
        /// </summary>
        private void OnNetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
        {
            Log.Information("网络可用性事件触发");
            if (_isOnline != e.IsAvailable)
            {
                Log.Warning("网络可用性变化:{_isOnline}->{isAvailable}", _isOnline, e.IsAvailable);
                _isOnline = e.IsAvailable;
                NotifyNetworkChanged(e.IsAvailable);
                return;
            }
            Log.Information("网络可用性未变化:{_isOnline}", _isOnline);
        }

        /// <summary>
        /// Disposing stops further timer callbacks; the NetworkChange subscriptions are not removed
        /// here.
        /// </summary>
        ~NetworkHelper()
        {
            if (_checkTimer != null)
            {
                _checkTimer.Dispose();
                _checkTimer = null;
                Log.Information("NetworkHelper 已释放，停止网络状态监控");
            }
        }

        public static NetworkHelper Instance => _instance;

        public bool IsWifiConncted()
        {
            return IsCurrentConnectionWiFi();
        }

        public static bool IsCurrentConnectionWiFi()
        {
            try
            {
                var networkInterface = GetActiveNetworkInterface();
                // Returns false when no active interface is found.
                return networkInterface != null && IsWirelessByNameOrDescription(networkInterface);
            }
            catch (Exception ex)
            {
                Log.Error("检查网络连接时出错: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取当前活动的网络接口
        /// </summary>
        /// <returns></returns>
        private static NetworkInterface? GetActiveNetworkInterface()
        {
            try
            {
                // 获取默认路由
                var defaultRoute = GetDefaultRouteAddress();
                // With no gateway, no interface is reported, so the connection counts as not
                // Wi-Fi.
                if (defaultRoute == null) return null;

                // Lazy query: it is enumerated again by the foreach and by FirstOrDefault below.
                var interfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up);

                // 查找用于默认路由的网卡
                foreach (var ni in interfaces)
                {
                    // The first Up interface whose gateway list holds the default-route address
                    // wins; if none match, the fallback picks the first Up interface, and this
                    // query does not exclude loopback.
                    if (ni.GetIPProperties().GatewayAddresses
                        .Any(g => g.Address.Equals(defaultRoute))) return ni;
                }

                // 回退：返回第一个运行中的接口
                return interfaces.FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 尝试获取默认网关
        /// </summary>
        /// <returns></returns>
        private static IPAddress? GetDefaultRouteAddress()
        {
            try
            {
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    var gateway = ni.GetIPProperties().GatewayAddresses
                        .Where(g => g.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) // IPv4
                        .Where(g => !g.Address.Equals(IPAddress.Any)) // 排除 0.0.0.0
                        .FirstOrDefault();

                    if (gateway != null) return gateway.Address;
                }
                return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// 通过接口信息识别无线
        /// </summary>
        private static bool IsWirelessByNameOrDescription(NetworkInterface ni)
        {
            // 标准方法
            if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                return true;

            // 中文系统名称模糊匹配
            var name = ni.Name.ToLowerInvariant();
            var desc = ni.Description.ToLowerInvariant();

            // The keywords are matched against the lowercased name and description; for example a
            // name "WLAN 2" becomes "wlan 2", which contains "wlan", so it counts as wireless.
            string[] wirelessKeywords = { "wireless", "wi-fi", "wifi", "无线", "wlan" };
            return wirelessKeywords.Any(kw => name.Contains(kw) || desc.Contains(kw));
        }

        /// <summary>
        /// 通知网络状态变化
        /// </summary>
        private void NotifyNetworkChanged(bool isOnline)
        {
            // Online stops polling and offline resumes it, before subscribers hear about it.
            if (isOnline)
            {
                StopMonitoring(); // 停止定时任务
            }
            else
            {
                StartMonitoring(); // 断网时重启定时任务
            }
            // Handlers run synchronously on whichever thread detected the change: a timer thread,
            // an OS event thread or the check's continuation.
            NetworkChanged?.Invoke(this, isOnline);
        }
    }
}
