/*
 * Builds the process's dependency-injection host and keeps the previous launch's start time. The
 * host lives in a static readonly field, so it is built once and shared by every GetService call.
 * Apart from AddHttpClient, every registration uses AddSingleton, so each resolve returns the same
 * instance for the life of the process. RecordStartTime swaps the stored start time: it reads the
 * value left by the previous launch, then writes this launch's value over it.
 */
using Common.App;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Net;
using Common.Rpc;
using Common.Services;
using Common.UI.Services;
using Common.Utils;
using ElbeLix.Net;
using ElbeLix.Net.Push;
using ElbeLix.Services;
using ElbeLix.Services.DisplayDriver;
using ElbeLix.Services.ShareRecord;
using ElbeLix.Services.WebView;
using ElbeLix.SysTray;
using ElbeLix.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using WallpaperRender.Factories;
using WallpaperRender.Interface;
using WallpaperRender.MsgWindows;
using WallpaperRender.Services;

namespace ElbeLix;

public partial class App
{
    /// <summary>
    /// Built once on first use; every service is a singleton.
    /// </summary>
    private static readonly IHost appHost = Host.CreateDefaultBuilder().ConfigureServices((host, services) =>
    {
        // WallpaperService is registered twice over one object. IWallpaperService maps to the
        // implementation, and the concrete WallpaperService entry resolves the interface and casts
        // it, so both types yield one shared instance. Serilog.ILogger resolves to whatever
        // Log.Logger holds when it is first requested. The EngineClient response callback returns
        // false for every response it is given.
        services.
            AddHttpClient().
            AddSingleton<EngineClient>(f => new EngineClient(f.GetRequiredService<IHttpClientFactory>(),
                f.GetRequiredService<IUserTokenReader>(),
                AppEnviroments.LogicApi, new BaseClient.HandleApiResponse((code, msg, status, url, exceptionMsg) => false))).
            AddSingleton<RpcClientPool>().
            AddSingleton<LogicSettingService>().
            AddSingleton<EventBusService>().
            AddSingleton<PushService>().
            AddSingleton<PushMessageHandleService>().
            AddSingleton<PushNotificationService>().
            AddSingleton<WndMessageService>().
            AddSingleton<GameAccountService>().
            AddSingleton<TraceReportService>().
            AddSingleton<DefaultUploadService>().
            AddSingleton<ShareRecordVideoService>().
            AddSingleton<MainRouterService>().
            AddSingleton<WebViewManagerService>().
            AddSingleton<DisplayDriverWatchService>().
            AddSingleton<UpgradeService>().
            AddSingleton<SilentUpgradeService>().
            AddSingleton<PluginsUpgradeService>().
            AddSingleton<EnginePlayerUpgradeService>().
            AddSingleton<ImageStorageService>().
            AddSingleton<NotificationService>().
            AddSingleton<ProcessManager>().
            AddSingleton<DesktopWidgetService>().
            AddSingleton<SysTrayService>().
            AddSingleton<IUserTokenReader, UserTokenReaderImpl>().
            AddSingleton<IUserBehaviorReader, UserBehaviorReaderImpl>().
            AddSingleton<Serilog.ILogger>(_ => Log.Logger).
            AddSingleton<SensorsReporter>(f => new SensorsReporter(f.GetRequiredService<IUserTokenReader>())).
            AddSingleton<CdnFailoverRegistry>().
            AddSingleton<PluginsManageService>().
            AddSingleton<WallpaperRender.Interface.IUserSettingsService, UserSettingsService>().
            AddSingleton<IDisplayService, DisplayService>().
            AddSingleton<ICarouselSettingsService, CarouselSettingsService>().
            AddSingleton<IWallpaperFactory, WallpaperFactory>().
            AddSingleton<IWallpaperService, WallpaperService>().
            AddSingleton<WallpaperService>(f => (WallpaperService)f.GetRequiredService<IWallpaperService>()).
            AddSingleton<WallpaperCarouselService>().
            AddSingleton<RawInputService>().
            AddSingleton<WndProcMsgWindow>().
            AddSingleton<WallpaperPlayerService>().
            AddSingleton<IPlaybackMonitorService, PlaybackMonitorService>().
            AddSingleton<GeneralSettingService>().
            AddSingleton<ScreenSaverSettingService>().
            AddSingleton<WallpaperCollectService>().
            AddSingleton<WallpaperEngineMonitorService>()
            ;
    }).Build();

    /// <summary>
    /// Start time of the previous launch, read (and replaced by this launch's) when the start
    /// stages begin; WallpaperPlayerService's open timing compares it with the boot time.
    /// </summary>
    internal static long LastStartTime { get; private set; } = long.MaxValue;

    /// <summary>
    /// Called from App.Start before StartController, so LastStartTime is set before any controller
    /// stage or service reads it.
    /// </summary>
    private static void RecordStartTime(long startTimestamp)
    {
        // This read must come before the write below. Swapping the two lines would make
        // LastStartTime equal this launch's own timestamp.
        LastStartTime = RegistryHelper.GetBehaviorRegistryValue("ServerLastStartTime").SafeLong();
        // The next launch reads this value as its previous start time.
        RegistryHelper.SetBehaviorRegistryValue("ServerLastStartTime", startTimestamp);
    }
}
