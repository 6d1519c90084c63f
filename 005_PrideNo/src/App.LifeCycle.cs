/*
 * Drives the UI process from launch to exit: OnLaunched sets up logging and then, on a worker
 * thread, resolves core services, hooks change notifications and starts syncing remote
 * logic-setting groups, whose continuation applies scene quality, visitor state, HTTP DNS and CDN
 * failover. OnLaunchedBeforeUi prepares the thread pool, Sentry and environments, then registers
 * this object on the event bus and starts the message window. OnShellLaunched enforces a single
 * instance, starts the RPC server, connects to the wallpaper process, reports the launch source
 * and starts a five-minute usage timer. OnQuit reports usage and closes the log, OnExit stops RPC
 * and releases the instance key. The timestamp fields are shared between launch, timer and quit
 * reporting, and GetStartFrom relies on OnShellLaunched having stored the arguments first.
 */
using Common.App;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Net.HttpDns;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.UI.Events;
using Common.UI.Models;
using Common.UI.SingleInstance;
using Common.UI.Utils;
using Common.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Net;
using PrideNo.Net.Push;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Sentry;
using Sentry.Extensibility;
using Serilog;
using StreamJsonRpc;
using System.Net.Http;
using System.Web;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.MsgWindows;
using static PrideNo.App;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

namespace PrideNo;

/// <summary>
/// Passed to Sentry through AddExceptionProcessor in InitSentry. StartServices registers it with
/// EventBusService and OnQuit unregisters it; the OnEvent overloads are its handlers.
/// </summary>
internal class AppLifeCycle : ISentryEventExceptionProcessor
{
    /// <summary>
    /// Set once in OnLaunched and never reset; used for the total startup span and for the app_exit
    /// duration.
    /// </summary>
    private long startSecond;
    /// <summary>
    /// Starts equal to startSecond, then is reset on every timer tick, so each usage report covers
    /// only the time since the previous report.
    /// </summary>
    private long uiStartMillisecond;
    /// <summary>
    /// Stays 0 until OnLaunchedAfterUi finishes.
    /// </summary>
    private long uiEndMillisecond;
    /// <summary>
    /// Local wall-clock launch time, kept only for the log in OnLaunchedAfterUi.
    /// </summary>
    private string startTime;
    /// <summary>
    /// True only when SentrySdk.Init returned without throwing; OnLaunchedBeforeUi reports a
    /// failure event when it is still false.
    /// </summary>
    private bool sentryInitSuccess;
    /// <summary>
    /// Stored by OnShellLaunched; GetStartFrom dereferences it without a null check, so it must be
    /// set before that call.
    /// </summary>
    private AppArgs _appArgs;
    /// <summary>
    /// Aliased to the System.Windows.Threading timer, not the WinUI one; it is created with the
    /// object and only started in UpdateProcessUsageTimer.
    /// </summary>
    private DispatcherTimer updateProcessUsageTimer = new DispatcherTimer();

    /// <summary>
    /// Returns the end-of-launch timestamp from OnLaunchedAfterUi, or 0 if that has not run yet.
    /// </summary>
    public long GetUiStartMillisecond()
    {
        return uiEndMillisecond;
    }

    public async Task OnLaunched()
    {
        // Logger comes first so every later Log call in the launch path is written.
        LogHelper.InitLogger("LOG_CONFIG");
        startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        startSecond = TimeUtils.TimeStamp();
        uiStartMillisecond = startSecond;
        Log.Information("======= app init");
        // The debug console is opened for any environment that is neither production nor staging.
        if (!RuntimeUtils.IsProduction() && !RuntimeUtils.IsStaging())
        {
            ConsoleHelper.CreateConsole();
            Log.Information("======= show console");
        }

        Log.Information("======= task run before launched");
        // Runs on a thread-pool thread. The launch waits for LogicSettingService.InitAsync inside
        // it, but not for the group sync, whose continuation is never awaited.
        await Task.Run(InitRelyServices);
    }

