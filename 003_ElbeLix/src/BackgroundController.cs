/*
 * Runs the background process's life cycle and its reporting. Initialize sets up Sentry, enforces
 * a single instance and starts InitializeServices on the thread pool; that method wires services,
 * event handlers, RPC servers and a settings sync. Launch then restores the wallpaper, reports
 * startup state and brings up the tray icon, heartbeat and push connection. A restore goes through
 * RestoreWallpaperAsync into a carousel or single-wallpaper restore, and the outcome waits in
 * shared fields until ReportRestoreResultAsync can send it once. Shutdown must come before
 * FinishShutdown, which closes the logger last.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.App;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Helpers.Pinvoke;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Net.HttpDns;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Events;
using Common.UI.Services;
using Common.UI.SingleInstance;
using Common.UI.Utils;
using Common.Utils;
using ElbeLix.Net;
using ElbeLix.Net.Push;
using ElbeLix.Popups;
using ElbeLix.Rpc;
using ElbeLix.Services;
using ElbeLix.Services.DisplayDriver;
using ElbeLix.Services.ShareRecord;
using ElbeLix.SysTray;
using ElbeLix.Utils;
using IPC;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Sentry;
using Sentry.Extensibility;
using Sentry.Protocol;
using Serilog;
using StreamJsonRpc;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.MsgWindows;
using WallpaperRender.Services;
using WallpaperRender.Wallpapers;

namespace ElbeLix;

using NetworkHelper = ElbeLix.Utils.NetworkHelper;

/// <summary>
/// Background-service controller. It drives startup (Initialize, then Launch), second-launch
/// handling (HandleSecondLaunch), shutdown (Shutdown, then FinishShutdown), wallpaper restore and
/// retry, usage and playback reporting, and event-bus handlers. It is also the Sentry exception
/// processor, so every captured exception marks the last run as crashed.
/// </summary>
internal class BackgroundController : ISentryEventExceptionProcessor
{

    /// <summary>
    /// Set once in Initialize; ReportAppExit reports the whole run's length in seconds measured
    /// from it.
    /// </summary>
    private long launchTimestamp;

    /// <summary>
    /// Start of the current heartbeat interval. OnHeartbeatTick reports the seconds since it and
    /// then resets it, and ReportAppExit reports the final partial interval.
    /// </summary>
    private long heartbeatTimestamp;

    /// <summary>
    /// Drives OnHeartbeatTick. Launch attaches the handler and starts it, and ReportAppExit stops
    /// it before the exit report.
    /// </summary>
    private CustomThreadingTimer heartbeatTimer = new CustomThreadingTimer(1000);

    /// <summary>
    /// Created by UpdatePlaybackState at the first playback session and reused afterwards; its Tick
    /// handler is attached only at creation, so later sessions do not add handlers again.
    /// </summary>
    private CustomThreadingTimer? playbackTimer;

    /// <summary>
    /// Zero means no playback session is active. UpdatePlaybackState uses the change from zero to a
    /// timestamp and back again to report each session's start and end once.
    /// </summary>
    private long playbackStartTimestamp;

    /// <summary>
    /// Start of the current playback report interval. OnPlaybackTick moves it forward after each
    /// report, and the end of the session clears it to zero.
    /// </summary>
    private long playbackReportTimestamp;

    /// <summary>
    /// Last id list the server accepted. SyncWallpaperIdsAsync compares the current list against it
    /// to skip repeat uploads; it is read and replaced only under reportedWallpaperIdsLock because
    /// the sync is started from both the playback tick and playback state changes.
    /// </summary>
    private List<string>? reportedWallpaperIds;

    /// <summary>
    /// Minimum gap, in Environment.TickCount64 milliseconds, between two accepted
    /// SceneWallpaperResumed events: 30000 ms is 30 seconds.
    /// </summary>
    private const long SceneResumeThrottleMs = 30000L;

    /// <summary>
    /// Wallpaper count seen by the previous OnWallpaperChanged, used only to tell whether the
    /// latest change removed wallpapers.
    /// </summary>
    private int lastWallpaperCount;

    /// <summary>
    /// Tick of the last accepted scene resume, updated with Interlocked so two resume events at the
    /// same moment cannot both pass the throttle.
    /// </summary>
    private long lastSceneResumeTick;

    /// <summary>
    /// True only when SentrySdk.Init returned without throwing; Initialize tracks an analytics
    /// event when it stays false.
    /// </summary>
    private bool sentryInitialized;
    /// <summary>
    /// Static named mutex that exists while wallpaper-change events report wallpapers present;
    /// CreateWallpaperMutex creates it, and ReleaseWallpaperMutex disposes it on removal and at
    /// exit.
    /// </summary>
    private static Mutex? wallpaperMutex;

    /// <summary>
    /// Arguments from Initialize. Later reports read StartFrom through the null-conditional, which
    /// compares as false while this is still null.
    /// </summary>
    private ServerArgs? serverArgs;

    /// <summary>
    /// Out value of the first NeedRestoreWallpaper call in RestoreWallpaperAsync; when true, the
    /// missing engine player is reported.
    /// </summary>
    private bool needLaunchEnginePlayer;

    /// <summary>
    /// True from the moment a restore is tracked as started until ReportRestoreResultAsync sends
    /// its result, so each restore result is sent at most once.
    /// </summary>
    private bool restoreReportPending;

    /// <summary>
    /// Outcome of the last finished restore, set together with restoreReportProperties before a
    /// report is attempted.
    /// </summary>
    private bool restoreSucceeded;

    /// <summary>
    /// Event properties of the last finished restore. ReportRestoreResultAsync adds its own keys to
    /// the same dictionary, possibly much later, after a network reconnect.
    /// </summary>
    private Dictionary<string, object>? restoreReportProperties;

    /// <summary>
    /// Becomes true only after a successful open-wallpaper post, so later reconnects stop posting
    /// again.
    /// </summary>
    private bool openWallpaperPosted;

    /// <summary>
    /// Set after a successful visitor settings upload in UpdateVisitorSettingAsync.
    /// </summary>
    private bool visitorSettingUpdated;

    private readonly object reportedWallpaperIdsLock = new object();

    /// <summary>
    /// Process start time from the constructor; restore reports include the time elapsed since it.
    /// </summary>
    private long processStartTimestamp;

    /// <summary>
    /// Number of delayed restore retries already started; OnRestoreRetryTimer stops the timer once
    /// this reaches 2.
    /// </summary>
    private int restoreRetryCount;

    /// <summary>
    /// Non-null while a retry timer exists; RestoreWallpaperOnceAsync creates a timer only when
    /// this is null.
    /// </summary>
    private System.Threading.Timer? restoreRetryTimer;

    /// <summary>
    /// Keeps only the start time used by restore reports; nothing else starts here, so Initialize
    /// must be called next.
    /// </summary>
    public BackgroundController(long startTimestamp)
    {
        processStartTimestamp = startTimestamp;
    }

    public void Initialize(ServerArgs args)
    {
        // Development builds get a console window for log output.
        if (RuntimeUtils.IsDevelopment())
        {
            ConsoleHelper.CreateConsole();
            Log.Information(wr.agv.ac());
        }
        launchTimestamp = TimeUtils.TimeStamp();
        heartbeatTimestamp = launchTimestamp;
        serverArgs = args;
        // Logs whether StartFrom equals a fixed value, the same comparison later written into
        // startup, restore and playback reports.
        Log.Information(wr.agv.aD(), serverArgs?.StartFrom == wr.agv.aa());
        Log.Information(wr.agv.ad());
        // Sentry is set up before the single-instance check, so exceptions from that point on are
        // processed by it.
        InitializeSentry();
        Log.Information(wr.agv.aE());
        // A second, non-restart instance exits inside EnsureSingleInstance; the return keeps it
        // from tracking a launch or starting services.
        if (!EnsureSingleInstance(args.Restart))
        {
            return;
        }
        App.GetService<SensorsReporter>().TrackAppLaunch();
        Log.Information(wr.agv.ae());
        // Not awaited: InitializeServices runs on the thread pool while Initialize continues, so
        // the time logged on the next line covers only the synchronous part.
        StartInitializationAsync();
        Log.Information(wr.agv.aF() + TimeUtils.GetSpan(launchTimestamp));
        // A failed Sentry setup is reported through the analytics reporter instead.
        if (!sentryInitialized)
        {
            App.GetService<SensorsReporter>().Track(wr.agv.af(), wr.agv.aG(), wr.agv.ag());
        }
    }

    private async Task StartInitializationAsync()
    {
        // Task.Run moves the synchronous InitializeServices off the caller's thread.
        await Task.Run(InitializeServices);
    }

    private void SyncPrimaryConfigToRegistry()
    {
        // A null setting is written as an empty string, so the registry value is still written
        // when the setting is absent.
        var @string = App.GetService<LogicSettingService>().GetString(wr.agv.aH(), wr.agv.ah(), string.Empty);
        Log.Information(wr.agv.aI(), @string);
        RegistryHelper.SetConfigRegistryValue(wr.agv.ai(), @string ?? string.Empty);
    }

    private void SyncSecondaryConfigToRegistry()
    {
        // Same mirroring as the primary config, from a different group and key.
        var @string = App.GetService<LogicSettingService>().GetString(wr.agv.aJ(), wr.agv.aj(), string.Empty);
        Log.Information(wr.agv.aK(), @string);
        RegistryHelper.SetConfigRegistryValue(wr.agv.ak(), @string ?? string.Empty);
    }

    private void SyncIntervalConfigToRegistry()
    {
        // Two integer settings of one group are mirrored to registry values; defaults 3000 and 0
        // apply when a setting is missing.
        var @int = App.GetService<LogicSettingService>().GetInt(wr.agv.aL(), wr.agv.al(), 3000);
        RegistryHelper.SetConfigRegistryValue(wr.agv.aM(), @int);
        Log.Information(wr.agv.am(), @int);
        var @int2 = App.GetService<LogicSettingService>().GetInt(wr.agv.aL(), wr.agv.aN(), 0);
        RegistryHelper.SetConfigRegistryValue(wr.agv.an(), @int2);
        Log.Information(wr.agv.aO(), @int2);
    }

    private static void CleanUpTempDirectories()
    {
        try
        {
            // Only directories in the user's temp folder that match the fixed search pattern are
            // deleted, each with all of its contents.
            foreach (var item in Directory.GetDirectories(Path.GetTempPath(), wr.agv.ao()))
            {
                // The try around each directory means a locked or in-use directory is logged and
                // skipped while the loop goes on with the rest.
                try
                {
                    Directory.Delete(item, recursive: true);
                }
                catch (Exception exception)
                {
                    Log.Warning(exception, wr.agv.aP(), item);
                }
            }
        }
        catch (Exception exception2)
        {
            // This outer catch covers a failure to list the temp folder itself; nothing is deleted
            // then.
            Log.Warning(exception2, wr.agv.ap());
        }
    }

    /// <summary>
    /// Encrypts the HTML files of a fixed directory through WallpaperHelper and logs the count it
    /// returns; a missing directory is only logged, and any exception is logged instead of thrown.
    /// </summary>
    private static void EncryptHtmlResources()
    {
        try
        {
            if (!Directory.Exists(wr.agv.aQ()))
            {
                Log.Warning(wr.agv.aq(), wr.agv.aQ());
                return;
            }
            Log.Information(wr.agv.aR(), wr.agv.aQ(), wr.agv.ar());
            var num = WallpaperHelper.EncryptHtmlDirectory(wr.agv.aQ(), wr.agv.ar());
            Log.Information(wr.agv.aS(), num);
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.@as());
        }
    }

    /// <summary>
    /// HTTP DNS is turned on only when the setting equals one of two fixed values, ignoring case;
    /// any other value, including a missing one, turns it off.
    /// </summary>
    private static void ConfigureHttpDns()
    {
        try
        {
            var @string = App.GetService<LogicSettingService>().GetString(wr.agv.aJ(), wr.agv.aT(), null);
            // Example: a null setting makes both Equals calls false, so flag is false and
            // SetOpen(false) runs.
            var flag = string.Equals(@string, wr.agv.at(), StringComparison.OrdinalIgnoreCase) || string.Equals(@string, wr.agv.aU(), StringComparison.OrdinalIgnoreCase);
            Log.Information(wr.agv.au(), @string, flag);
            if (flag)
            {
                HttpDnsManager.Init();
            }
            else
            {
                HttpDnsManager.SetOpen(open: false);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.aV());
        }
    }

    /// <summary>
    /// Reads a JSON object from settings and registers each property name with the non-blank
    /// strings of its array as failover entries.
    /// </summary>
    private static void RegisterCdnFailover()
    {
        try
        {
            var @string = App.GetService<LogicSettingService>().GetString(wr.agv.aJ(), wr.agv.av(), null);
            if (string.IsNullOrEmpty(@string))
            {
                Log.Warning(wr.agv.aW());
                return;
            }
            // JObject.Parse throws on malformed JSON or on JSON whose root is not an object; the
            // outer catch logs this before anything is registered.
            var jObject = JObject.Parse(@string);
            // An empty object {} has no values and is rejected with a warning.
            if (jObject == null || !((JToken)jObject).HasValues)
            {
                Log.Warning(wr.agv.aw());
                return;
            }
            var cdnFailoverRegistry = App.GetService<CdnFailoverRegistry>();
            foreach (var item in jObject.Properties())
            {
                // Property names are trimmed, and a blank name is skipped.
                var text = item.Name?.Trim();
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }
                // Only a non-empty array value qualifies; strings, nested objects and [] are
                // skipped.
                if (item.Value is not JArray { Count: > 0 } jArray)
                {
                    continue;
                }
                var list = new List<string>();
                foreach (var item2 in jArray)
                {
                    // Example: {"k": [" x ", "", "y"]} gives the list [x, y] and Register("k", [x,
                    // y]); an array holding only blanks registers nothing.
                    var text2 = ((object)item2)?.ToString()?.Trim();
                    if (!string.IsNullOrEmpty(text2))
                    {
                        list.Add(text2);
                    }
                }
                if (list.Count > 0)
                {
                    cdnFailoverRegistry.Register(text, list.ToArray());
                    Log.Information(wr.agv.aX(), text, list.Count);
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.ax());
        }
    }

    private void NotifyShellAndRefreshIcons()
    {
        // The shell is notified only when the OS build number is at least a build from settings;
        // with the default 0, every build qualifies. The desktop icon check runs either way.
        var @int = App.GetService<LogicSettingService>().GetInt(wr.agv.aY(), wr.agv.ay(), 0);
        if (Environment.OSVersion.Version.Build >= @int)
        {
            App.GetService<IWallpaperService>();
            var num = NativeMethods.SHChangeNotify(134217728, 0, 0, 0);
            Log.Information(wr.agv.aZ(), num);
        }
        RefreshDesktopIconIfNeeded(false);
    }

    /// <summary>
    /// Refreshes desktop icons only when they are not visible by default, the launch timing matches
    /// one of two fixed values or force is set, and the current OS version is listed in a setting.
    /// </summary>
    private void RefreshDesktopIconIfNeeded(bool force = false)
    {
        var openTiming = App.GetService<WallpaperPlayerService>().GetLaunchTiming();
        if (!DesktopUtil.DesktopIconVisibilityDefault && ((openTiming == wr.agv.aB() || openTiming == wr.agv.aa()) | force))
        {
            var @string = App.GetService<LogicSettingService>().GetString(wr.agv.aJ(), wr.agv.az(), null);
            if (!@string.IsNullOrEmpty())
            {
                // The setting is a separated list of OS version strings that must contain the
                // current version exactly; with entries A and B, version B refreshes the icons and
                // C does not.
                var source = @string.Split(wr.agv.BA(), StringSplitOptions.None);
                Log.Information(wr.agv.Ba(), @string);
                var text = EnviromentHelper.OsVersion();
                if (source.Contains(text))
                {
                    DesktopUtil.RefreshDesktopIcon();
                }
            }
        }
    }

    /// <summary>
    /// On failure the flag stays false, so OnNetworkChanged posts again after every reconnect until
    /// one post succeeds.
    /// </summary>
    private async Task PostOpenWallpaperAsync()
    {
        if (!openWallpaperPosted)
        {
            var apiResponse = await App.GetService<EngineClient>().PostOpenWallpaper();
            if (apiResponse.IsSuccess)
            {
                openWallpaperPosted = true;
            }
            else
            {
                Log.Error(wr.agv.La());
            }
        }
    }

    /// <summary>
    /// Runs after Initialize. It restores the wallpaper unless a particular deep link started the
    /// app, reports startup state, brings up tray, widgets, notifications, UI process and push
    /// connection, and starts the heartbeat.
    /// </summary>
    public void Launch(ServerArgs args)
    {
        ApplyTencentRegistrySettings();
        var deepLink = args.DeepLink;
        var startFrom = args.StartFrom;
        // Restore is skipped only when the argument is a deep link that contains a fixed marker;
        // every other start, including one with no deep link, restores, without waiting for the
        // result.
        if (!UriHelper.IsDeeplink(deepLink) || !deepLink.Contains(wr.agv.BB()))
        {
            Log.Information(wr.agv.Bb());
            RestoreWallpaperAsync(false, wr.agv.BC(), null);
        }
        var dictionary = new Dictionary<string, object>();
        dictionary[wr.agv.Bc()] = startFrom == wr.agv.aa();
        var autoStart = App.GetService<IUserSettingsService>().Settings.AutoStart;
        dictionary[wr.agv.BD()] = autoStart;
        var flag = WindowsStartup.IsAutoStart();
        var flag2 = WindowsStartup.IsServiceManual(wr.agv.Bd());
        var flag3 = WindowsStartup.IsStartupItemTaskMgnDisabled(wr.agv.ag());
        // Example: autostart on but not registered gives true; registered while IsServiceManual
        // and IsStartupItemTaskMgnDisabled are both true also gives true; registered with either
        // check false gives false.
        dictionary[wr.agv.BE()] = autoStart && (!flag || (flag2 && flag3));
        dictionary[wr.agv.P()] = IsBehaviorFlagEnabled();
        dictionary[wr.agv.Be()] = IsRegistryFlagOff();
        App.GetService<SensorsReporter>().Track(wr.agv.BF(), dictionary);
        Log.Information(wr.agv.Bf());
        App.GetService<SysTrayService>().InitializeTrayIcon();
        // A taskbar update re-creates the tray icon and runs a restore again; see
        // OnTaskbarUpdated.
        App.GetService<IDisplayService>().TaskbarUpdated += OnTaskbarUpdated;
        Log.Information(wr.agv.BG());
        // A widget initialization failure is logged and does not stop the rest of Launch.
        try
        {
            App.GetService<DesktopWidgetService>().Initialize();
            Log.Information(wr.agv.Bg());
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.BH());
        }
        SubscribeNotifications();
        NotifyUpgradeSuccess();
        App.GetService<UpgradeService>().CheckForceUpgrade();
        if (args.LaunchUI)
        {
            App.GetService<ProcessManager>().LaunchUIProcess(ServerArgs.ToCommandLineArgs(args));
        }
        if (UriHelper.IsDeeplink(deepLink))
        {
            App.GetService<MainRouterService>().NavigateTo(deepLink);
        }
        // In production, a failed file signature check exits the application.
        if (RuntimeUtils.IsProduction() && !WallpaperHelper.VerifyFilesSignagures())
        {
            Log.Information(wr.agv.Bh());
            App.ExitApplication();
        }
        heartbeatTimer.Tick += OnHeartbeatTick;
        // The heartbeat is started with 300000 ms, five minutes; each tick reports the usage since
        // the one before.
        heartbeatTimer.Start(300000);
        App.GetService<SensorsReporter>().PropertiesUpdated += OnPropertiesUpdated;
        App.GetService<SensorsReporter>().FCountInitFailed += OnFCountInitFailed;
        // Push operation messages get their handler before ConnectAsync below, so every message
        // received has a handler.
        App.GetService<PushService>().OpMessageHandler = App.GetService<PushMessageHandleService>().HandleMessage;
        // Only logged-in users and visitors get the visitor-setting upload and a push connection
        // now; other starts connect later through the token or visitor change events.
        if (App.GetService<IUserTokenReader, UserTokenReaderImpl>().IsLogin() || App.GetService<IUserTokenReader, UserTokenReaderImpl>().IsVisitor())
        {
            UpdateVisitorSettingAsync();
            App.GetService<PushService>().ConnectAsync();
        }
        App.GetService<GameAccountService>();
        PostOpenWallpaperAsync();
        // Shortcut management runs on the thread pool for every channel except one fixed channel,
        // compared ignoring case.
        if (!string.Equals(PackageUtils.AppChannel, wr.agv.BI(), StringComparison.OrdinalIgnoreCase))
        {
            ManageShortcutsAsync();
        }
    }

    /// <summary>
    /// Waits 2 seconds, then asks the game account service to make sure a fixed game id is bound; a
    /// null service or any exception only produces a warning.
    /// </summary>
    private static async Task EnsureGameBoundAsync()
    {
        try
        {
            await Task.Delay(TimeSpan.FromSeconds(2.0));
            var gameAccountService = App.GetService<GameAccountService>();
            if (gameAccountService == null)
            {
                Log.Warning(wr.agv.LP());
                return;
            }
            Log.Information(wr.agv.Lp(), wr.agv.Gy());
            var ensureBoundResult = await gameAccountService.EnsureBoundAsync(wr.agv.Gy());
            Log.Information(wr.agv.LQ(), wr.agv.Gy(), ensureBoundResult.Status, ensureBoundResult.Error);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, wr.agv.Lq());
        }
    }

    private async Task ManageShortcutsAsync()
    {
        await Task.Run(() => ShortcutHelper.ManageShortcuts());
    }

    /// <summary>
    /// Uploads all analytics properties as visitor settings, only while the token belongs to a
    /// visitor; it also runs each time the reporter's properties change.
    /// </summary>
    private async Task UpdateVisitorSettingAsync()
    {
        Log.Information(wr.agv.LR());
        if (!App.GetService<IUserTokenReader, UserTokenReaderImpl>().IsVisitor())
        {
            return;
        }
        var properties = App.GetService<SensorsReporter>().AllProperties();
        Log.Debug(wr.agv.Lr(), properties.JsonStringify());
        var apiResponse = await App.GetService<EngineClient>().UpdateVisitorSetting(new Dictionary<string, object>
        {
            { wr.agv.LS(), properties }
        });
        if (apiResponse.IsSuccess)
        {
            visitorSettingUpdated = true;
        }
    }

    private async Task ReportFCountInitFailedAsync(Dictionary<string, object> properties)
    {
        Log.Information(wr.agv.Ls());
        try
        {
            // Sends the properties as JSON in a client error post with the fixed code 60000; the
            // post is not awaited, so the catch only sees exceptions thrown before it returns its
            // task.
            App.GetService<EngineClient>().PostClientErrorAsync(60000, properties.JsonStringify(), wr.agv.C(), wr.agv.C(), wr.agv.bt());
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Waits one second and then restores; used after an engine player upgrade succeeds.
    /// </summary>
    private async Task DelayedRestoreWallpaperAsync(bool isRetry = false, string trigger = "engine_player_upgrade", string? sourceEventId = null)
    {
        await Task.Delay(1000);
        await RestoreWallpaperAsync(isRetry, trigger, sourceEventId);
    }

    /// <summary>
    /// Single entry for every restore attempt. Gates run in order: engine player present, not
    /// upgrading, logged in or visitor, version check after an overwrite install, restore needed,
    /// host window found, still needed. The first gate that fails ends the attempt, and the finally
    /// block logs the outcome and elapsed time under the attempt id.
    /// </summary>
    private async Task RestoreWallpaperAsync(bool isRetry = false, string trigger = "unknown", string? sourceEventId = null)
    {
        var restoreAttemptId = Guid.NewGuid().ToString(wr.agv.B());
        // A retry logs the current retry count as its attempt number; a first attempt logs 0.
        var attempt = isRetry ? restoreRetryCount : 0;
        WallpaperRestoreDiagnosticContext context = new WallpaperRestoreDiagnosticContext(restoreAttemptId, trigger, attempt, sourceEventId);
        Stopwatch stopwatch = Stopwatch.StartNew();
        // success and fail start as the values for an early return; each gate puts its own reason
        // in fail, and a completed restore replaces both.
        string success = wr.agv.LT();
        string fail = wr.agv.Lt();
        Log.Information(wr.agv.LU(), new object?[] { context.RestoreAttemptId, context.Trigger, context.Attempt, context.SourceEventId, isRetry });
        try
        {
            if (!App.GetService<EnginePlayerUpgradeService>().CheckEnginePlayerExist())
            {
                fail = wr.agv.Lu();
                Log.Warning(wr.agv.LV());
                return;
            }
            if (App.GetService<EnginePlayerUpgradeService>().IsUpgrading())
            {
                fail = wr.agv.Lv();
                Log.Warning(wr.agv.LW());
                return;
            }
            var userTokenReaderImpl = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
            // Token state is refreshed first, so a login change since the last read counts.
            userTokenReaderImpl.Refresh();
            if (!userTokenReaderImpl.IsLogin() && !userTokenReaderImpl.IsVisitor())
            {
                fail = wr.agv.Lw();
                Log.Warning(wr.agv.LX());
                return;
            }
            // Only after an overwrite install does the restore check the engine player version; an
            // Upgrading status ends the attempt, and the upgrade-success handler later clears the
            // flag and restores again.
            if (RegistryHelper.CheckOnceFlagOnOverwriteInstall())
            {
                if ((await App.GetService<EnginePlayerUpgradeService>().CheckEnginePlayerVersion()).Status == CheckEnginePlayerVersionResp.EnginePlayerStatus.Upgrading)
                {
                    fail = wr.agv.Lx();
                    Log.Information(wr.agv.LY());
                    return;
                }
                Log.Information(wr.agv.Ly());
            }
            else
            {
                Log.Information(wr.agv.LZ());
            }
            // This first check also sets needLaunchEnginePlayer, and a true value is reported even
            // when no restore follows.
            bool needRestore = App.GetService<IWallpaperService>().NeedRestoreWallpaper(out needLaunchEnginePlayer, context);
            if (needLaunchEnginePlayer)
            {
                Log.Warning(wr.agv.Lz());
                ReportEnginePlayerMissingAsync();
            }
            if (!needRestore)
            {
                fail = wr.agv.lA();
                Log.Warning(wr.agv.la());
                // When no restore is needed, a preview restore check may still send an analytics
                // event of its own.
                if (App.GetService<IWallpaperService>().CheckAndReportPreviewXRestore())
                {
                    App.GetService<SensorsReporter>().Track(wr.agv.lB(), (Dictionary<string, object>?)null);
                }
                return;
            }
            // A restore needs a window of a fixed class; without it the attempt ends here.
            if (NativeMethods.FindWindow(wr.agv.E(), (string?)null) == IntPtr.Zero)
            {
                fail = wr.agv.lb();
                Log.Warning(wr.agv.lC());
                return;
            }
            Log.Warning(wr.agv.lc());
            // The need is checked a second time just before restoring, so changes made during the
            // steps above count; the out value is discarded this time.
            if (!App.GetService<IWallpaperService>().NeedRestoreWallpaper(out bool _, context))
            {
                fail = wr.agv.lD();
                Log.Warning(wr.agv.ld());
                return;
            }
            Log.Information(wr.agv.lE());
            // A registry carousel index above 0 restores the carousel; 0, a missing value or a
            // non-number (SafeInt gives 0) restores a single wallpaper.
            int carouselIndex = LangExtensions.SafeInt(RegistryHelper.GetCarouselRegistryValue(wr.agv.le()), 0);
            if (carouselIndex > 0)
            {
                await RestoreCarouselAsync(carouselIndex);
            }
            else
            {
                await RestoreWallpaperOnceAsync(isRetry, context);
            }
            success = wr.agv.lF();
            fail = wr.agv.lf();
        }
        catch (Exception ex)
        {
            // An exception turns success into a failure marker and puts the exception type name,
            // such as InvalidOperationException, in fail.
            success = wr.agv.lG();
            fail = ex.GetType().Name;
            Log.Error(ex, wr.agv.lg(), context.RestoreAttemptId);
        }
        finally
        {
            stopwatch.Stop();
            Log.Information(wr.agv.lH(), new object?[] { context.RestoreAttemptId, context.Trigger, context.Attempt, context.SourceEventId, success, fail, stopwatch.ElapsedMilliseconds });
        }
    }

    private async Task RestoreCarouselAsync(int carouselIndex)
    {
        // A carousel restore requires login; a visitor returns here with no start event and no
        // pending report.
        if (!App.GetService<IUserTokenReader, UserTokenReaderImpl>().IsLogin())
        {
            Log.Information(wr.agv.Lg());
            return;
        }
        var dictionary = new Dictionary<string, object>();
        dictionary[wr.agv.Bc()] = serverArgs?.StartFrom == wr.agv.aa();
        dictionary[wr.agv.BD()] = App.GetService<IUserSettingsService>().Settings.AutoStart;
        var carouselWallpaper = App.GetService<WallpaperCarouselService>().GetCurrentCarouselWallpaper();
        dictionary[wr.agv.Kh()] = carouselWallpaper != null ? carouselWallpaper.Type.FormatStr() : null;
        dictionary[wr.agv.CQ()] = wr.agv.Cp();
        // Pending is set before the start event, so every report path sees a restore in progress.
        restoreReportPending = true;
        App.GetService<SensorsReporter>().Track(wr.agv.LH(), dictionary);
        App.GetService<WallpaperCarouselService>().Restore(carouselIndex);
        dictionary[wr.agv.ga()] = wr.agv.C();
        dictionary[wr.agv.BS()] = TimeUtils.GetSpan(processStartTimestamp);
        dictionary[wr.agv.Lh()] = DateTime.Now;
        // restoreSucceeded is set to true once Restore returns; Restore gives back no result for
        // this method to check.
        restoreSucceeded = true;
        restoreReportProperties = dictionary;
        ReportRestoreResultAsync(false);
    }

    private async Task RestoreWallpaperOnceAsync(bool isRetry, WallpaperRestoreDiagnosticContext context)
    {
        var dictionary = new Dictionary<string, object>();
        dictionary[wr.agv.Bc()] = serverArgs?.StartFrom == wr.agv.aa();
        dictionary[wr.agv.BD()] = App.GetService<IUserSettingsService>().Settings.AutoStart;
        var wallpaperLayout = App.GetService<IUserSettingsService>().WallpaperLayout;
        // The type of the first layout entry's wallpaper goes into the report; an empty layout
        // leaves the key out.
        if (wallpaperLayout.Count > 0)
        {
            dictionary[wr.agv.Kh()] = wallpaperLayout[0].Wallpaper?.WallpaperInfo?.Type.FormatStr() ?? string.Empty;
        }
        dictionary[wr.agv.CQ()] = wr.agv.Co();
        restoreReportPending = true;
        App.GetService<SensorsReporter>().Track(wr.agv.LH(), dictionary);
        var resp = await App.GetService<IWallpaperService>().RestoreWallpaperOnceAsync(isRetry, context);
        // A null response returns without storing a result.
        if (resp == null)
        {
            Log.Warning(wr.agv.LI());
            return;
        }
        // A failure schedules one delayed retry instead of a report when the error code is not
        // 20127, fewer than 2 retries have started and no timer exists; the timer first fires
        // after 60000 ms. Trace: a first failure with count 0 creates the timer, whose tick sets
        // count to 1, pauses it and retries; if that retry fails, the timer field is still set, so
        // this test is false and the failure is reported.
        if (!resp.Sucecss && resp.ErrCode != 20127 && restoreRetryCount < 2 && restoreRetryTimer == null)
        {
            Log.Information(wr.agv.Li(), restoreRetryCount);
            restoreRetryTimer = new System.Threading.Timer(OnRestoreRetryTimer, null, 60000, 60000);
            return;
        }
        if (resp.Sucecss)
        {
            WindowHelper.CheckPPTModeAndModify();
        }
        dictionary[wr.agv.ga()] = resp.ErrMsg;
        dictionary[wr.agv.BS()] = TimeUtils.GetSpan(processStartTimestamp);
        dictionary[wr.agv.Lh()] = DateTime.Now;
        // The stored outcome is reported at once or, without network, after the next reconnect.
        restoreSucceeded = resp.Sucecss;
        restoreReportProperties = dictionary;
        ReportRestoreResultAsync(false);
    }

    private bool EnsureSingleInstance(bool restart)
    {
        // When another instance already holds the single-instance name, a restart goes on running
        // beside it, while a normal start exits directly and returns false.
        if (!SingleInstance.InitializeAsFirstInstance<ISingleInstance>(App.Current, wr.agv.Bi(), restart))
        {
            Log.Information(wr.agv.BJ(), wr.agv.Bi());
            if (!restart)
            {
                App.ExitDirectly();
                return false;
            }
            Log.Information(wr.agv.Bj());
        }
        return true;
    }

    private void ApplyTencentRegistrySettings()
    {
        RegistryHelper.SetOnceFlagOnTencentInfo(false);
        RegistryHelper.TryAddWhiteListToTencentDesktopGoRegistry();
    }

    /// <summary>
    /// Last step of Shutdown: turns keep-alive off, releases the single-instance registration and
    /// releases the wallpaper mutex.
    /// </summary>
    private static void CleanupOnExit()
    {
        Log.Information(wr.agv.BK());
        AppSystemConfig.KeepAlive = false;
        Log.Information(wr.agv.Bk(), wr.agv.Bi());
        SingleInstance.Cleanup();
        ReleaseWallpaperMutex();
    }

    /// <summary>
    /// Handles a later launch's arguments with only Launch's deep-link and UI-launch steps; nothing
    /// is restored or reported.
    /// </summary>
    public void HandleSecondLaunch(ServerArgs args)
    {
        var deepLink = args.DeepLink;
        if (UriHelper.IsDeeplink(deepLink))
        {
            App.GetService<MainRouterService>().NavigateTo(deepLink);
        }
        if (args.LaunchUI)
        {
            App.GetService<ProcessManager>().LaunchUIProcess(ServerArgs.ToCommandLineArgs(args));
        }
    }

    public void Shutdown()
    {
        Log.Information(wr.agv.BL());
        // The exit report comes first, while the reporter and services still run; it also stops
        // the heartbeat.
        ReportAppExit();
        try
        {
            // Guarded so a failure closing the game login window does not stop the rest of the
            // shutdown.
            App.GetService<GameAccountService>()?.CloseLoginWindowOnAppTerminate();
        }
        catch (Exception exception)
        {
            Log.Error(exception, wr.agv.Bl());
        }
        Log.Information(wr.agv.BM());
        ((IDisposable)App.GetService<IWallpaperService>()).Dispose();
        SceneWallpaper.ForceCleanupMusicPlayerWatcher();
        ExitMusicPlayerIfIdle();
        App.GetService<WallpaperPlayerService>().StopService();
        App.GetService<PushNotificationService>().StopService();
        StreamJsonRpcServer<WallpaperRpcService>.StopRpcServer();
        StreamJsonRpcServer<CommonService>.StopRpcServer();
        App.GetService<EnginePlayerUpgradeService>().Stop();
        App.GetService<DisplayDriverWatchService>().Dispose();
        CleanupOnExit();
    }

    /// <summary>
    /// Sends exit to the music player only when its global mutex exists and its per-user mutex does
    /// not; in every other case, including an exception, the player is left running.
    /// </summary>
    private void ExitMusicPlayerIfIdle()
    {
        try
        {
            if (!GlobalMutexExists(wr.agv.Bm()))
            {
                Log.Information(wr.agv.BN());
                return;
            }
            if (UserMutexExists(wr.agv.Bn()))
            {
                Log.Information(wr.agv.BO());
                return;
            }
            Log.Information(wr.agv.Bo());
            SendMusicPlayerExit();
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.BP());
        }
    }

    /// <summary>
    /// Tests existence by opening the mutex under a fixed prefix and disposing the handle at once,
    /// so the test holds nothing. A missing mutex gives false; any other error, such as denied
    /// access, is logged and also gives false.
    /// </summary>
    private static bool GlobalMutexExists(string name)
    {
        try
        {
            using (Mutex.OpenExisting(wr.agv.Bp() + name))
            {
                return true;
            }
        }
        catch (WaitHandleCannotBeOpenedException)
        {
            return false;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, wr.agv.BQ(), name);
            return false;
        }
    }

    private static bool UserMutexExists(string name)
    {
        // The user name is appended to the base name, so name N and user u give Nu.
        var text = name + Environment.UserName;
        try
        {
            using (Mutex.OpenExisting(text))
            {
                return true;
            }
        }
        catch (WaitHandleCannotBeOpenedException)
        {
            return false;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, wr.agv.Bq(), text);
            return false;
        }
    }

    private static void SendMusicPlayerExit()
    {
        MusicPlayerLauncher.SendExit();
    }

    /// <summary>
    /// Sends a final heartbeat-style event with the seconds since the last tick, then the whole
    /// run's length in seconds, then TrackBlock with cleanDatas.
    /// </summary>
    private void ReportAppExit()
    {
        Log.Information(wr.agv.BR());
        AppSystemConfig.KeepAlive = false;
        Log.Information(wr.agv.Br());
        // The heartbeat is stopped before the final report, so no tick overlaps it.
        heartbeatTimer.Stop();
        var dictionary = new Dictionary<string, object>();
        dictionary[wr.agv.BS()] = TimeUtils.GetSpanInSeconds(heartbeatTimestamp);
        dictionary[wr.agv.Bs()] = FindInstalledApps();
        dictionary[wr.agv.BT()] = PowerHelper.IsPower;
        dictionary[wr.agv.P()] = IsBehaviorFlagEnabled();
        dictionary[wr.agv.Be()] = IsRegistryFlagOff();
        App.GetService<SensorsReporter>().Track(wr.agv.Bt(), dictionary);
        App.GetService<SensorsReporter>().Track(wr.agv.BU(), wr.agv.BS(), TimeUtils.GetSpanInSeconds(launchTimestamp));
        Log.Information(wr.agv.Bu());
        App.GetService<SensorsReporter>().TrackBlock(cleanDatas: true);
    }

    /// <summary>
    /// Second shutdown phase: closes the tray, flushes analytics, blocks the calling thread for 2
    /// seconds, unregisters from the event bus and closes the logger last, so every earlier step
    /// can still log.
    /// </summary>
    public void FinishShutdown()
    {
        App.GetService<SysTrayService>().CloseTrayIcon();
        App.GetService<SensorsReporter>().Flush();
        Thread.Sleep(2000);
        App.GetService<EventBusService>().Unregister(this);
        CloseLogger();
    }

    private void OnNetworkChanged(object? sender, bool connected)
    {
        Log.Information(wr.agv.BV());
        App.GetService<SensorsReporter>().OnNetworkStatusChanged();
        // On disconnect only the reporter is told; every retry below waits for a connected state.
        if (!connected)
        {
            Log.Information(wr.agv.Bv());
            return;
        }
        PostOpenWallpaperAsync();
        // With networkRestored true, the report waits 15 seconds and is sent even if the
        // availability check fails.
        ReportRestoreResultAsync(true);
        Log.Information(wr.agv.BW());
        // Syncs a fixed list of groups, shorter than the startup sync; UpdateTimer runs when the
        // sync task completes, whatever its result.
        App.GetService<LogicSettingService>().SyncGroups(new string[] { wr.agv.Bw(), wr.agv.BX(), wr.agv.Bx(), wr.agv.BY(), wr.agv.By(), wr.agv.aH(), wr.agv.aY(), wr.agv.BZ(), wr.agv.Bz(), wr.agv.aJ(), wr.agv.bA(), LogicSettings.Group.WALLPAPER_PUSH, ShareSettingsKeys.Group }).ContinueWith(delegate
        {
            App.GetService<PushNotificationService>().UpdateTimer();
        });
        Log.Information(wr.agv.ba());
        App.GetService<EnginePlayerUpgradeService>().CheckEnginePlayerVersion();
        ResumeCarouselIfNeededAsync();
    }

    private async Task ResumeCarouselIfNeededAsync()
    {
        // Only a paused carousel is restarted, and only when the settings service confirms the
        // network is available.
        if (App.GetService<WallpaperCarouselService>().CurrentStatus() != CarouselStatus.Paused)
        {
            Log.Information(wr.agv.lh());
            return;
        }
        if (!await App.GetService<LogicSettingService>().CheckNetworkAvailable())
        {
            Log.Warning(wr.agv.lI());
            return;
        }
        App.GetService<WallpaperCarouselService>().Start(null);
    }

    private async Task ReportEnginePlayerMissingAsync()
    {
        // Tracks the missing engine player with the StartFrom and autostart flags and a fixed
        // reason value.
        var dictionary = new Dictionary<string, object>();
        dictionary[wr.agv.Bc()] = serverArgs?.StartFrom == wr.agv.aa();
        dictionary[wr.agv.BD()] = App.GetService<IUserSettingsService>().Settings.AutoStart;
        dictionary[wr.agv.ga()] = wr.agv.LB();
        App.GetService<SensorsReporter>().Track(wr.agv.Lb(), dictionary);
    }

    private async Task ReportRestoreResultAsync(bool networkRestored = false)
    {
        // A restore with no pending result, or one already reported, stops here.
        if (!restoreReportPending)
        {
            Log.Warning(wr.agv.LC());
            return;
        }
        if (networkRestored)
        {
            // After a reconnect the report waits 15 seconds; pending is checked again because
            // another call may have sent it during the wait.
            await Task.Delay(15000);
        }
        if (!restoreReportPending)
        {
            Log.Warning(wr.agv.Lc());
            return;
        }
        var networkAvailable = await App.GetService<LogicSettingService>().CheckNetworkAvailable();
        // Without network, a normal call returns and leaves the result pending, so the next
        // reconnect sends it.
        if (!networkRestored && !networkAvailable)
        {
            Log.Warning(wr.agv.LD());
            return;
        }
        // Cleared before tracking, so another call stops at one of the pending checks.
        restoreReportPending = false;
        // Records which path sent the result and the engine's current start mode.
        restoreReportProperties![wr.agv.bG()] = networkRestored ? wr.agv.LE() : wr.agv.Ld();
        restoreReportProperties[wr.agv.Kj()] = App.GetService<WallpaperPlayerService>().CurrentEngineStartMode();
        if (restoreSucceeded)
        {
            App.GetService<SensorsReporter>().Track(wr.agv.Le(), restoreReportProperties);
        }
        else
        {
            App.GetService<SensorsReporter>().Track(wr.agv.LF(), restoreReportProperties);
            Log.Error(wr.agv.Lf());
            // A failed restore also uploads the recent user logs.
            UploadRecentLogs();
        }
        // Runs after both outcomes: when the wallpaper owner check fails, every wallpaper is
        // closed and an unauthorized notification is sent.
        if (await App.GetService<IWallpaperService>().CheckWallpaperOwner())
        {
            Log.Information(wr.agv.LG());
            return;
        }
        App.GetService<IWallpaperService>().CloseAllWallpapers(false);
        App.GetService<NotificationService>().SendUnauthorizedNotification();
    }

    private void UploadRecentLogs()
    {
        try
        {
            // The range runs from midnight of the previous day to now; at 10:00 it covers 34
            // hours. The upload is not awaited, so only exceptions thrown before it returns reach
            // the catch.
            var now = DateTime.Now;
            var userTokenReaderImpl = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
            App.GetService<TraceReportService>().UploadUserLogsAsync(userTokenReaderImpl.GetUserId(), now.Date.AddDays(-1.0), now);
        }
        catch (Exception exception)
        {
            Log.Error(exception, wr.agv.bB());
        }
    }

    public async void OnEvent(TokenInfoChangedEvent e)
    {
        var userTokenReaderImpl = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
        userTokenReaderImpl.Refresh();
        // The push connection is always dropped and only reconnected for a logged-in user or
        // visitor.
        App.GetService<PushService>().Cancel();
        if (userTokenReaderImpl.IsLogin() || userTokenReaderImpl.IsVisitor())
        {
            App.GetService<PushService>().ConnectAsync();
        }
        if (!userTokenReaderImpl.IsLogin())
        {
            // A carousel restore requires login, so a token without login stops the carousel.
            App.GetService<WallpaperCarouselService>().Stop(true, false);
        }
        App.GetService<SensorsReporter>().Flush();
        App.GetService<SensorsReporter>().UpdateUserProfileSet();
        // Scope tags are set again so Sentry picks up the new user id.
        StartSentryScopeUpdate();
    }

    public async void OnEvent(UserInfoChangedEvent e)
    {
        App.GetService<SensorsReporter>().Flush();
        App.GetService<SensorsReporter>().UpdateUserProfileSet();
    }

    public void OnEvent(UserBehaviorChangedEvent e)
    {
        // Refreshes the user behavior reader whenever behavior data changes.
        App.GetService<IUserBehaviorReader, UserBehaviorReaderImpl>().Refresh();
    }

    public async void OnEvent(VisitorInfoChangedEvent e)
    {
        var userTokenReaderImpl = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
        userTokenReaderImpl.Refresh();
        // Same reconnection as for a token change, plus the visitor-setting upload; the carousel
        // is left running.
        App.GetService<PushService>().Cancel();
        if (userTokenReaderImpl.IsLogin() || userTokenReaderImpl.IsVisitor())
        {
            UpdateVisitorSettingAsync();
            App.GetService<PushService>().ConnectAsync();
        }
        App.GetService<SensorsReporter>().Flush();
        App.GetService<SensorsReporter>().UpdateUserProfileSet();
    }

    public void OnEvent(WallpaperChangeEvent e)
    {
        // Raised from OnWallpaperChanged: set is true while any wallpaper exists, which keeps the
        // named mutex present.
        if (e.set)
        {
            CreateWallpaperMutex();
        }
        else
        {
            ReleaseWallpaperMutex();
        }
    }

    /// <summary>
    /// Disposing closes this process's handle; under the Windows rules for named mutexes, the name
    /// stays visible while any other process still holds a handle.
    /// </summary>
    private static void ReleaseWallpaperMutex()
    {
        if (wallpaperMutex == null)
        {
            return;
        }
        try
        {
            wallpaperMutex.Dispose();
            wallpaperMutex = null;
        }
        catch (Exception exception)
        {
            Log.Warning(wr.agv.bb(), exception.ToString());
        }
    }

    private static void CreateWallpaperMutex()
    {
        if (wallpaperMutex == null)
        {
            // Created once and never acquired (initiallyOwned false); only its existence under the
            // name matters, and creating it when the name already exists opens that mutex.
            wallpaperMutex = new Mutex(initiallyOwned: false, wr.agv.bC());
        }
    }

    private void StartSentryScopeUpdate()
    {
        // Runs the scope update on the thread pool, off the caller's thread.
        Task.Run(UpdateSentryScope);
    }

    public void OnEvent(AppSettingsChangedEvent e)
    {
        // Reloads all user settings when the app settings change.
        App.GetService<IUserSettingsService>().LoadAll();
    }

    public void OnEvent(AudioDeviceChangedEvent e)
    {
    }

    public void OnEvent(GameAccountBindTipsEvent e)
    {
        // Events without a game id are ignored; the same holds for the privacy tips event below.
        if (e == null || string.IsNullOrEmpty(e.GameId))
        {
            return;
        }
        Log.Information(wr.agv.bc(), e.GameId, e.WallpaperId);
        App.GetService<DesktopWidgetService>().ShowBubble(e);
    }

    public void OnEvent(GamePrivacyTipsEvent e)
    {
        if (e == null || string.IsNullOrEmpty(e.GameId))
        {
            return;
        }
        Log.Information(wr.agv.bD(), e.GameId, e.WallpaperId);
        App.GetService<DesktopWidgetService>().ShowPrivacyBubble(e);
    }

    public void OnEvent(DesktopWidgetVisibleNotifyBackendEvent e)
    {
        Log.Information(wr.agv.bd(), e.Visible);
        App.GetService<DesktopWidgetService>().CloseBubbleOnUiThread();
    }

    public void OnEvent(ShareRecordStateChangedEvent e)
    {
        Log.Information(wr.agv.bE(), e.State, e.Stage);
        var dSW = App.GetService<DesktopWidgetService>();
        // Widget calls are marshalled to the UI thread. Generated uses WallpaperName, falling back
        // to WallpaperTitle, and a fixed default when GameId is null; FailedByGameExit passes an
        // empty id and code 0 when they are null; any other state does nothing.
        App.Current.RunInUIThread(delegate
        {
            switch (e.State)
            {
                case ShareRecordState.PreRecording:
                    dSW.ShowShareRecording(e.SessionId, e.IsVideoWallpaper);
                    break;
                case ShareRecordState.Recording:
                    dSW.OnShareRecordingStateChanged();
                    break;
                case ShareRecordState.Generated:
                    dSW.HideShareRecording();
                    dSW.OpenShareResult(e.WallpaperId, e.WallpaperName ?? e.WallpaperTitle, e.UserNickname, e.OutputPath, e.GameId ?? wr.agv.C());
                    break;
                case ShareRecordState.FailedByGameExit:
                    dSW.HideShareRecording();
                    dSW.OpenShareFailed(e.WallpaperId ?? string.Empty, e.ErrorCode.GetValueOrDefault(), e.ErrorMessage);
                    break;
                case ShareRecordState.Uploading:
                    dSW.HideShareRecording();
                    break;
            }
        });
    }

    public async void OnEvent(AudioMuteStatusChangedEvent e)
    {
        Log.Information(wr.agv.kz());
        App.GetService<SysTrayService>().RefreshMuteStatus();
        // The tray's mute state is refreshed before the playback monitor's mute state is awaited.
        await App.GetService<IPlaybackMonitorService>().RefreshMuteStateAsync();
    }

    private void NotifyUpgradeSuccess()
    {
        // Runs once per version: a record with HasLaunched 0 triggers the notification, then
        // HasLaunched is set to 1 and saved; a missing record does nothing.
        var versionInformation = LauncherRepository.VersionInformation(PackageUtils.VersionCode);
        if (versionInformation != null && versionInformation.HasLaunched == 0)
        {
            App.GetService<NotificationService>().SendUpgradeSuccessNotification(versionInformation.VersionName);
            versionInformation.HasLaunched = 1;
            LauncherRepository.SetVersionInformation(versionInformation);
        }
    }

    private void SubscribeNotifications()
    {
        App.GetService<NotificationService>().NotificationActivated += OnNotificationActivated;
    }

    private void OnNotificationActivated(object? sender, string arguments)
    {
        var dictionary = new Dictionary<string, string>();
        // Parses a query-like string: "a=1&b=2" gives {a:1, b:2}; a segment without exactly one
        // '=', such as "x" or "x=y=z", is dropped, and a repeated key keeps its last value.
        foreach (var item in arguments.Split('&'))
        {
            var array = item.Split('=');
            if (array.Length == 2)
            {
                dictionary[array[0]] = array[1];
            }
        }
        if (dictionary.IsNullOrEmpty())
        {
            return;
        }
        // The fixed action key picks one branch below; an empty value does nothing.
        var text = dictionary[wr.agv.be()];
        if (text.IsNullOrEmpty())
        {
            return;
        }
        if (text == wr.agv.bF())
        {
            App.GetService<SensorsReporter>().Track(wr.agv.bf(), wr.agv.bG(), wr.agv.bg());
            App.Reboot();
            return;
        }
        if (text == wr.agv.bH())
        {
            System.Diagnostics.Process.Start(new ProcessStartInfo(wr.agv.bh()) { UseShellExecute = true });
            return;
        }
        if (text == wr.agv.bI())
        {
            App.GetService<SensorsReporter>().Track(wr.agv.bi(), wr.agv.bG(), wr.agv.bg());
            var id = dictionary[wr.agv.bJ()];
            // The id from the arguments sits between a fixed prefix and a fixed suffix of the UI
            // command line; id 42 gives prefix + 42 + suffix.
            App.GetService<ProcessManager>().LaunchUIProcess(wr.agv.bj() + id + wr.agv.bK());
            return;
        }
        if (text == wr.agv.bk())
        {
            App.GetService<ProcessManager>().LaunchUIProcess(wr.agv.bL());
            return;
        }
        if (text == wr.agv.bl())
        {
            App.GetService<ProcessManager>().LaunchUIProcess(wr.agv.C());
        }
    }

    /// <summary>
    /// Registered as a Sentry exception processor in ConfigureSentryOptions; each exception it is
    /// given is logged and marks the app as having crashed on its last run.
    /// </summary>
    public void Process(Exception? exception, SentryEvent sentryEvent)
    {
        Log.Error(exception, wr.agv.bM());
        App.GetService<IUserBehaviorReader, UserBehaviorReaderImpl>().HasAppLastCrashed = true;
    }

    /// <summary>
    /// Any error during Init is logged and leaves sentryInitialized false; the scope is filled on
    /// the thread pool.
    /// </summary>
    private void InitializeSentry()
    {
        try
        {
            SentrySdk.Init(ConfigureSentryOptions);
            Task.Run(InitialSentryScope);
            sentryInitialized = true;
        }
        catch (Exception exception)
        {
            Log.Error(exception, wr.agv.bm());
        }
    }

    /// <summary>
    /// An AggregateException is judged by its inner exceptions; any other exception is true when
    /// its own stack trace or one in its InnerException chain contains a fixed marker.
    /// </summary>
    private static bool HasIgnoredStackFrame(Exception? exception)
    {
        if (exception == null)
        {
            return false;
        }
        if (exception is AggregateException ex)
        {
            return ex.InnerExceptions.Any(HasIgnoredStackFrame);
        }
        for (var ex2 = exception; ex2 != null; ex2 = ex2.InnerException)
        {
            if (ex2.StackTrace?.Contains(wr.agv.bN()) ?? false)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches the exception, every inner exception of an AggregateException and the
    /// InnerException chain for an instance of TException or a subclass.
    /// </summary>
    private static bool ContainsException<TException>(Exception? ex) where TException : Exception
    {
        if (ex == null)
        {
            return false;
        }
        if (ex is TException)
        {
            return true;
        }
        if (ex is AggregateException ex2)
        {
            return ex2.InnerExceptions.Any(ContainsException<TException>);
        }
        return ContainsException<TException>(ex.InnerException);
    }

    /// <summary>
    /// True for an IOException, or an HttpRequestException wrapping one, whose message contains one
    /// of three fixed texts; deeper nesting is not searched, except through AggregateException.
    /// </summary>
    private static bool IsNetworkIoException(Exception? exception)
    {
        if (exception == null)
        {
            return false;
        }
        if (exception is AggregateException ex)
        {
            return ex.InnerExceptions.Any(IsNetworkIoException);
        }
        if (exception is HttpRequestException { InnerException: IOException ex2 })
        {
            return ex2.Message.Contains(wr.agv.bn()) || ex2.Message.Contains(wr.agv.bO()) || ex2.Message.Contains(wr.agv.bo());
        }
        if (exception is IOException ex3)
        {
            return ex3.Message.Contains(wr.agv.bn()) || ex3.Message.Contains(wr.agv.bO()) || ex3.Message.Contains(wr.agv.bo());
        }
        return false;
    }

    /// <summary>
    /// Returning null drops the event before it is sent. Fatal events are always kept; unhandled
    /// ones are kept unless a fixed mechanism type is present; the rest are dropped when they hit
    /// an ignored frame, a lost connection or network IO.
    /// </summary>
    private static SentryEvent? FilterSentryEvent(SentryEvent sentryEvent, SentryHint hint)
    {
        if (sentryEvent.Level == SentryLevel.Fatal)
        {
            return sentryEvent;
        }
        // Example: an unhandled exception with a different mechanism type is kept here, while one
        // with the fixed type goes on to the filters below.
        var hasMechanism = sentryEvent.SentryExceptions?.Any((SentryException e) => e.Mechanism?.Type == wr.agv.CX()) ?? false;
        if (!hasMechanism)
        {
            var hasUnhandled = sentryEvent.SentryExceptions?.Any((SentryException e) => e.Mechanism?.Handled == false) ?? false;
            if (hasUnhandled)
            {
                return sentryEvent;
            }
        }
        if (HasIgnoredStackFrame(sentryEvent.Exception))
        {
            Log.Warning(wr.agv.ki(), sentryEvent.Exception?.GetType().Name);
            return null;
        }
        if (ContainsException<ConnectionLostException>(sentryEvent.Exception))
        {
            Log.Warning(wr.agv.kJ());
            return null;
        }
        if (IsNetworkIoException(sentryEvent.Exception))
        {
            Log.Warning(wr.agv.kj());
            return null;
        }
        return sentryEvent;
    }

    private void ConfigureSentryScope()
    {
        try
        {
            // Tags CPU, GPU and version, and sets device and user ids; called on the thread pool
            // at startup and after each token change.
            SentrySdk.ConfigureScope(delegate (Scope scope)
            {
                scope.SetTag(wr.agv.kK(), wr.agv.ag());
                scope.SetTag(wr.agv.iZ(), DeviceUtils.GetCpuName());
                scope.SetTag(wr.agv.Kd(), DeviceUtils.GetGpuName());
                scope.SetTag(wr.agv.kk(), PackageUtils.DevVersionName);
                scope.User.Other[wr.agv.kL()] = App.GetService<IUserTokenReader>().GetDeviceId();
                scope.User.Id = App.GetService<IUserTokenReader>().GetUserId();
            });
            Log.Information(wr.agv.bP());
        }
        catch (Exception exception)
        {
            Log.Error(exception, wr.agv.bp());
        }
    }

    public static void InitializeLogger()
    {
        // Static, so it can be called without an instance; starts Serilog through LogHelper under
        // a fixed name.
        LogHelper.InitLogger(wr.agv.bQ());
    }

    private static void CloseLogger()
    {
        Log.Information(wr.agv.bq());
        // After CloseAndFlush, Serilog's static Log discards further messages, which is why this
        // runs last in FinishShutdown.
        Log.CloseAndFlush();
    }

    /// <summary>
    /// Not awaited by InitializeServices: everything up to the 200 ms delay runs on the caller's
    /// thread, and the rest runs after the delay as a continuation.
    /// </summary>
    private async Task SubscribeServiceEventsAsync()
    {
        var enginePlayerUpgradeService = App.GetService<EnginePlayerUpgradeService>();
        enginePlayerUpgradeService.EnginePlayerUpgradeFailed += OnEnginePlayerUpgradeFailed;
        enginePlayerUpgradeService.EnginePlayerUpgradeInfomationChanged += OnEnginePlayerUpgradeInformationChanged;
        // The version check starts after its handlers are attached, so its result events reach
        // them.
        enginePlayerUpgradeService.CheckEnginePlayerVersion();
        IWallpaperService wallpaperService = App.GetService<IWallpaperService>();
        wallpaperService.WallpaperChanged += OnWallpaperChanged;
        wallpaperService.ReportError += OnReportError;
        wallpaperService.ReportErrorWithMessage += OnReportErrorWithMessage;
        wallpaperService.WallpaperRestoreCarousel += OnWallpaperRestoreCarousel;
        App.GetService<IPlaybackMonitorService>();
        App.GetService<IPlaybackMonitorService>().SceneWallpaperResumed += OnSceneWallpaperResumed;
        App.GetService<IPlaybackMonitorService>().CompetingWallpaperDetected += OnCompetingWallpaperDetected;
        WallpaperCarouselService carouselService = App.GetService<WallpaperCarouselService>();
        carouselService.CarouselStatusChanged += OnCarouselStatusChanged;
        carouselService.CarouselWallpaperChanged += OnCarouselWallpaperChanged;
        carouselService.CarouselWallpaperError += OnCarouselWallpaperError;
        carouselService.CarouselWallpaperStatusChanged += OnCarouselWallpaperStatusChanged;
        carouselService.CarouselWallpaperNotification += OnCarouselWallpaperNotification;
        carouselService.CarouselWallpaperReport += OnCarouselWallpaperReport;
        Log.Information(wr.agv.kW(), Environment.CurrentManagedThreadId);
        await Task.Delay(200);
        Log.Information(wr.agv.kw(), Environment.CurrentManagedThreadId);
        SilentUpgradeService silentUpgradeService = App.GetService<SilentUpgradeService>();
        silentUpgradeService.NewSilentVersionReady += OnNewSilentVersionReady;
        silentUpgradeService.SilentUpgradeFailed += OnSilentUpgradeFailed;
        PluginsUpgradeService pluginsUpgradeService = App.GetService<PluginsUpgradeService>();
        pluginsUpgradeService.PluginUpgradeFailed += OnPluginUpgradeFailed;
        pluginsUpgradeService.PluginUpgradeInfomationChanged += OnPluginUpgradeInformationChanged;
        // The plugin upgrade starts only after its failure and change handlers are attached.
        pluginsUpgradeService.StartSilentUpgrade();
    }

    /// <summary>
    /// async void handlers such as this one catch everything themselves, since an exception
    /// escaping an async void method cannot be caught by the caller.
    /// </summary>
    private async void OnCarouselWallpaperReport(object? sender, string eventName)
    {
        try
        {
            App.GetService<SensorsReporter>().Track(eventName, (Dictionary<string, object>?)null);
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.kU());
        }
    }

    private async void OnCarouselWallpaperNotification(object? sender, string message)
    {
        try
        {
            Log.Debug(wr.agv.kT(), message);
            // Carousel settings are saved before the UI is told; a null RPC client, when no UI
            // process is reachable, skips the toast.
            App.GetService<ICarouselSettingsService, CarouselSettingsService>().Save<List<ICarouselWallpaperModel>>();
            var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
            if (uiRpcService != null)
            {
                await uiRpcService.ShowCommonToast(ApplyErrorLevel.Error, message);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.kt());
        }
    }

    private void OnWallpaperRestoreCarousel(object? sender, EventArgs e)
    {
        Log.Information(wr.agv.bR());
        App.GetService<WallpaperCarouselService>().Restore();
    }

    private async void OnCarouselWallpaperStatusChanged(object? sender, ICarouselWallpaperModel model)
    {
        try
        {
            App.GetService<ICarouselSettingsService, CarouselSettingsService>().Save<List<ICarouselWallpaperModel>>();
            var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
            if (uiRpcService != null)
            {
                // Sends the wallpaper id and its new status; a null model sends null values.
                await uiRpcService.NotifyWallpaperCarousel(new NotifyWallpaperCarouselEvent
                {
                    Event = wr.agv.ku(),
                    EventArgs = new Dictionary<string, object>
                    {
                        { wr.agv.hY(), model?.Id },
                        { wr.agv.kV(), model?.Status }
                    }
                });
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.kv());
        }
    }

    private async void OnCarouselWallpaperError(object? sender, Tuple<int, ICarouselWallpaperModel> error)
    {
        try
        {
            var dictionary = new Dictionary<string, object>();
            _ = App.GetService<IUserSettingsService>().WallpaperLayout;
            // Item1 is the error code and Item2 the carousel wallpaper; each is reported to
            // analytics and to the UI.
            dictionary[wr.agv.Kh()] = error?.Item2?.Type.FormatStr();
            dictionary[wr.agv.hY()] = error?.Item2?.Id;
            dictionary[wr.agv.ga()] = error?.Item1;
            App.GetService<SensorsReporter>().Track(wr.agv.kR(), dictionary);
            var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
            if (uiRpcService != null)
            {
                await uiRpcService.NotifyWallpaperCarousel(new NotifyWallpaperCarouselEvent
                {
                    Event = wr.agv.kr(),
                    EventArgs = new Dictionary<string, object>
                    {
                        { wr.agv.hY(), error?.Item2?.Id },
                        { wr.agv.kS(), error?.Item1 }
                    }
                });
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.ks());
        }
    }

    private void OnCarouselWallpaperChanged(object? sender, Tuple<string, ICarouselWallpaperModel> change)
    {
    }

    private async void OnCarouselStatusChanged(object? sender, EventArgs e)
    {
        Log.Debug(wr.agv.kp());
        try
        {
            var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
            if (uiRpcService != null)
            {
                await uiRpcService.NotifyWallpaperCarousel(new NotifyWallpaperCarouselEvent
                {
                    Event = wr.agv.kQ()
                });
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.kq());
        }
    }

    private async void OnReportError(object? sender, ErrorCode code)
    {
        // Nothing is reported while the app is shutting down; the post is not awaited.
        if (App.IsTerminating)
        {
            return;
        }
        try
        {
            App.GetService<EngineClient>().PostClientErrorAsync((int)code, wr.agv.C(), wr.agv.C(), wr.agv.C(), wr.agv.bt());
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.ll());
        }
    }

    private void OnReportErrorWithMessage(object? sender, WallpaperErrorReport report)
    {
        if (App.IsTerminating || report == null)
        {
            return;
        }
        try
        {
            var dictionary = new Dictionary<string, object>();
            // Details of the report are sent as a JSON string next to the numeric error code.
            dictionary[wr.agv.br()] = report.Model;
            dictionary[wr.agv.bS()] = report.Retry;
            dictionary[wr.agv.bs()] = report.FailErrorCode;
            dictionary[wr.agv.bT()] = report.Message ?? wr.agv.C();
            App.GetService<EngineClient>().PostClientErrorAsync((int)report.Code, report.Message ?? wr.agv.C(), dictionary.JsonStringify(), wr.agv.C(), wr.agv.bt());
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.bU());
        }
    }

    private void OnEnginePlayerUpgradeInformationChanged(object? sender, EnginePlayerUpgradeInformation information)
    {
        // Only Success acts: the overwrite-install flag is removed, so later restores skip the
        // version check, and a restore follows after one second.
        if (information.UpgradeStatus == EnginePlayerUpgradeInformation.EnginePlayerUpgradeStatus.Success)
        {
            Log.Information(wr.agv.bu());
            RegistryHelper.RemoveOnceFlagOnOverwriteInstall();
            Log.Information(wr.agv.bV());
            DelayedRestoreWallpaperAsync(false, wr.agv.bv(), null);
        }
    }

    private void OnEnginePlayerUpgradeFailed(object? sender, EnginePlayerUpgradeInformation information)
    {
    }

    private async void OnTaskbarUpdated(object? sender, EventArgs e)
    {
        // One id ties together the desktop-state logs taken before and one second after this event
        // and the restore it starts.
        var sourceEventId = Guid.NewGuid().ToString(wr.agv.B());
        LogDesktopWindowState(wr.agv.LJ(), sourceEventId, wr.agv.Lj());
        Log.Information(wr.agv.LK());
        // The tray icon is closed and created again.
        App.GetService<SysTrayService>().CloseTrayIcon();
        App.GetService<SysTrayService>().InitializeTrayIcon();
        Log.Information(wr.agv.Lk());
        Log.Information(wr.agv.kn(), new object?[] { wr.agv.LJ(), sourceEventId, true, null });
        RestoreWallpaperAsync(false, wr.agv.LJ(), sourceEventId);
        Log.Information(wr.agv.LL());
        await Task.Delay(1000);
        LogDesktopWindowState(wr.agv.LJ(), sourceEventId, wr.agv.Ll());
        // force true bypasses the launch-timing check in RefreshDesktopIconIfNeeded but not the
        // icon-visibility or OS-version checks.
        RefreshDesktopIconIfNeeded(true);
    }

    private void OnPluginUpgradeFailed(object? sender, PluginUpgradeInformation information)
    {
        App.GetService<NotificationService>().SendPluginUpgradeFailedNotification(information);
    }

    private async void OnPluginUpgradeInformationChanged(object? sender, PluginUpgradeInformation information)
    {
        // Acts only when the plugin upgrade is Ready and more than one version is known; the UI is
        // told first, then a notification is sent.
        if (information.UpgradeStatus != PluginUpgradeInformation.PluginUpgradeStatus.Ready || information.PluginInfo.VersionsInfo.Count <= 1)
        {
            return;
        }
        Log.Information(wr.agv.LA(), information.PluginInfo.LatestVersion().VersionInfo.VersionNumber);
        try
        {
            var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
            if (uiRpcService != null)
            {
                await uiRpcService.PluginSilentUpgradeReady(information);
            }
            App.GetService<NotificationService>().SendPluginUpgradeNotification(information);
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.L());
        }
    }

    private void OnSilentUpgradeFailed(object? sender, string message)
    {
        App.GetService<NotificationService>().SendUpgradeFailedNotification(message);
    }

    private async void OnNewSilentVersionReady(object? sender, CheckUpgradeResp resp)
    {
        Log.Information(wr.agv.LA(), resp.VersionCode);
        try
        {
            var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
            if (uiRpcService != null)
            {
                // Copies version code, name and Tips (as the description) into the object sent to
                // the UI.
                var upgradeInformation = new UpgradeInformation();
                upgradeInformation.VersionCode = resp.VersionCode;
                upgradeInformation.VersionName = resp.VersionName;
                upgradeInformation.VersionDescription = resp.Tips;
                await uiRpcService.SilentUpgradeReady(upgradeInformation);
            }
            App.GetService<NotificationService>().SendUpgradeNotification(resp);
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.L());
        }
    }

    private void OnSceneWallpaperResumed(object? sender, EventArgs e)
    {
        long now = Environment.TickCount64;
        long last = Interlocked.Read(ref lastSceneResumeTick);
        // Example: last 10000 and now 25000 differ by 15000 < 30000, so the event is dropped; now
        // 45000 passes. Because the field starts at 0, a resume within 30 s of system boot is also
        // dropped.
        if (now - last < SceneResumeThrottleMs)
        {
            return;
        }
        // CompareExchange lets only the caller that swaps in its own tick continue; a caller that
        // lost the race returns.
        if (Interlocked.CompareExchange(ref lastSceneResumeTick, now, last) != last)
        {
            return;
        }
        App.Current.RunInUIThread(delegate
        {
            try
            {
                Log.Information(wr.agv.kl());
                App.GetService<RawInputService>().Start();
            }
            catch (Exception ex)
            {
                Log.Warning(ex, wr.agv.kM());
            }
        });
    }

    private void OnCompetingWallpaperDetected(object? sender, CompetingWallpaperDetectedEventArgs e)
    {
        try
        {
            var dictionary = new Dictionary<string, object>
            {
                [wr.agv.bW()] = e.ProcessName ?? string.Empty,
                [wr.agv.bw()] = e.WindowTitle ?? string.Empty
            };
            App.GetService<SensorsReporter>().Track(wr.agv.bX(), dictionary);
            Log.Information(wr.agv.bx(), e.ProcessName, e.WindowTitle);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, wr.agv.bY());
        }
    }

    private void OnWallpaperChanged(object? sender, EventArgs e)
    {
        int count = App.GetService<IWallpaperService>()?.Wallpapers.Count ?? 0;
        // Example: 3 to 2 wallpapers is a decrease and skips tips and the share bubble; 2 to 3, or
        // an equal count, evaluates them for the top (last) wallpaper.
        bool decreased = count < lastWallpaperCount;
        lastWallpaperCount = count;
        // Posting the count change lets OnEvent(WallpaperChangeEvent) create or release the named
        // mutex.
        App.GetService<EventBusService>().PostEvent(new WallpaperChangeEvent(count != 0), false);
        if (!decreased)
        {
            var topWallpaper = App.GetService<IWallpaperService>()?.Wallpapers.LastOrDefault();
            if (topWallpaper != null)
            {
                Task.Run(() => EvaluateWallpaperTipsAsync(topWallpaper));
            }
            else
            {
                ShowShareBubbleIfNeededAsync();
            }
        }
        // Playback monitoring and reporting are updated on the UI thread after every change.
        App.Current.RunInUIThread(UpdatePlaybackState);
    }

    private async Task EvaluateWallpaperTipsAsync(IWallpaper wallpaper)
    {
        try
        {
            string? gameId = wallpaper.Model?.GameId;
            // A native wallpaper without a game id asks the scene engine over RPC; a found id is
            // written back to the model, so later changes skip the call.
            if (string.IsNullOrEmpty(gameId) && (wallpaper.Model?.IsNativeWallpaper ?? false))
            {
                var sceneEngine = await App.GetService<RpcClientPool>()?.ConnectToAsync<ISceneEngineRpcService>(wr.agv.om());
                if (sceneEngine != null)
                {
                    var resolvedGameId = await sceneEngine.GetWallpaperGameId(wallpaper.Model.FilePath);
                    if (!string.IsNullOrEmpty(resolvedGameId))
                    {
                        gameId = resolvedGameId;
                        wallpaper.Model.GameId = gameId;
                        Log.Information(wr.agv.WM(), gameId);
                    }
                }
            }
            bool tipsShown = false;
            if (!string.IsNullOrEmpty(gameId))
            {
                var wallpaperId = wallpaper.Model?.WallpaperInfo?.Id;
                var gameName = wallpaper.Model?.GameName;
                var isPreview = wallpaper.Model?.IsPreview ?? false;
                var isNative = wallpaper.Model?.IsNativeWallpaper ?? false;
                tipsShown = await App.GetService<GameAccountService>().EvaluateTipsForWallpaperAndReturnAsync(wallpaperId, gameId, gameName, isPreview, isNative);
                Log.Information(wr.agv.Wm(), tipsShown, gameId);
            }
            // The share bubble is only tried when no game tips were shown.
            if (!tipsShown)
            {
                await ShowShareBubbleIfNeededAsync();
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, wr.agv.WN());
        }
    }

    private async Task ShowShareBubbleIfNeededAsync()
    {
        try
        {
            // Gates run in order: a behavior flag of 1, no wallpapers, an image, native or preview
            // top wallpaper, or an offline share activity each end the method without a bubble.
            if (RegistryHelper.GetBehaviorRegistryValue(wr.agv.dX()) is int flag && flag == 1)
            {
                return;
            }
            var wallpapers = App.GetService<IWallpaperService>()?.Wallpapers;
            if (wallpapers == null || wallpapers.Count == 0)
            {
                return;
            }
            var topWallpaper = wallpapers.LastOrDefault();
            if (topWallpaper == null)
            {
                return;
            }
            if (topWallpaper.Model?.WallpaperInfo?.Type == WallpaperType.Image)
            {
                return;
            }
            if (topWallpaper.Model?.IsNativeWallpaper ?? false)
            {
                return;
            }
            if (topWallpaper.Model?.IsPreview ?? false)
            {
                return;
            }
            if (!await App.GetService<EngineClient>().IsShareActivityOnlineAsync())
            {
                return;
            }
            App.GetService<DesktopWidgetService>().ShowShareBubble();
            Log.Information(wr.agv.li());
        }
        catch (Exception ex)
        {
            Log.Warning(ex, wr.agv.lJ());
        }
    }

    private async Task StartShareRecordAsync()
    {
        try
        {
            // Starts a share recording with a fixed argument and logs the result; failures become
            // warnings.
            var result = await App.GetService<ShareRecordVideoService>().StartShareRecord(wr.agv.hK());
            Log.Information(wr.agv.LM(), result);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, wr.agv.Lm());
        }
    }

    private async Task StartRpcServersAsync()
    {
        // Contains no await, so the whole method runs on the caller's thread; the RPC work below
        // is started on the thread pool.
        var start = TimeUtils.TimeStamp();
        Log.Information(wr.agv.kX());
        try
        {
            // If starting either server throws, the failure is only logged and event forwarding is
            // still set up.
            new StreamJsonRpcServer<WallpaperRpcService>().StartRpcServer(wr.agv.kx(), new WallpaperRpcService());
            new StreamJsonRpcServer<CommonService>().StartRpcServer(wr.agv.kY(), new CommonService());
        }
        catch (Exception)
        {
            Log.Information(wr.agv.ky());
        }
        // Every event posted to the bus is forwarded on the thread pool to the UI process with its
        // full type name; when no UI client is reachable it is skipped.
        App.GetService<EventBusService>().ForwardPostEvent = obj =>
        {
            Task.Run(async () =>
            {
                try
                {
                    var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
                    if (uiRpcService != null)
                    {
                        await uiRpcService.ForwardToInnerEventBus(obj.GetType().FullName, obj);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, wr.agv.Wn());
                }
            });
        };
        // Tells the UI process that this process has started, if a UI client is reachable.
        Task.Run(async () =>
        {
            try
            {
                var uiRpcService = await App.GetService<RpcClientPool>().ConnectToAsync<IUIRpcService>(wr.agv.kI());
                if (uiRpcService != null)
                {
                    await uiRpcService.WallpaperProcessStart();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, wr.agv.Wl());
            }
        });
        Log.Information(wr.agv.kZ() + TimeUtils.GetSpan(start));
    }

    private static bool IsBehaviorFlagEnabled()
    {
        // True when the value is missing or not an int; false only for an int 0.
        var behaviorRegistryValue = RegistryHelper.GetBehaviorRegistryValue(wr.agv.l());
        if (behaviorRegistryValue is int)
        {
            return (int)behaviorRegistryValue != 0;
        }
        return true;
    }

    private static bool IsRegistryFlagOff()
    {
        try
        {
            using RegistryKey? registryKey = Registry.CurrentUser.OpenSubKey(wr.agv.M());
            // True when the key or value is missing, the value is 0, or reading fails, including a
            // non-int value failing the cast.
            return (int)(registryKey?.GetValue(wr.agv.m(), 0) ?? 0) == 0;
        }
        catch
        {
            return true;
        }
    }

    /// <summary>
    /// Game-binding state: empty string-like default for no wallpapers, one value for no game
    /// wallpaper, and a bound or unbound value decided by a forced server probe of the top game
    /// wallpaper's game id.
    /// </summary>
    private static async Task ReportGameBindingAsync(List<string> wallpaperIds)
    {
        try
        {
            var wallpaperService = App.GetService<IWallpaperService>();
            var gameAccountService = App.GetService<GameAccountService>();
            if (wallpaperService == null)
            {
                return;
            }
            var wallpapers = wallpaperService.Wallpapers;
            var gameWallpapers = wallpapers.Where((IWallpaper w) => !string.IsNullOrEmpty(w.Model?.GameId)).ToList();
            // Game ids are de-duplicated ignoring case; "G1" and "g1" count once.
            var gameIds = gameWallpapers.Select((IWallpaper w) => w.Model.GameId).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            var topGameWallpaper = gameWallpapers.LastOrDefault();
            string bindState;
            if (wallpapers.IsNullOrEmpty())
            {
                bindState = wr.agv.C();
            }
            else if (topGameWallpaper == null)
            {
                bindState = wr.agv.CA();
            }
            else if (gameAccountService == null)
            {
                bindState = wr.agv.CB();
            }
            else
            {
                try
                {
                    var apiResponse = await gameAccountService.ProbeUserInfoForceAsync(topGameWallpaper.Model.GameId);
                    // A null response, a failed response or an exception counts as unbound, as
                    // does a missing account service.
                    bindState = (apiResponse?.IsSuccess ?? false) ? wr.agv.Ca() : wr.agv.CB();
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, wr.agv.LN(), topGameWallpaper.Model.GameId);
                    bindState = wr.agv.CB();
                }
            }
            var dictionary = new Dictionary<string, object>
            {
                [wr.agv.by()] = wallpaperIds,
                [wr.agv.bZ()] = gameIds,
                [wr.agv.bz()] = bindState
            };
            App.GetService<SensorsReporter>()?.Track(wr.agv.Ln(), dictionary);
            Log.Information(wr.agv.LO(), bindState);
        }
        catch (Exception exception)
        {
            Log.Warning(exception, wr.agv.Lo());
        }
    }

    /// <summary>
    /// Same states as ReportGameBindingAsync, but binding comes from the account service's cache
    /// with no network call, so playback ticks stay quick.
    /// </summary>
    private static void AppendGameProperties(Dictionary<string, object> properties)
    {
        try
        {
            IWallpaperService wallpaperService = App.GetService<IWallpaperService>();
            var gameAccountService = App.GetService<GameAccountService>();
            if (wallpaperService == null)
            {
                return;
            }
            var wallpapers = wallpaperService.Wallpapers;
            // Ids of every wallpaper, native included, with empty ids removed; unlike
            // CollectWallpaperIds this list can hold duplicates.
            properties[wr.agv.by()] = wallpapers.Select((IWallpaper w) => w.Model?.WallpaperInfo?.Id ?? string.Empty).Where((string id) => !string.IsNullOrEmpty(id)).ToList();
            var gameWallpapers = wallpapers.Where((IWallpaper w) => !string.IsNullOrEmpty(w.Model?.GameId)).ToList();
            properties[wr.agv.bZ()] = gameWallpapers.Select((IWallpaper w) => w.Model.GameId).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            IWallpaper? wallpaper = gameWallpapers.LastOrDefault();
            if (wallpapers.IsNullOrEmpty())
            {
                properties[wr.agv.bz()] = wr.agv.C();
            }
            else if (wallpaper == null)
            {
                properties[wr.agv.bz()] = wr.agv.CA();
            }
            else if (gameAccountService != null && gameAccountService.IsGameIdBoundCached(wallpaper.Model.GameId))
            {
                properties[wr.agv.bz()] = wr.agv.Ca();
            }
            else
            {
                properties[wr.agv.bz()] = wr.agv.CB();
            }
        }
        catch (Exception exception)
        {
            Log.Warning(exception, wr.agv.Cb());
        }
    }

    /// <summary>
    /// Returns the ids of non-native wallpapers with info, without duplicates and in first-seen
    /// order; an error returns whatever was collected before it.
    /// </summary>
    private static List<string> CollectWallpaperIds()
    {
        List<string> list = new List<string>();
        try
        {
            var wallpaperService = App.GetService<IWallpaperService>();
            if (wallpaperService == null)
            {
                return list;
            }
            foreach (var wallpaper in wallpaperService.Wallpapers)
            {
                if (wallpaper?.Model != null && !wallpaper.Model.IsNativeWallpaper && wallpaper.Model.WallpaperInfo != null)
                {
                    var id = wallpaper.Model.WallpaperInfo.Id;
                    if (!string.IsNullOrEmpty(id) && !list.Contains(id))
                    {
                        list.Add(id);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            Log.Warning(exception, wr.agv.CC());
        }
        return list;
    }

    private async Task SyncWallpaperIdsAsync()
    {
        try
        {
            var ids = CollectWallpaperIds();
            lock (reportedWallpaperIdsLock)
            {
                // The upload is skipped when the current list matches the last accepted one as a
                // set, ignoring order; the count check is done first.
                if (reportedWallpaperIds != null && reportedWallpaperIds.Count == ids.Count && new HashSet<string>(reportedWallpaperIds, StringComparer.Ordinal).SetEquals(ids))
                {
                    return;
                }
            }
            var engineClient = App.GetService<EngineClient>();
            if (engineClient == null)
            {
                Log.Warning(wr.agv.lj());
                return;
            }
            // The network call runs outside the lock; the cache is replaced only on success, so a
            // failed upload is tried again on the next sync.
            var apiResponse = await engineClient.SetWallpapersAsync(ids);
            if (apiResponse != null && apiResponse.IsSuccess)
            {
                lock (reportedWallpaperIdsLock)
                {
                    reportedWallpaperIds = ids;
                }
                Log.Information(wr.agv.lK(), ids.Count);
            }
            else
            {
                Log.Warning(wr.agv.lk(), apiResponse?.ErrCode, apiResponse?.ErrMsg);
            }
        }
        catch (Exception exception)
        {
            Log.Warning(exception, wr.agv.lL());
        }
    }

    private List<string> FindInstalledApps()
    {
        List<string> installedNameList = new List<string>();
        // The setting is a separated list of search words; an empty setting returns an empty list.
        var value = App.GetService<LogicSettingService>().GetString(wr.agv.Bw(), wr.agv.Cc(), null);
        Log.Debug(wr.agv.CD() + value);
        if (value.IsNullOrEmpty())
        {
            return installedNameList;
        }
        var searchWords = value.Split(wr.agv.Cd(), StringSplitOptions.RemoveEmptyEntries);
        foreach (var installedApp in RegistryHelper.GetInstalledApps())
        {
            foreach (var item in searchWords)
            {
                // Case-insensitive substring match of each word against installed app names; an
                // app matching two words is added once per word.
                if (installedApp.Name.ToLower().IndexOf(item.ToLower()) != -1)
                {
                    installedNameList.Add(installedApp.Name);
                }
            }
        }

        return installedNameList;
    }

    private async void OnRestoreRetryTimer(object? state)
    {
        try
        {
            var sourceEventId = Guid.NewGuid().ToString(wr.agv.B());
            LogDesktopWindowState(wr.agv.km(), sourceEventId, wr.agv.kN());
            // Once 2 retries have started, the timer is disposed and cleared and no further retry
            // runs.
            if (restoreRetryCount >= 2)
            {
                Log.Information(wr.agv.kn(), new object?[] { wr.agv.km(), sourceEventId, false, wr.agv.kO() });
                restoreRetryTimer?.Dispose();
                restoreRetryTimer = null;
                return;
            }
            restoreRetryCount++;
            Log.Information(wr.agv.ko());
            // Change(-1, -1) is Timeout.Infinite for both values, which pauses the timer without
            // disposing it; the field stays non-null.
            restoreRetryTimer?.Change(-1, -1);
            Log.Information(wr.agv.kn(), new object?[] { wr.agv.km(), sourceEventId, true, null });
            RestoreWallpaperAsync(true, wr.agv.km(), sourceEventId);
        }
        catch (Exception ex)
        {
            Log.Error(ex, wr.agv.kP());
        }
    }

    private void LogDesktopWindowState(string trigger, string sourceEventId, string stage)
    {
        try
        {
            // Looks up two windows by fixed class names and the service's desktop worker window,
            // then logs handles, process ids, sessions and the worker's validity and visibility.
            nint num = NativeMethods.FindWindow(wr.agv.d(), (string?)null);
            nint wnd = NativeMethods.FindWindow(wr.agv.E(), (string?)null);
            var intPtr = App.GetService<IWallpaperService>()?.DesktopWorkerW ?? IntPtr.Zero;
            GetWindowProcessInfo(num, out var pid, out var session);
            GetWindowProcessInfo(wnd, out var pid2, out var session2);
            Log.Information(wr.agv.CE(), new object[12]
            {
                trigger,
                sourceEventId,
                stage,
                num.ToInt64(),
                pid,
                session,
                wnd.ToInt64(),
                pid2,
                session2,
                intPtr.ToInt64(),
                intPtr != IntPtr.Zero && NativeMethods.IsWindow(intPtr),
                intPtr != IntPtr.Zero && NativeMethods.IsWindowVisible(intPtr)
            });
        }
        catch (Exception exception)
        {
            Log.Error(exception, wr.agv.Ce(), trigger, sourceEventId, stage);
        }
    }

    private static void GetWindowProcessInfo(nint hwnd, out int processId, out int sessionId)
    {
        // Defaults mean no window found: process id 0 and session -1; session stays -1 when the
        // process cannot be opened, for example after it exited.
        processId = 0;
        sessionId = -1;
        if (hwnd == IntPtr.Zero)
        {
            return;
        }
        NativeMethods.GetWindowThreadProcessId(hwnd, out processId);
        if (processId == 0)
        {
            return;
        }
        try
        {
            using var process = System.Diagnostics.Process.GetProcessById(processId);
            sessionId = process.SessionId;
        }
        catch (Exception exception)
        {
            Log.Debug(exception, wr.agv.CF(), processId);
        }
    }

    /// <summary>
    /// Runs on the thread pool from Initialize. Registering with the event bus enables the OnEvent
    /// handlers; subscriptions, RPC servers, the network handler and the settings sync follow, and
    /// the message loops start last.
    /// </summary>
    private void InitializeServices()
    {
        App.GetService<WallpaperPlayerService>().PreloadWallpaperEngineAsync();
        WallpaperPlayerHelper.RegisterDelegate(App.GetService<WallpaperPlayerService>());
        RegistryHelper.RemoveBehaviorRegistry(wr.agv.Cf());
        Log.Information(wr.agv.CG());
        AppSystemConfig.Refresh();
        AppSystemConfig.KeepAlive = true;
        Log.Information(wr.agv.Cg());
        DirectoryHelper.MakeSureDirectory();
        DirectoryHelper.CleanUpCache();
        Log.Information(wr.agv.CH());
        AppEnviroments.LoadEnviroments();
        // After this registration the bus delivers events to the OnEvent methods of this class.
        App.GetService<EventBusService>().Register(this);
        ShareRecordVideoService shareRecordVideoService = App.GetService<ShareRecordVideoService>();
        App.GetService<EventBusService>().Register(shareRecordVideoService);
        // A missing setting falls back to a fixed subfolder of the user's Videos folder.
        var videoOutputDirectory = App.GetService<IUserSettingsService>()?.Settings?.SaveDir ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), wr.agv.Ch());
        shareRecordVideoService.Initialize(videoOutputDirectory);
        _ = ElbeLix.Helpers.BackgroundDailyTasks.EnsureWarmupAsync();
        CleanUpTempDirectories();
        // Local settings and behavior changes are passed on to outer listeners as events.
        App.GetService<IUserSettingsService>().ChangedHandler += delegate
        {
            App.GetService<EventBusService>().NotifyToOuter(new AppSettingsChangedEvent());
        };
        App.GetService<IUserBehaviorReader, UserBehaviorReaderImpl>().ChangedHandler += delegate
        {
            App.GetService<EventBusService>().NotifyToOuter(new UserBehaviorChangedEvent());
        };
        // These two dialog flags are cleared at every start, so the dialogs can show again in this
        // run.
        App.GetService<IUserBehaviorReader, UserBehaviorReaderImpl>().HasShownAutoStartDialogAfterWallpaperOpen = false;
        App.GetService<IUserBehaviorReader, UserBehaviorReaderImpl>().HasShownBaterryDialog = false;
        // Neither call is awaited; both continue in the background.
        SubscribeServiceEventsAsync();
        StartRpcServersAsync();
        App.GetService<IUserTokenReader, UserTokenReaderImpl>().Refresh();
        StartSentryScopeUpdate();
        NetworkHelper.Instance.NetworkChanged += OnNetworkChanged;
        _ = SyncSettingsAsync();
        App.GetService<WndProcMsgWindow>().StartMessageLoop();
        App.GetService<WndMessageService>().StartMessageLoop();
        Log.Information(wr.agv.CJ() + Environment.OSVersion + wr.agv.Cj() + Environment.MachineName + wr.agv.CK() + App.GetService<IUserTokenReader>().GetDeviceId());
    }

    /// <summary>
    /// The start's settings sync: every group the server process reads, then OnSettingsSynced.
    /// </summary>
    internal Task SyncSettingsAsync()
    {
        return App.GetService<LogicSettingService>().SyncGroups(new string[] { wr.agv.Bw(), wr.agv.BX(), wr.agv.Bx(), wr.agv.BY(), wr.agv.By(), wr.agv.aH(), wr.agv.aY(), wr.agv.BZ(), wr.agv.Bz(), wr.agv.aJ(), wr.agv.bA(), wr.agv.CI(), wr.agv.aL(), wr.agv.Ci(), LogicSettings.Group.WALLPAPER_PUSH, ShareSettingsKeys.Group, LogicSettings.Group.WALLPAPER_COMPETITIVE })
            .ContinueWith(OnSettingsSynced);
    }

    /// <summary>
    /// The first block runs whether the sync succeeded or not, using cached or default values; only
    /// a successful sync reloads the upgrade intervals and mirrors the two config strings.
    /// </summary>
    private void OnSettingsSynced(Task<bool> syncTask)
    {
        NotifyShellAndRefreshIcons();
        App.GetService<PushNotificationService>().UpdateTimer();
        // The project switch limit defaults to 100 when the setting is missing.
        int num = App.GetService<LogicSettingService>().GetInt(wr.agv.CI(), wr.agv.Ck(), 100);
        App.GetService<WallpaperCarouselService>().ResetDDProjectSwitchTimes(num);
        SyncIntervalConfigToRegistry();
        ConfigureHttpDns();
        RegisterCdnFailover();
        if (!syncTask.Result)
        {
            Log.Warning(wr.agv.CL());
            return;
        }
        Log.Information(wr.agv.Cl(), Environment.CurrentManagedThreadId);
        App.GetService<SilentUpgradeService>().ReloadCheckInterval();
        App.GetService<PluginsUpgradeService>().ReloadCheckInterval();
        SyncPrimaryConfigToRegistry();
        SyncSecondaryConfigToRegistry();
    }

    private void OnHeartbeatTick(object? sender, TimerTickEventArgs e)
    {
        // Reports the seconds since the previous tick, matching apps, power state and two registry
        // flags, then starts a new interval.
        Log.Information(wr.agv.CM(), TimeUtils.GetSpan(heartbeatTimestamp));
        var dictionary = new Dictionary<string, object>();
        dictionary[wr.agv.BS()] = TimeUtils.GetSpanInSeconds(heartbeatTimestamp);
        dictionary[wr.agv.Bs()] = FindInstalledApps();
        dictionary[wr.agv.BT()] = PowerHelper.IsPower;
        dictionary[wr.agv.P()] = IsBehaviorFlagEnabled();
        dictionary[wr.agv.Be()] = IsRegistryFlagOff();
        App.GetService<SensorsReporter>().Track(wr.agv.Bt(), dictionary);
        heartbeatTimestamp = TimeUtils.TimeStamp();
    }

    private void OnPropertiesUpdated(object? sender, EventArgs e)
    {
        // Each change of the reporter's properties triggers another visitor-setting upload.
        UpdateVisitorSettingAsync();
    }

    private void OnFCountInitFailed(object? sender, Dictionary<string, object> properties)
    {
        ReportFCountInitFailedAsync(properties);
    }

    private void UpdateSentryScope()
    {
        ConfigureSentryScope();
    }

    private void ConfigureSentryOptions(SentryOptions options)
    {
        // TracesSampleRate 1.0 samples every transaction; global mode shares one scope across all
        // threads, and BeforeSend runs FilterSentryEvent.
        options.Dsn = wr.agv.Cm();
        options.Environment = RuntimeUtils.Env;
        options.Debug = !RuntimeUtils.IsProduction();
        options.StackTraceMode = StackTraceMode.Enhanced;
        options.AutoSessionTracking = true;
        options.TracesSampleRate = 1.0;
        options.IsGlobalModeEnabled = true;
        options.AddExceptionProcessor(this);
        options.DisableWinUiUnhandledExceptionIntegration();
        options.SetBeforeSend(FilterSentryEvent);
    }

    private void InitialSentryScope()
    {
        ConfigureSentryScope();
    }

    /// <summary>
    /// Runs on the UI thread after every wallpaper change. With wallpapers present it starts
    /// monitoring and, at a session start only, starts the playback timer and tracks a start event;
    /// with none it stops monitoring and, if a session was active, sends the last interval and the
    /// total session length.
    /// </summary>
    private void UpdatePlaybackState()
    {
        if (App.GetService<IWallpaperService>().Wallpapers.Count > 0)
        {
            App.GetService<IPlaybackMonitorService>().Start();
            App.GetService<RawInputService>().Start();
            if (playbackStartTimestamp == 0L)
            {
                playbackStartTimestamp = TimeUtils.TimeStamp();
                playbackReportTimestamp = playbackStartTimestamp;
                if (playbackTimer == null)
                {
                    playbackTimer = new CustomThreadingTimer(300000);
                    playbackTimer.Tick += OnPlaybackTick;
                }
                // Stop before Start restarts the interval whether or not the timer was running.
                playbackTimer.Stop();
                playbackTimer.Start(null);
                var list = new List<string>();
                foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
                {
                    // Native wallpapers are left out and ids de-duplicated; ids a, b, a give [a,
                    // b].
                    if (!wallpaper.Model.IsNativeWallpaper && !list.Contains(wallpaper.Model.WallpaperInfo.Id))
                    {
                        list.Add(wallpaper.Model.WallpaperInfo.Id);
                    }
                }
                var dictionary = new Dictionary<string, object>();
                dictionary[wr.agv.Bc()] = serverArgs?.StartFrom == wr.agv.aa();
                dictionary[wr.agv.BD()] = App.GetService<IUserSettingsService>().Settings.AutoStart;
                dictionary[wr.agv.by()] = list;
                dictionary[wr.agv.CN()] = RegistryHelper.GetOptimizeLevel();
                dictionary[wr.agv.Cn()] = RegistryHelper.GetZeroCopy();
                dictionary[wr.agv.CO()] = App.GetService<WallpaperCarouselService>().CurrentStatus().ToString();
                var topWallpaper = App.GetService<IWallpaperService>().Wallpapers.LastOrDefault();
                var wallpaperKind = wr.agv.C();
                if (topWallpaper != null)
                {
                    // The top wallpaper's kind is carousel first, then preview, then normal; a
                    // preview inside a carousel counts as carousel.
                    wallpaperKind = topWallpaper.Model.IsCarousel ? wr.agv.Cp() : (topWallpaper.Model.IsPreview ? wr.agv.CP() : wr.agv.Co());
                }
                dictionary[wr.agv.CQ()] = wallpaperKind;
                dictionary[wr.agv.P()] = IsBehaviorFlagEnabled();
                dictionary[wr.agv.Be()] = IsRegistryFlagOff();
                App.GetService<SensorsReporter>().Track(wr.agv.Cq(), dictionary);
                // The id sync and the game-binding report run without being awaited.
                SyncWallpaperIdsAsync();
                ReportGameBindingAsync(list);
            }
        }
        else
        {
            App.GetService<IPlaybackMonitorService>().Stop();
            App.GetService<RawInputService>().Stop();
            if (playbackStartTimestamp > 0)
            {
                playbackTimer?.Stop();
                // The final interval is reported only if one is open; both timestamps are then
                // reset to 0 so the next wallpaper starts a new session.
                if (playbackReportTimestamp > 0)
                {
                    var dictionary = new Dictionary<string, object>();
                    dictionary[wr.agv.BS()] = TimeUtils.GetSpanInSeconds(playbackReportTimestamp);
                    SystemMetrics systemMetrics = DeviceMonitor.GetSystemMetrics();
                    dictionary[wr.agv.CR()] = systemMetrics.CpuUsage;
                    dictionary[wr.agv.Cr()] = systemMetrics.GpuUsages();
                    dictionary[wr.agv.CO()] = App.GetService<WallpaperCarouselService>().CurrentStatus().ToString();
                    var topWallpaper = App.GetService<IWallpaperService>().Wallpapers.LastOrDefault();
                    var wallpaperKind = wr.agv.C();
                    if (topWallpaper != null)
                    {
                        wallpaperKind = topWallpaper.Model.IsCarousel ? wr.agv.Cp() : (topWallpaper.Model.IsPreview ? wr.agv.CP() : wr.agv.Co());
                    }
                    dictionary[wr.agv.CQ()] = wallpaperKind;
                    dictionary[wr.agv.P()] = IsBehaviorFlagEnabled();
                    dictionary[wr.agv.Be()] = IsRegistryFlagOff();
                    AppendGameProperties(dictionary);
                    App.GetService<SensorsReporter>().Track(wr.agv.CS(), dictionary);
                    SyncWallpaperIdsAsync();
                }
                App.GetService<SensorsReporter>().Track(wr.agv.Cs(), new Dictionary<string, object>
                {
                    { wr.agv.BS(), TimeUtils.GetSpanInSeconds(playbackStartTimestamp) }
                });
                playbackStartTimestamp = 0L;
                playbackReportTimestamp = 0L;
            }
        }
    }

    private void OnPlaybackTick(object? sender, TimerTickEventArgs e)
    {
        // A zero report timestamp means no session is active, so the timer stops; otherwise the
        // interval is reported and a new one begins.
        if (playbackReportTimestamp > 0)
        {
            var dictionary = new Dictionary<string, object>();
            dictionary[wr.agv.BS()] = TimeUtils.GetSpanInSeconds(playbackReportTimestamp);
            SystemMetrics systemMetrics = DeviceMonitor.GetSystemMetrics();
            dictionary[wr.agv.CR()] = systemMetrics.CpuUsage;
            dictionary[wr.agv.Cr()] = systemMetrics.GpuUsages();
            dictionary[wr.agv.CO()] = App.GetService<WallpaperCarouselService>().CurrentStatus().ToString();
            var topWallpaper = App.GetService<IWallpaperService>().Wallpapers.LastOrDefault();
            var wallpaperKind = wr.agv.C();
            if (topWallpaper != null)
            {
                wallpaperKind = topWallpaper.Model.IsCarousel ? wr.agv.Cp() : (topWallpaper.Model.IsPreview ? wr.agv.CP() : wr.agv.Co());
            }
            dictionary[wr.agv.CQ()] = wallpaperKind;
            dictionary[wr.agv.P()] = IsBehaviorFlagEnabled();
            dictionary[wr.agv.Be()] = IsRegistryFlagOff();
            AppendGameProperties(dictionary);
            App.GetService<SensorsReporter>().Track(wr.agv.CS(), dictionary);
            SyncWallpaperIdsAsync();
            playbackReportTimestamp = TimeUtils.TimeStamp();
        }
        else
        {
            playbackTimer?.Stop();
        }
    }
}
