/*
 * Acts as the WinUI application object. It records the start time, hooks crash and
 * dispatcher-shutdown handlers, and on launch either quits at once or builds, places and shows the
 * single main window. A static host, built when the App type is first used, registers every
 * service as a singleton, and the rest of the program reaches those services through GetService. A
 * second instance's arguments arrive through OnInstanceInvoked, move to the UI thread and are
 * handled by OnRedirected. ExitDirectly and ExitApplication both end in Current.Exit, and the
 * ShutdownStarting handler stops the thread pool and ends the process with code 0.
 */
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Lifecycle;
using PrideNo.Net;
using PrideNo.Rpc;
using PrideNo.Services;
using PrideNo.Utils;
using Common.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using PrideNo.Gui.ViewModels;
using PrideNo.Net.Push;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using static Common.Net.BaseClient;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.Utils;
using Common.UI.SingleInstance;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using WallpaperRender.Interface;
using WallpaperRender.Services;
using WallpaperRender.MsgWindows;
using Common.Net;
using Sentry.Protocol;
using Sentry;
using Common.App;
using WinUIEx;


// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace PrideNo
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Interoperability", "CA1416:验证平台兼容性", Justification = "<挂起>")]
    public partial class App : Application, ISingleInstance
    {
        /// <summary>
        /// ExitDirectly sets this flag. Once it is true, OnLaunched returns right after
        /// HandleAppArgs, so a launch that has already asked to exit never builds or shows the main
        /// window.
        /// </summary>
        private static bool _preload = false;
		private readonly AppLifecycleController _viewModel;
        private MainWindow _mainWindow;

        /// <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App(long starttime)
        {
            // The value is stored statically because OnLaunched writes it to the registry, and
            // later calls measure the launch duration from it.
            appStartTime = starttime;
            _viewModel = new AppLifecycleController();
            _viewModel.RecordStart();
            // With explicit shutdown, closing the last window does not stop the dispatcher. The
            // app ends only through Exit, which is why the Closed handler on the main window calls
            // ExitApplication.
            DispatcherShutdownMode = DispatcherShutdownMode.OnExplicitShutdown;
            InitializeComponent();
            _viewModel.Log();
            UnhandledException += OnUnhandledException;
            DispatcherQueue.GetForCurrentThread().ShutdownStarting += OnDispatcherQueueShutdownStarting;
        }

        private void OnDispatcherQueueShutdownStarting(DispatcherQueue sender, DispatcherQueueShutdownStartingEventArgs args)
        {
            // Runs once as the UI dispatcher shuts down. It notifies the controller, then releases
            // the thread pool helper, and Environment.Exit then ends the process even if other
            // threads are still running.
            Log.Information($"应用程序正在退出");
            _viewModel?.OnLastWindowClosed();
            ThreadPoolUtils.UnInit();
            Environment.Exit(0);
        }

        [System.Security.SecurityCritical]
        private void OnUnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            var exception = e.Exception;
            if (exception != null)
            {
                // Marking the exception as unhandled makes Sentry report it as a crash rather than
                // as a captured error.
                exception.Data[Mechanism.HandledKey] = false;
                exception.Data[Mechanism.MechanismKey] = "AppUnhandledException";
                // After capture, the flush blocks for up to two seconds so the event can be sent
                // before the process goes down.
                SentrySdk.CaptureException(exception);
                // 临时fix: 有可能来不及上报 引用https://github.com/getsentry/sentry-dotnet/issues/2668#issuecomment-1825104553
                SentrySdk.FlushAsync(TimeSpan.FromSeconds(2)).GetAwaiter().GetResult();
            }
            // 日志
            Exception eb = e.Exception;
            // Walks the InnerException chain and appends each level's type, message and stack
            // trace. For example, a wrapper exception with one inner exception produces two
            // blocks. If e.Exception is null, only the header is logged.
            string error = $"\r\nException Error=>";
            while (eb != null)
            {
                error += eb.GetType().FullName;
                error += "\r\nMessage=>" + eb.Message;
                error += "\r\nStackTrace=>" + eb.StackTrace;
                eb = eb.InnerException;
            }
            Serilog.Log.Error(error);
        }

        /// <summary>
        /// Invoked when the application is launched.
        /// </summary>
        /// <param name="args">Details about the launch request and process.</param>
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
			// The previous launch time is read before this launch's time overwrites it.
			// IsFristOpenAfterBoot relies on that older value, so reversing the two lines would
			// make it always compare against the current start.
			lastStartTime = RegistryHelper.GetBehaviorRegistryValue("AppExitCurrentBootTime").SafeLong();
			RegistryHelper.SetBehaviorRegistryValue("AppExitCurrentBootTime", appStartTime);
            CmdArgs cmds = CmdArgs.Parse(Environment.GetCommandLineArgs());
            Log.Information("最外层=" + cmds);
            // When the app is preloaded at boot, the main window singleton is constructed and the
            // app then exits without showing anything.
            if (cmds.IsPreloadFromBoot())
            {
                Log.Information($"预加载退出");
                _mainWindow = GetService<MainWindow>();
                ExitDirectly(); //预加载就直接退出
                return;
            }
            var appargs = AppArgs.FromCmgArgs(cmds);
            _viewModel.HandleAppArgs(appargs);
            // This is true only if ExitDirectly ran while the arguments were being handled.
            if (_preload)
            {
                Log.Information($"预加载不会继续");
                return;
            }
			
            _mainWindow = GetService<MainWindow>();
            _mainWindow.Title = "壁纸多多";
            _mainWindow.SetIcon("Assets/logo.ico");
            _mainWindow.SetDefaultSize();
            _mainWindow.CenterOnScreen();
            // The window is created and placed either way, but it is activated only when
            // ReviewService is not running and the command line lacks the IsProload flag.
            // Otherwise the window stays hidden until something else activates it.
            if (!GetService<ReviewService>().IsRunning && !cmds.IsProload())
            {
                Log.Information($"======IsRunning false Activate=====");
                _mainWindow.Activate();
            }

            // Closing the main window ends the whole application through ExitApplication.
            _mainWindow.Closed += MainWindowOnClosed;
            _viewModel.OnAppActivated();
            // The time elapsed since the constructor's start time is reported below as ex_time.
            var span = Common.Utils.TimeUtils.GetSpan(appStartTime);

            // Any failure while gathering or sending the launch metrics, including the SSD probes
            // or service lookups, is only logged, so the launch itself still completes.
            try
            {
                var currentPath = DirectoryHelper.CurrentPath();
                var wallpaperPath = GetService<IUserSettingsService>().Settings.SaveDir;
                var tags = new Dictionary<string, object>
                {
                    ["ex_time"] = span,
                    ["source"] = GetOpenTiming(),
                    ["is_evsaria_mobile"] = _viewModel.IsMobile(),
                    ["app_is_ssd"] = WallpaperHelper.IsSSD(currentPath),
                    ["wallpaper_is_ssd"] = WallpaperHelper.IsSSD(wallpaperPath),
                };
                GetService<SensorsReporter>().Track("windows_on_launched", tags);
            }
            catch (Exception e)
            {
                Log.Information(e, "埋点失败");
            }
        }

        private void MainWindowOnClosed(object sender, WindowEventArgs args)
        {
            ExitApplication();
        }

        /// <summary>
        /// 退出程序
        /// </summary>
        public static void ExitApplication()
        {
            // The static controller is told that the window closed before Exit starts the
            // dispatcher shutdown.
            AppLifecycleController.OnMainWindowClosed();
            Current.Exit();
        }

        //第二次执行后；kill重启就是调用这个
        public void OnRedirected(string[] args)
        {
            CmdArgs cmdargs = CmdArgs.Parse(args);
            Log.Information("第二次=" + cmdargs);
            // A Restart flag from the new invocation makes this running instance exit instead of
            // showing its window.
            if (cmdargs.HasFlag("Restart"))
            {
                ExitDirectly();
                return;
            }

            var appargs = AppArgs.FromCmgArgs(cmdargs);
            _viewModel.OnRedirected(appargs);

            // The window is raised only when an activation time has been recorded (non-zero) and
            // at least 5 seconds have passed since it. For example, activation 3 s ago does
            // nothing, while activation 12 s ago calls ActivateMainWindow.
            if (_viewModel.HasActivatedTime() != 0 && Common.Utils.TimeUtils.GetSpanInSeconds(_viewModel.HasActivatedTime()) >= 5)
            {
                GetService<MainWindow>().ActivateMainWindow();
            }
        }

        /// <summary>
        /// Resolves T from the static host. An unregistered T yields null, which fails the pattern,
        /// so the method throws ArgumentException instead of returning null.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            if (appHost.Services.GetService(typeof(T)) is not T service)
            {
                var errorInfomation = $"UI না {typeof(T)} ";

                throw new ArgumentException(errorInfomation);
            }

            return service;
        }

        public static T GetService<I, T>()
            where T : class
        {
            if (appHost.Services.GetService(typeof(I)) is not T service)
            {
                var errorInfomation = $"UI না {typeof(T)} ";

                throw new ArgumentException(errorInfomation);
            }

            return service;
        }


        /// <summary>
        /// 直接退出
        /// </summary>
        public static void ExitDirectly()
        {
            Log.Information("直接退出");
            // The flag is set before Exit so that OnLaunched stops instead of building the window.
            _preload = true;
            Current.Exit();
        }

        /// <summary>
        /// 第二个实例唤醒第一个实例
        /// </summary>
        /// <param name="args"></param>
        public void OnInstanceInvoked(string[] args)
        {
            // The single-instance mechanism may call this off the UI thread. OnRedirected touches
            // the main window, so the call is marshalled to the UI thread.
            ThreadPoolUtils.RunInUiThread(() => OnRedirected(args));
        }

        /// <summary>
        /// 壁纸多多本次启动的时间
        /// </summary>
        private static long appStartTime = 0;

        /// <summary>
        /// 上一次启动的时间
        /// </summary>
        private static long lastStartTime = 0;

        /// <summary>
        /// Built once during type initialization, before the static constructor body runs. Because
        /// every registration is a singleton, each GetService call for a type returns the same
        /// instance.
        /// </summary>
        private static readonly IHost appHost = Host.CreateDefaultBuilder().ConfigureServices((host, services) =>
        {
            // EngineClient is created by a factory so it can receive the API address and a
            // callback that runs after API responses.
            services.
                //仅数据注入
                AddHttpClient().
                AddSingleton<EngineClient>(f => new EngineClient(f.GetRequiredService<IHttpClientFactory>(),
                        f.GetRequiredService<IUserTokenReader>(),
                        AppEnviroments.LogicApi, new HandleApiResponse((code, msg, status, method, param) =>
                        {
                            // 401
                            if (code == ApiErrors.CODE_VISITOR_TOKEN_INVALID && LoginHelper.IsVisitor())
                            {
                                // 退出登录
                                App.GetService<UserViewModel>().ClearVisitorInfo();
                                // An invalid visitor token clears the stored visitor info and
                                // starts a new visitor login. That call is not awaited.
                                LoginHelper.CheckAndTriggerVisitorLoginAsync();
                            }
                            // An invalid user token for a logged-in user logs the user out and
                            // triggers the login flow.
                            if (code == ApiErrors.CODE_TOKEN_INVALID && LoginHelper.IsLogin())
                            {
                                // 退出登录
                                LoginHelper.Logout();
                                LoginHelper.CheckAndTriggerLogin(null, null);
                            }

                            // API errors are reported back to the server for every request but
                            // the report itself (its URL), so a failing report request cannot
                            // start a reporting loop.
                            if (code > 0 && method.IndexOf(nameof(EngineClient.PostClientErrorAsync)) == -1)
                            {
                                // The report request is sent without being awaited, so reporting
                                // never delays the response handling.
                                App.GetService<EngineClient>().PostClientErrorAsync(code, msg, param,
                                    "/api/clienterrors/report");
                            }

                            return false;
                        })
                )).
                //界面ViewModel
                AddSingleton<EditorEntryViewModel>().
                AddSingleton<EnginePlayerUpgradeViewModel>().
                AddSingleton<PluginUpgradeViewModel>().
                AddSingleton<VisitedPageViewModel>().
                AddSingleton<MainUpgradeViewModel>().
                AddSingleton<AppSettingsViewModel>().
                AddSingleton<DownloadManagerViewModel>().
                AddSingleton<UploadManagerViewModel>().
                AddSingleton<SearchRecommendViewModel>().
                AddSingleton<UserLoginViewModel>().
                AddSingleton<UserViewModel>().
                //特别的
                AddSingleton<SensorsReporter>().
                AddSingleton<IUIRpcService, UIRpcServiceImpl>().
                AddSingleton<RpcClientPool>().
                AddSingleton<ProcessMonitorService>().
                AddSingleton<PluginsManageService>().
                AddSingleton<HarmonizationService>().
                AddSingleton<PushMessageHandleService>().
                AddSingleton<TraceReportService>().
                AddSingleton<UserGuideService>().
                AddSingleton<LogicSettingService>().
                AddSingleton<UpgradeService>().
                AddSingleton<WallpaperPackageService>().
                AddSingleton<ICarouselSettingsService, CarouselSettingsService>().
                AddSingleton<IUserSettingsService, UserSettingsService>().
                //加入用于接受系统通知
                AddSingleton<IDisplayService, DisplayService>().
                AddSingleton<IConfigService, ConfigService>().
                AddSingleton<ILockscreenService, LockscreenService>().
                AddSingleton<IScreenSaverService, ScreenSaverService>().
                AddSingleton<WndProcMsgWindow>().
                AddSingleton<WebviewManagerService>().
                AddSingleton<DatabaseService>().
                AddSingleton<EventBusService>().
                AddSingleton<UserStorageService>().
                AddSingleton<ImageStorageService>().
                AddSingleton<ReviewService>().
                AddSingleton<WallpaperManageService>().
                AddSingleton<PushService>().
                AddSingleton<MainRouterService>().
                AddSingleton<CdnFailoverRegistry>().
                AddSingleton<Gui.Views.MainWindow>().
                AddSingleton<WallpaperServiceClient>().
                AddSingleton<DefaultDownloadService>().
                AddSingleton<DefaultUploadService>().
                AddSingleton<IUserBehaviorReader, UserBehaviorProvider>().
                AddSingleton<IUserInfoReader, UserInfoProvider>().
                AddSingleton<IUserTokenReader, UserTokenProvider>().
                AddSingleton<ILocalSettingsService, LocalSettingsService>().
                AddSingleton<CarouselWallpaperApply>().
                AddSingleton<IWallpaperFactory, WallpaperRender.Factories.WallpaperFactory>().
                AddSingleton<IWallpaperService, WallpaperService>()
                ;
        }).Build();

        /// <summary>
        /// A display choice (the choose-screen dialog, through TimelineEventAgent) is saved when it is
        /// made, so the server process reloads it (AppSettingsChangedEvent) before the apply that follows.
        /// </summary>
        static App()
        {
            // The service is resolved each time the event fires. Being a singleton, every save
            // goes through the same settings service.
            WallpaperRender.Agent.TimelineEventAgent.DisplayConfigChanged += (_, _) => GetService<IUserSettingsService>().Save<WallpaperRender.Models.ISettingsModel>();
        }

        /// <summary>
        /// This single toast view model is created at type initialization and shared across the
        /// app, outside the service container.
        /// </summary>
        public static PrideNo.Gui.ViewModels.ToastViewModel MainToastViewModel { get; } = new PrideNo.Gui.ViewModels.ToastViewModel();

        /// <summary>The version a sideloaded build shows in the main window's title.</summary>
        public static string DevVersion => Common.Utils.PackageUtils.DevVersionName;

        /// <summary>
        /// Returns true when the previous launch happened before the current boot time. For
        /// example, with a boot time of 1000, a last start of 900 gives true and 1200 gives false.
        /// Before OnLaunched sets lastStartTime it is 0, so the result is true whenever the boot
        /// time is positive.
        /// </summary>
        public static bool IsFristOpenAfterBoot()
        {
            long bootTime = TimeUtils.GetBootTime();
            return lastStartTime < bootTime;
        }
        
        /// <summary>
        /// 获取本次启动开启的时机
        /// </summary>
        /// <returns></returns>
        public static string GetOpenTiming()
        {
            // The process command line is parsed again on every call. The checks run in order, so
            // Restart beats AutoBoot, which beats first-open-after-boot. For example, an auto-boot
            // launch that is also the first after boot reports "AutoBoot".
            var cmds = AppArgs.FromCmgArgs(CmdArgs.Parse(Environment.GetCommandLineArgs()));
            if (cmds!=null)
            {
                if (cmds.Restart)
                {
                    return "Restart";
                }
                else if (cmds.StartFrom == "AutoBoot")
                {
                    return "AutoBoot";
                }    
            }

            if (IsFristOpenAfterBoot())
            {
                return "FristOpenAfterBoot";
            }
            return "Normal";
        }
    }
}