    private void ApplyLogicSettings()
    {
        try
        {
            // The flag is set before the device check, so the check runs only on the first launch,
            // even when the device falls short or the check throws.
            if (!GetService<IUserBehaviorReader>().HasSetDefaultSceneQuality)
            {
                GetService<IUserBehaviorReader, UserBehaviorProvider>().HasSetDefaultSceneQuality = true;
                if (IsHighPerformanceDevice())
                {
                    Log.Debug("High performance device, use high scene quality");
                    GetService<IUserSettingsService>().Settings.SceneQuality = 2;
                    GetService<IUserSettingsService>().Save<ISettingsModel>();
                }
            }

            // visitor_enable defaults to 0 when missing, which clears visitor info; any nonzero
            // value refreshes it instead.
            if (GetService<LogicSettingService>().GetInt(LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN, "visitor_enable", 0) == 0)
            {
                GetService<UserViewModel>().ClearVisitorInfo();
            }
            else
            {
                GetService<UserViewModel>().RefreshVisitorInfo(true, false);
            }

            InitHttpDns();
            InitCdnFailover();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "ApplyLogicSettings 出错");
        }
    }

    private static void InitHttpDns()
    {
        try
        {
            // Only "true" or "1", in any case, enable HTTP DNS. A missing value (null) or anything
            // else explicitly turns it off with SetOpen(false).
            string value = GetService<LogicSettingService>().GetString(LogicSettingGroups.GROUP_CONFIG_CDN_SERVER_V2, "http_dns_switch", null);
            bool enabled = string.Equals(value, "true", StringComparison.OrdinalIgnoreCase) ||
                           string.Equals(value, "1", StringComparison.OrdinalIgnoreCase);
            Log.Information("HttpDns switch: {Value}, enabled: {Enabled}", value, enabled);
            if (enabled)
            {
                HttpDnsManager.Init();
            }
            else
            {
                HttpDnsManager.SetOpen(false);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "InitHttpDns 出错");
        }
    }

    private static void InitCdnFailover()
    {
        try
        {
            // Expected as a JSON object from host to an array of alternatives. For example
            // {"a.com":[" b.com ","","c.com"]} registers a.com with [b.com, c.com] after trimming
            // and dropping empty entries.
            string config = GetService<LogicSettingService>().GetString(LogicSettingGroups.GROUP_CONFIG_CDN_SERVER_V2, "cdn_failover", null);
            if (string.IsNullOrEmpty(config))
            {
                Log.Warning("CDN failover config is empty");
                return;
            }

            // JObject.Parse throws on input that is not a JSON object; the catch logs it and
            // nothing is registered.
            JObject json = JObject.Parse(config);
            if (json == null || !json.HasValues)
            {
                Log.Warning("CDN failover config has no values");
                return;
            }

            CdnFailoverRegistry registry = GetService<CdnFailoverRegistry>();
            foreach (JProperty property in json.Properties())
            {
                string host = property.Name?.Trim();
                if (string.IsNullOrEmpty(host))
                {
                    continue;
                }

                // Entries whose value is not an array, or is an empty array, are skipped without a
                // log.
                if (property.Value is not JArray array || array.Count == 0)
                {
                    continue;
                }

                var hosts = new List<string>();
                foreach (JToken token in array)
                {
                    string value = token?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(value))
                    {
                        hosts.Add(value);
                    }
                }

                if (hosts.Count > 0)
                {
                    // If Register throws partway, hosts registered earlier in the loop stay
                    // registered.
                    registry.Register(host, hosts.ToArray());
                    Log.Information("CDN failover registered: {Host}, count: {Count}", host, hosts.Count);
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "InitCdnFailover 出错");
        }
    }

    private bool IsHighPerformanceDevice()
    {
        // 999 GiB is the fallback for a missing config or an unparseable part, so without a usable
        // threshold neither check can pass on ordinary hardware.
        float gpuThreshold = 999f;
        float memoryThreshold = 999f;
        bool gpuSatisfied = true;
        bool memorySatisfied = true;
        try
        {
            string config = GetService<LogicSettingService>().GetString(LogicSettingGroups.GROUP_CONFIG_DETECTION, "scene_quality_threshold", null);
            Log.Debug("Scene quality threshold: " + config);
            if (!config.IsNullOrEmpty())
            {
                // The config format is "gpu,memory" in GiB. For example "4,8" requires a GPU with
                // at least 4 GiB (4294967296 bytes) and at least 8 GiB of system memory.
                string[] parts = config.Split(",", StringSplitOptions.None);
                gpuThreshold = LangExtensions.SafeFloat(parts[0], 999f);
                memoryThreshold = LangExtensions.SafeFloat(parts[1], 999f);
            }

            List<DeviceUtils.GpuInfo> gpuInfos = DeviceUtils.GetGpuInfo();
            DeviceUtils.MemoryInfo memoryInfo = DeviceUtils.GetMemoryInfo();
            Log.Debug("GPU info: " + gpuInfos.JsonStringify());
            Log.Debug("Memory info: " + memoryInfo.JsonStringify());
            // A null GPU list counts as satisfied. An empty list leaves found false and fails the
            // GPU check.
            if (gpuInfos != null)
            {
                bool found = false;
                foreach (DeviceUtils.GpuInfo gpuInfo in gpuInfos)
                {
                    // Any single GPU meeting the threshold is enough.
                    if (gpuInfo.TotalMemory >= (ulong)(gpuThreshold * 1024f * 1024f * 1024f))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    gpuSatisfied = false;
                }
            }

            // A null memory info counts as satisfied.
            if (memoryInfo != null && memoryInfo.TotalMemory < (ulong)(memoryThreshold * 1024f * 1024f * 1024f))
            {
                memorySatisfied = false;
            }

            Log.Debug($"GPU satisfied: {gpuSatisfied}");
            Log.Debug($"Memory satisfied: {memorySatisfied}");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "IsHighPerformanceDevice 出错");
        }

        return gpuSatisfied & memorySatisfied;
    }

    public async Task OnLaunchedBeforeUi()
    {
        Log.Information("======= launched before ui");
        // 设置线程池
        ThreadPoolUtils.Init(DispatcherQueue.GetForCurrentThread());
        LauncherHelper.SetCurrentProcessType(LauncherHelper.CurrentProcessType.Ui);
        Log.Information("当前进程类型: " + RuntimeUtils.Env);
        Log.Information("======= init sentry");
        // Sentry is initialised before StartServices so its exception processor is already active
        // while services start.
        InitSentry();
        Log.Information("======= init rely service");
        AppEnviroments.LoadEnviroments();
        Log.Information("======= init rely service end");
        await Task.Run(StartServices);
        // Reported only after StartServices finishes, with launch_step naming this stage.
        if (!sentryInitSuccess)
            GetService<SensorsReporter>().Track("its_sentry_init_failure", "launch_step", "init_rely_service");
    }

    public async Task OnShellLaunched(AppArgs appArgs)
    {
        _appArgs = appArgs;
        Log.Information("======= shell launched");
        Log.Information("==============================================");
        // When another instance owns the key and this is not a restart, ExitDirectly has already
        // been called and nothing below runs.
        if (!CheckDuplicateStart(appArgs.Restart)) return;
        Log.Information("==========check duplicate start ok==========");

        GetService<SensorsReporter>().TrackAppLaunch();
        // Runs on the calling thread; the rest of the launch work runs on a thread-pool thread.
        GetService<EngineClient>().OpenUI();
        await Task.Run(() =>
        {
            // Clears the UiProcessRunning behavior registry value at every shell launch.
            RegistryHelper.RemoveBehaviorRegistry("UiProcessRunning");
            // StartRpcServer has no await inside, so it runs to completion here before the launch
            // source is computed.
            _ = StartRpcServer();
            string startFrom = GetStartFrom();
            // Preloaded launches send no app_launch_source event.
            if (!appArgs.Preload)
            {
                var data = new Dictionary<string, object> {
                    { "start_from", startFrom },
                    { "AutoStart", GetRegValue() },
                    { "recommendation_policy", IsRecommendationPolicyEnabled() } };
                GetService<SensorsReporter>().Track("app_launch_source", data);
            }
            // Must be called only once, because each call adds another Tick handler.
            UpdateProcessUsageTimer();
        });
    }

    private static bool GetRegValue()
    {
        // A missing or non-int LastCleanedExit value returns true. An int returns true unless it
        // is 0.
        object val = RegistryHelper.GetBehaviorRegistryValue("LastCleanedExit");
        int num;
        if (val is int)
        {
            num = (int)val;
        }
        else
        {
            return true;
        }
        return num != 0;
    }

    // 检查推荐策略状态
    private static bool IsRecommendationPolicyEnabled()
    {
        try
        {
            // 检查注册表设置
            using (var key =
                   Registry.CurrentUser.OpenSubKey(
                       @"SOFTWARE\Policies\Microsoft\Windows\Explorer"))
            {
                // Missing key or value reads as 0 and returns true. A value of 1 returns false. A
                // non-int value makes the cast throw, and the catch below also returns true.
                return (int)(key?.GetValue("HideRecommendedSection", 0) ?? 0) == 0;
            }
        }
        catch
        {
            return true; // 默认启用
        }
    }

    public string GetStartFrom()
    {
        AppArgs appArgs = _appArgs;
        // Precedence: an explicit StartFrom wins, then a deeplink, else "user".
        string startFrom = "user";
        if (!appArgs.StartFrom.IsNullOrEmpty())
        {
            startFrom = appArgs.StartFrom;
        }
        else if (!appArgs.DeepLink.IsNullOrEmpty())
        {
            Uri uri = appArgs.DeepLink.SafeUri();
            if (uri == null)
            {
                // A deeplink that does not parse as a URI leaves the result at "user".
                return startFrom;
            }

            try
            {
                if (uri.Scheme == "wallpaperui")
                {
                    string authority = uri.Authority;
                    var queries = new Dictionary<string, string>();
                    var collection = HttpUtility.ParseQueryString(uri.Query);
                    if (collection != null)
                    {
                        foreach (string key in collection.AllKeys)
                        {
                            // Dictionary.Add throws on a null key, which ParseQueryString yields
                            // for a segment without '='. The catch then leaves startFrom at
                            // "user", since it is only changed after this loop.
                            queries.Add(key, collection[key]);
                        }
                    }

                    if ("open".Equals(authority, StringComparison.OrdinalIgnoreCase))
                    {
                        startFrom = "deeplink";
                    }

                    if (queries.ContainsKey("from"))
                    {
                        startFrom = queries["from"];
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetStartFrom 出错");
            }
        }

        return startFrom;
    }

    public async Task OnLaunchedAfterUi()
    {
        Log.Information("======= app start time: {StartTime}", startTime);
        Log.Information("======= launched after ui");
        // The 500 ms delay is included in the logged total span and in uiEndMillisecond.
        await Task.Delay(500);
        Log.Information($"==> Total {TimeUtils.GetSpan(startSecond)} ms.");
        Log.Information(
            $"UI进程启动成功 System Version: {Environment.OSVersion} MachineName: {Environment.MachineName} DeviceId: {GetService<IUserTokenReader>().GetDeviceId()}");
        Log.Information($"Waiting for: 'PrideNo.Page.HomePage' onUiLoaded.");

        uiEndMillisecond = TimeUtils.TimeStamp();
    }

    private bool CheckDuplicateStart(bool restart)
    {
        // Returns false only when another instance holds the key and restart is false. A restart
        // continues launching alongside it.
        if (!SingleInstance.InitializeAsFirstInstance<ISingleInstance>(Application.Current as ISingleInstance, Common.Constants.UIProcessSingletonKey, restart))
        {
            Log.Information("Another instance is running: {Name}", Common.Constants.UIProcessSingletonKey);
            if (!restart)
            {
                App.ExitDirectly();
                return false;
            }
            Log.Information("Restart, continue launching");
        }
        return true;
    }

    private static void CleanupSingleInstance()
    {
        Log.Information("Cleanup single instance: {Name}", Common.Constants.UIProcessSingletonKey);
        SingleInstance.Cleanup();
    }

    public void OnOpenUI(AppArgs appArgs)
    {
        string deepLink = appArgs.DeepLink;
        // Arguments whose DeepLink is not a recognised deeplink are ignored here.
        if (UriHelper.IsDeeplink(deepLink))
        {
            GetService<MainRouterService>().NavigateTo(deepLink);
        }
    }

    public static void OnExit()
    {
        // Stops RPC, then the key instance, then the single-instance key.
        StreamJsonRpcServer<IUIRpcService>.StopRpcServer();
        Program.UnregisterKeyInstance();
        CleanupSingleInstance();
    }

    private async Task SendVisitorBecomeRUserError(Dictionary<string, object> extraData)
    {
        Log.Information("#traceid:sendVisitorToLoginRLog upload...");
        try
        {
            // The returned task is discarded, so the catch only sees exceptions thrown before the
            // call returns its task, not failures of the post itself.
            _ = GetService<EngineClient>().PostClientErrorAsync(60000,
                extraData.JsonStringify(),
                TraceReportSceneCodes.AppCrashOnLogin,
                "Pending_fcount_init");
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 退出App
    /// </summary>
    public void OnQuit()
    {
        // The timer is stopped before the final report, so no tick can report and reset the same
        // interval again.
        GetService<IUserBehaviorReader, UserBehaviorProvider>().UpdateLastOpenAppTime();
        updateProcessUsageTimer.Stop();

        // Reports only the time since the last timer tick. The app_exit event below reports the
        // whole run from startSecond.
        var data = new Dictionary<string, object> {
            { "UiDuration", TimeUtils.GetSpanInSeconds(uiStartMillisecond) },
            { "AutoStart", GetRegValue() },
            { "recommendation_policy", IsRecommendationPolicyEnabled() } };
        GetService<SensorsReporter>().Track("its_wallpaper_process_usage", data);
        GetService<SensorsReporter>().Track("app_exit", "UiDuration", TimeUtils.GetSpanInSeconds(startSecond));
        GetService<SensorsReporter>().Flush();

        // Blocks the calling thread for two seconds after Flush, before unregistering and closing
        // the log.
        Thread.Sleep(2000);
        GetService<EventBusService>().Unregister(this);

        // QuitApplication calls Log.CloseAndFlush, after which Serilog discards any further Log
        // calls, including those in OnExit.
        QuitApplication();
    }

    private void OnNetworkStatusChanged(object sender, bool e)
    {
        // The bool status is ignored; the reporter is only told that the network changed.
        GetService<SensorsReporter>().OnNetworkStatusChanged();
    }

    public void OnEvent(AppSettingsChangedEvent e)
    {
        // Signal any app service APPs to reload the settings
        GetService<IUserSettingsService>().LoadAll();
    }

    /// <summary>
    /// Despite async void it awaits nothing, so it runs synchronously. Logging out closes
    /// wallpapers and clears managed wallpapers, downloads and the image cache.
    /// </summary>
    public async void OnEvent(TokenInfoChangedEvent param)
    {
        if (!LoginHelper.IsLogin())
        {
            WallpaperSetHelper.CloseAllWallpapers();
            GetService<WallpaperManageService>().CleanAll();
            GetService<DownloadManagerViewModel>().CleanAllDownload();
            GetService<ImageStorageService>().ClearCache();
        }

        // Runs for login and logout alike: the screensaver layout is reset and saved on every
        // token change.
        GetService<IUserSettingsService>().Settings.ScreensaverWallpaperLayout =
            null;
        GetService<IUserSettingsService>().Save<ISettingsModel>();
        GetService<SensorsReporter>().Flush();
        GetService<SensorsReporter>().UpdateUserProfileSet();
        // RefreshSentryUser runs on a thread-pool thread, so the Sentry user id catches up after
        // this handler returns.
        RefreshSentryUser();
    }

    public async void OnEvent(UserInfoChangedEvent e)
    {
        GetService<SensorsReporter>().Flush();
        GetService<SensorsReporter>().UpdateUserProfileSet();
        RefreshSentryUser();
    }

    public void OnEvent(UserBehaviorChangedEvent e)
    {
        GetService<IUserBehaviorReader, UserBehaviorProvider>().Refresh();
    }

    public void OnEvent(ResultPushData e)
    {
        // Only the UserLogsUploadTrigger op is handled. Logs are uploaded only when a crash was
        // recorded, and the flag is cleared first so later triggers skip until the next crash.
        if (e.ReqOp == MessageCode.Op.UserLogsUploadTrigger)
        {
            if (GetService<IUserBehaviorReader>().HasAppLastCrashed)
            {
                GetService<IUserBehaviorReader, UserBehaviorProvider>().HasAppLastCrashed = false;
                GetService<TraceReportService>().TriggerUploadUserLogsAsync();
            }
        }
    }

    private void RefreshSentryUser()
    {
        Task.Run(() => InitSentryUserConfig());
    }

    public void Process(Exception exception, SentryEvent sentryEvent)
    {
        // Breadcrumbs are added back pages, current page, then forward pages, so the trail follows
        // navigation order. They are skipped when there is no current page.
        var pageStack = GetService<MainWindow>().DumpPage();
        if (!pageStack.CurrentPage.IsNullOrEmpty())
        {
            foreach (var backPage in pageStack.BackPages)
            {
                sentryEvent.AddBreadcrumb(backPage, "page_back");
            }

            sentryEvent.AddBreadcrumb(pageStack.CurrentPage, "page_current");
            foreach (var forwardPage in pageStack.ForwardPages)
            {
                sentryEvent.AddBreadcrumb(forwardPage, "page_forward");
            }
        }

        Log.Error(exception, "UnhandledException");
        // This flag is what makes a later UserLogsUploadTrigger push upload logs. It is set for
        // each exception event passed here, handled or not.
        GetService<IUserBehaviorReader, UserBehaviorProvider>().HasAppLastCrashed = true;
    }

    private void InitSentry()
    {
        try
        {
            SentrySdk.Init(options =>
            {
                options.Dsn = "https://examplePublicKey@sentry.example/0";
                options.Environment = RuntimeUtils.Env;
                options.Debug = !RuntimeUtils.IsProduction();
                options.StackTraceMode = StackTraceMode.Enhanced;
                options.AutoSessionTracking = true;
                // 1.0 samples every transaction.
                options.TracesSampleRate = 1.0;
                options.IsGlobalModeEnabled = true;
                options.AddExceptionProcessor(this);
                // The WinUI unhandled-exception integration is turned off; only the remaining
                // integrations and this processor feed events.
                options.DisableWinUiUnhandledExceptionIntegration();
                // Filter order: fatal events are always sent. Unhandled events are sent unless
                // some exception carries the AppDomain mechanism. The rest are dropped if they
                // match socket shutdown, ConnectionLostException or a transport IO error, and
                // otherwise sent.
                options.SetBeforeSend((@event, hint) =>
                {
                    if (@event.Level == SentryLevel.Fatal)
                    {
                        // 致命错误上报
                        return @event;
                    }

                    // Events with the AppDomain mechanism skip the unhandled shortcut and still
                    // pass through the three drop filters.
                    var isAppDomainException =
                            @event.SentryExceptions?.Any(e => e.Mechanism?.Type == "AppDomain.CurrentDomain.UnhandledException") == true;
                    var isUnhandledException = !isAppDomainException
                            && @event.SentryExceptions?.Any(e => e.Mechanism?.Handled == false) == true;
                    if (isUnhandledException)
                    {
                        return @event;
                    }
                    if (IsSocketShutdownException(@event.Exception))
                    {
                        Log.Warning("SocketShutdownException: {@message}", @event.Exception?.GetType().Name);
                        return null;
                    }
                    if (HasExceptionAnywhere<ConnectionLostException>(@event.Exception))
                    {
                        Log.Warning("RPC连接断开，已过滤");
                        return null;
                    }
                    if (IsIgnorableNetworkTransportException(@event.Exception))
                    {
                        Log.Warning("网络传输异常（连接被重置），已过滤");
                        return null;
                    }

                    return @event;
                });
                // Ends the options lambda; the static local functions below can still be called
                // from SetBeforeSend because C# allows local functions after a return.
                return;

                // 检查是否有特定的异常类型出现在任意层级
                static bool IsSocketShutdownException(Exception exception)
                {
                    if (exception == null)
                    {
                        return false;
                    }
                    if (exception is AggregateException agg)
                    {
                        return agg.InnerExceptions.Any(IsSocketShutdownException);
                    }
                    for (var ex = exception; ex != null; ex = ex.InnerException)
                    {
                        if (ex.StackTrace?.Contains("System.Net.Sockets.Socket.Shutdown") == true)
                        {
                            return true;
                        }
                    }

                    return false;
                }
                
                
                // 检查异常链中是否包含特定异常类型（包括递归检查 InnerException 和 AggregateException）
                static bool HasExceptionAnywhere<TException>(Exception ex) where TException : Exception
                {
                    if (ex == null)
                    {
                        return false;
                    }

                    if (ex is TException)
                    {
                        return true;
                    }

                    if (ex is AggregateException agg)
                    {
                        return agg.InnerExceptions.Any(HasExceptionAnywhere<TException>);
                    }

                    return HasExceptionAnywhere<TException>(ex.InnerException);
                }

                // 检查是否为可忽略的网络传输异常（Timeout、Connection reset、Failure when receiving）
                static bool IsIgnorableNetworkTransportException(Exception exception)
                {
                    if (exception == null)
                    {
                        return false;
                    }

                    if (exception is AggregateException agg)
                    {
                        return agg.InnerExceptions.Any(IsIgnorableNetworkTransportException);
                    }

                    if (exception is HttpRequestException httpEx &&
                        httpEx.InnerException is IOException innerIo)
                    {
                        return innerIo.Message.Contains("Connection reset by peer") ||
                               innerIo.Message.Contains("Unable to read data from the transport connection") ||
                               innerIo.Message.Contains("Failure when receiving data");
                    }

                    return exception is IOException io && (
                        io.Message.Contains("Connection reset by peer") ||
                        io.Message.Contains("Unable to read data from the transport connection") ||
                        io.Message.Contains("Failure when receiving data"));
                }
            });
            // Runs in the background; its failures are caught and logged there and do not affect
            // sentryInitSuccess.
            Task.Run(() => InitSentryUserConfig());
            sentryInitSuccess = true;
        }
        catch (Exception e)
        {
            Log.Error(e, "初始化 Sentry 出错");
        }
    }

    private void InitSentryUserConfig()
    {
        try
        {
            // CPU and GPU names are queried again on every call. Token and user-info events also
            // call it, so the user id follows the current login.
            SentrySdk.ConfigureScope(scope =>
            {
                scope.SetTag("os_name", "windows");
                scope.SetTag("cpu", DeviceUtils.GetCpuName());
                scope.SetTag("gpu", DeviceUtils.GetGpuName());
                scope.SetTag("dev_version", PackageUtils.DevVersionName);
                scope.User.Other["device_id"] = GetService<IUserTokenReader>().GetDeviceId();
                scope.User.Id = LoginHelper.getUserId();
            });
        }
        catch (Exception e)
        {
            Log.Error(e, "InitSentryUserConfig 出错");
        }
    }

    private void QuitApplication()
    {
        Log.Information($"======= quit app ");
        Log.CloseAndFlush();
    }

    private async Task StartRpcServer()
    {
        long start = TimeUtils.TimeStamp();
        Log.Information("======= start rpc server");
        // Set before the server starts so every client disconnect is posted to the event bus as
        // RpcClientDisconnectEvent.
        GetService<RpcClientPool>().DisconnectCallback = name =>
        {
            Log.Information("Rpc client disconnected: {Name}", name);
            GetService<EventBusService>().PostEvent(new RpcClientDisconnectEvent { Name = name }, false);
        };
        try
        {
            new StreamJsonRpcServer<IUIRpcService>().StartRpcServer("UIRpcService", GetService<IUIRpcService>());
        }
        catch (Exception)
        {
            Log.Information("Rpc server start failed");
        }
        _ = Task.Run(ConnectWallpaperService);
        // The elapsed time excludes ConnectWallpaperService, which runs separately.
        Log.Information($"==> Rpc server started in {TimeUtils.GetSpan(start)} ms.");
    }

    private static async Task ConnectWallpaperService()
    {
        // Set before the wallpaper process is started, so events forwarded from now on are sent to
        // it; each forward runs on its own thread-pool task.
        GetService<EventBusService>().ForwardPostEvent = evt => Task.Run(() => ForwardToWallpaperService(evt));
        GetService<ProcessMonitorService>().InitWallpaperProcess();
        try
        {
            IGarneVioCommonService service = await GetService<RpcClientPool>().ConnectToAsync<IGarneVioCommonService>("WallpaperCommonService");
            // A null service skips notification, the version check and visitor login without
            // logging.
            if (service != null)
            {
                Log.Debug("Notify wallpaper process that UI started");
                // Each call gets a 10-second limit. Visitor login only happens after both calls
                // complete.
                await service.UIProcessStart().WithTimeoutAsync(TimeSpan.FromSeconds(10));
                await service.CheckLatestVersion(PackageUtils.VersionCode).WithTimeoutAsync(TimeSpan.FromSeconds(10));
                if (GetService<UserViewModel>().VisitorInfoChanged)
                {
                    Log.Debug("Visitor info changed, login as visitor");
                    GetService<UserViewModel>().OnVisitorLogin();
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "ConnectWallpaperService 出错");
        }
    }

    private static async Task ForwardToWallpaperService(object evt)
    {
        try
        {
            Log.Debug("Forward event: {Name}", evt.GetType().Name);
            // Connects through the pool on every forwarded event; a null service drops the event
            // silently.
            IGarneVioCommonService service = await GetService<RpcClientPool>().ConnectToAsync<IGarneVioCommonService>("WallpaperCommonService");
            if (service == null)
            {
                return;
            }
            Log.Debug("Forward event to wallpaper process: {Name}", evt.GetType().Name);
            // The event's full type name is sent alongside the object.
            await service.ForwardToInnerEventBus(evt.GetType().FullName, evt).WithTimeoutAsync(TimeSpan.FromSeconds(10));
        }
        catch (Exception ex)
        {
            Log.Error(ex, "ForwardToWallpaperService 出错");
        }
    }

    private async Task InitRelyServices()
    {
        // Resolved early only so these view models exist before the UI needs them.
        GetService<UserViewModel>();
        GetService<MainUpgradeViewModel>();
        GetService<SearchRecommendViewModel>();
        NetworkHelper.Instance.NetworkChanged += OnNetworkStatusChanged;

        DirectoryHelper.MakeSureDirectory();
        // Local settings and behavior changes are re-broadcast through NotifyToOuter as events.
        GetService<IUserSettingsService>().ChangedHandler += delegate
        {
            GetService<EventBusService>().NotifyToOuter(new AppSettingsChangedEvent());
        };
        GetService<IUserBehaviorReader, UserBehaviorProvider>()
            .ChangedHandler += delegate
            {
                GetService<EventBusService>().NotifyToOuter(new UserBehaviorChangedEvent());
            };
        GetService<SensorsReporter>().FCountInitFailed += OnFCountInitFailed;
        // Reset on every launch.
        GetService<IUserBehaviorReader, UserBehaviorProvider>().HasShownAutoStartDialogAfterWallpaperOpen = false;
        // InitAsync is awaited before SyncGroups, so the sync starts from an initialised service.
        await GetService<LogicSettingService>().InitAsync();
        GetService<LogicSettingService>().SyncGroups(new string[]
            {
                LogicSettingGroups.GROUP_CONFIG_ACTIVITY_ENTRY,
                LogicSettingGroups.GROUP_CONFIG_CDN_SERVER,
                LogicSettingGroups.GROUP_CONFIG_CDN_SERVER_V2,
                LogicSettingGroups.GROUP_CONFIG_DETECTION,
                LogicSettingGroups.GROUP_CONFIG_GENERIC_APP,
                LogicSettingGroups.GROUP_CONFIG_GENERIC_PAD,
                LogicSettingGroups.GROUP_CONFIG_LOG_PARSER,
                LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN,
                LogicSettingGroups.GROUP_CONFIG_PAD_ROUTE_INTERCEPT,
                LogicSettingGroups.GROUP_CONFIG_PRELOAD_WALLPAPER_ID,
                LogicSettingGroups.GROUP_CONFIG_SCENE_QUALITY,
                LogicSettingGroups.GROUP_CONFIG_TRACE_SEND,
                LogicSettingGroups.GROUP_CONFIG_VP_CLOSE_RULES,
                LogicSettingGroups.GROUP_RULE_RULE_FETCH_THREAD_COUNT
            }).ContinueWith(delegate (Task _)
            {
                // ContinueWith without options runs even if the sync faulted, so
                // ApplyLogicSettings may read values that were not refreshed.
                ApplyLogicSettings();
                LogicSettingService logicSettingService = GetService<LogicSettingService>();
                string[] groupKeys = new string[1]
                {
                    LogicSettingGroups.GROUP_CONFIG_CDN_SERVER_V2
                };
                // Only the CDN_SERVER_V2 group is marked synced here, not every group synced
                // above.
                logicSettingService.MarkGroupsSynced(groupKeys);
                GetService<EventBusService>().PostEvent(new LogicSettingsSyncedEvent(), false);
                // The button refresh is queued onto the main window's DispatcherQueue because this
                // continuation is not on the UI thread.
                GetService<MainWindow>().DispatcherQueue.TryEnqueue(delegate
                {
                    GetService<MainWindow>().RefreshActivityEntranceBtn();
                });
            });
        // Runs right after the sync is started, not after it completes.
        WallpaperDirHelper.CleanWallpaperTempSaveDir();
    }

    private void OnFCountInitFailed(object s, Dictionary<string, object> param)
    {
        // The returned task is discarded; the handler does not wait for the report.
        _ = SendVisitorBecomeRUserError(param);
    }

    private void StartServices()
    {
        // OnEvent handlers only receive events after this registration.
        GetService<EventBusService>().Register(this);
        GetService<PushService>().OpMessageHandler = GetService<PushMessageHandleService>().HandleMessage;

        // 启动复合调校服务
        GetService<HarmonizationService>();
        // 启动WndProc消息窗口，注册消息接收并监听
        GetService<WndProcMsgWindow>().StartMessageLoop();
    }

    private void UpdateProcessUsageTimer()
    {
        // Every 5 minutes a tick reports usage since uiStartMillisecond and then resets it. Ticks
        // at 5 and 10 minutes each report about 300 s, and a quit at 12 minutes reports about 120
        // s from OnQuit.
        updateProcessUsageTimer.Interval = TimeSpan.FromMinutes(5);
        updateProcessUsageTimer.Tick += delegate (object s, EventArgs e)
        {
            Log.Information($"Process online time {TimeUtils.GetSpan(uiStartMillisecond)}");

            var data = new Dictionary<string, object> {
                { "UiDuration", TimeUtils.GetSpanInSeconds(uiStartMillisecond) },
                { "AutoStart", GetRegValue() },
                { "recommendation_policy", IsRecommendationPolicyEnabled()} };
            GetService<SensorsReporter>().Track("its_wallpaper_process_usage", data);
            uiStartMillisecond = TimeUtils.TimeStamp();
        };
        updateProcessUsageTimer.Start();
    }
}
