using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Consts;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Utils;
using Common.Utils;
using ElbeLix.Services;
using Microsoft.Win32;
using Newtonsoft.Json;
using Serilog;
using WallpaperRender.Helpers.AudioCapture;
using WallpaperRender.Helpers.MediaCapture;
using WallpaperRender.Interface;
using WallpaperRender.Services;
using WallpaperRender.Wallpapers;
using Process = System.Diagnostics.Process;
using Task = System.Threading.Tasks.Task;
using WPServices = WallpaperRender.Services;

namespace ElbeLix.Rpc;

public partial class WallpaperRpcService : IWallpaperRpcService
{
    private const string BlendImageResultKey = "blend_image_result";
    private const int FirstRetryDelaySeconds = 10;
    private const int ResetRestoreWallpaper = 3600;

    private const string Tag = "[Harmonization]";
    private readonly object _dynamicMonitorSyncRoot = new object();
    private readonly object _harmonizationSyncRoot = new object();
    private CustomThreadingTimer? _apply988Timer;
    private CustomThreadingTimer? _continuousMonitorTimer;
    private int _continuousMonitorTimerInterval;
    private List<long> DefaultBlack { get; set; } = new List<long>(100);
    private bool _dynamicHarmonization;
    private Action<float[]>? _fftFrameAvailableEventHandler;
    private Action<string, object>? _injectionMediaEventHandler;
    private CustomThreadingTimer? _restoreWallpaperTimer;
    private List<ApplyedInformation> _usedWallpapers = new List<ApplyedInformation>();

    public WallpaperRpcService()
    {
        SubscribeEvents();
    }

    public event EventHandler<List<ApplyedInformation>>? WallpaperChanged;
    public event EventHandler<ApplyWallpaperError>? WallpaperError;

    public event EventHandler<EnginePlayerUpgradeInformation>? EnginePlayerUpgradeProgressChanged;

    private void SubscribeEvents()
    {
        var wallpaperService = App.GetService<IWallpaperService>();
        wallpaperService.WallpaperChanged += WallpaperService_WallpaperChanged;
        wallpaperService.WallpaperError += WallpaperRenderEvents_OnWallpaperError;

        var upgradeService = App.GetService<EnginePlayerUpgradeService>();
        upgradeService.EnginePlayerUpgradeInfomationChanged += EnginePlayerUpgradeService_PlayerInformationChanged;

        var enginePlayerService = App.GetService<WallpaperPlayerService>();
        enginePlayerService.EnginePlayerError += EnginePlayerService_EnginePlayerError;

        FFTFrameAvailableEventHandler();
    }

#if WALLPAPER_RPC_FOREIGN_DESIGN // another design's members (OnceCompleteService, ILocalWallpaperService, Wallpaper/PlayType/AppType, IPCService, ...): types that exist in no part; the build joins these members in WallpaperRpcService.Join.cs
    private async void EnginePlayerService_EnginePlayerError(object? sender, Exception e)
    {
        string error = wr.agv.Kr();
        int innerCode = (int)ErrorCode.UnknownError;
        ErrorCode report = ErrorCode.UnknownError;

        switch (e)
        {
            case PlayerCreateException pce:
            {
                // When the creation failure wraps an engine log exception, its inner code is used.
                // Otherwise the code comes from the creation exception itself.
                innerCode = pce.InnerException is EngineLogException logEx ? logEx.InnerErrorCode : pce.InnerCode;

                // A zero code keeps the default unknown message and unknown report code. The event
                // is still logged, tracked and raised below.
                if (innerCode == 0) break;
                if (innerCode == (int)ErrorCode.RestartWallpaper)
                {
                    error = wr.agv.Ks();
                }
                else if (!IsSuccessCode(innerCode))
                {
                    error = GetPlayerErrorMessage(innerCode);
                    // Codes that are not defined in ErrorCode are reported as EngineError, so the
                    // report value is always a named enum member.
                    report = Enum.IsDefined(typeof(ErrorCode), innerCode) ? (ErrorCode)innerCode : ErrorCode.EngineError;
                }

                break;
            }
            case RuntimeCheckException rce:
            {
                innerCode = rce.InnerCode;

                if (IsSuccessCode(innerCode)) break;

                error = GetPlayerErrorMessage(innerCode);
                // A runtime stop is reported as UnknownError. Every other failing runtime code is
                // cast straight to ErrorCode, even when it is not defined there.
                report = innerCode == (int)ErrorCode.RuntimeStopError
                    ? ErrorCode.UnknownError
                    : (ErrorCode)innerCode;

                break;
            }
            case WallpaperDeadException wde:
            {
                // When the player process has already exited, the player service is told to exit
                // when complete. No error is logged, tracked or raised in that case.
                if (wde.HasExited)
                {
                    App.GetService<WallpaperPlayerService>().ExitWhenComplete();
                    return;
                }

                // A normal exit and a restart request end the handler here, so neither raises
                // WallpaperError.
                if (wde.IsNormalExit) return;
                if (wde.Exception is RuntimeCheckException { InnerCode: (int)ErrorCode.RestartWallpaper })
                {
                    App.GetService<Serilog.ILogger>().Error(e, wr.agv.Kt());
                    return;
                }

                // Without an inner exception the code is UnknownError. With one, the message text
                // decides between BrokenBinError and EngineError, while the reported code stays
                // EngineError.
                innerCode = wde.Exception != null
                    ? (wde.Exception.Message.Contains(wr.agv.Ku()) ? (int)ErrorCode.BrokenBinError : (int)ErrorCode.EngineError)
                    : (int)ErrorCode.UnknownError;

                error = ErrorCode.EngineError.GetDescription();
                report = ErrorCode.EngineError;
                break;
            }
            case PingException pe:
            {
                innerCode = pe.InnerCode;
                // Codes at or below SuccessOperation are not failures. They keep the default
                // unknown message and report code.
                if (innerCode <= (int)ErrorCode.SuccessOperation) break;

                error = GetProcessErrorMessage(innerCode);
                report = (ErrorCode)innerCode;
                break;
            }
            default:
            {
                // Exceptions flagged as exit end the handler silently. Any other unrecognised
                // exception is reported as unknown.
                if (e is WpfLogToConsoleWithFileCopyException { IsExit: true }) return;

                innerCode = (int)ErrorCode.UnknownError;
                error = wr.agv.Kv();
                report = ErrorCode.UnknownError;
                break;
            }
        }

        // The order is log, then analytics, then event, so the error is recorded before
        // subscribers react to it.
        Serilog.Log.Error(e, wr.agv.Kw(), report, innerCode, error);

        var applyedInformation = new List<ApplyedInformation>();
        // Here every entry gets the current program path as WallpaperDir. The change handler and
        // the queries below use each wallpaper's own directory instead.
        string relative = DirectoryHelper.CurrentPath();
        foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
        {
            Ensure.NotNull(wallpaper, nameof(wallpaper));
            applyedInformation.Add(new ApplyedInformation
            {
                ApplyedId = wallpaper.Model.WallpaperInfo.Id,
                Window = wallpaper.Model.WallpaperInfo.Title,
                Format = wallpaper.Model.WallpaperInfo.Type,
                WallpaperDir = relative
            });
        }

        var livewallpaperEx = App.GetService<Common.Services.SensorsReporter>();

        // The switch count is read at report time, so it includes any engine switch made before
        // this failure.
        livewallpaperEx.Track(EventsExtraStrings.kErrorReport, new Dictionary<string, object>
        {
            { wr.agv.Kx(), innerCode.ToString() },
            { wr.agv.Ky(), App.GetService<WallpaperPlayerService>().GetSwitchEngineCount().ToString() },
            { wr.agv.Kz(), error },
            { wr.agv.KA(), e.Message }
        });

        RaiseWallpaperError(new ApplyWallpaperError
        {
            Code = innerCode,
            Message = error,
            Wallpapers = applyedInformation
        });
    }
#endif

    private string GetProcessErrorMessage(int innerCode)
    {
        var error = wr.agv.KB();
        switch ((ErrorCode)innerCode)
        {
            case ErrorCode.UnknownProcess:
                error = wr.agv.Kb();
                break;
            case ErrorCode.UnexpectedCloseMpv:
                error = wr.agv.KC();
                break;
            case ErrorCode.UnexpectedCloseRender:
                error = wr.agv.Kc();
                break;
            case ErrorCode.PluginError:
                error = wr.agv.KD();
                break;
            default:
                error = wr.agv.KB();
                break;
        }

        return error;
    }

    /// <summary>
    /// Adds CPU, GPU, launch timing, auto-start and process start data to the caller's dictionary
    /// in place. If a step fails, the error is logged and the entries already written are kept.
    /// </summary>
    private static void AppendLaunchInfo(Dictionary<string, object> extData)
    {
        try
        {
            extData[wr.agv.iZ()] = DeviceUtils.GetCpuName();
            extData[wr.agv.Kd()] = DeviceUtils.GetGpuName();
            extData[wr.agv.KE()] = App.GetService<WallpaperPlayerService>().GetLaunchTiming();
            extData[wr.agv.BD()] = App.GetService<IUserSettingsService>().Settings.AutoStart;

            using Process current = Process.GetCurrentProcess();
            extData[wr.agv.Ke()] = current.StartTime.ToString(wr.agv.KF());
            // This is the time elapsed since the process started, in milliseconds. For example, a
            // start at 12:00:00.000 read at 12:00:05.500 gives 5500.
            extData[wr.agv.Kf()] = (long)(DateTime.Now - current.StartTime).TotalMilliseconds;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, wr.agv.KG());
        }
    }

    private static bool IsFlutterUnexpectedClose(int innerCode)
    {
        ErrorCode error = (ErrorCode)innerCode;
        // Only these three codes count as an unexpected Flutter close.
        return error is ErrorCode.UnexpectedCloseFlutter1 or ErrorCode.UnexpectedCloseFlutter2
            or ErrorCode.UnexpectedCloseFlutterInject;
    }

    /// <summary>
    /// Rebuilds the active list from the wallpaper service, tracks first launches, drives the
    /// restore timer and rules, and then notifies subscribers.
    /// </summary>
    private void WallpaperService_WallpaperChanged(object? sender, EventArgs e)
    {
        var applyedInformation = new List<ApplyedInformation>();

        string relative = DirectoryHelper.CurrentPath();
        foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
        {
            applyedInformation.Add(new ApplyedInformation
            {
                ApplyedId = wallpaper.Model.WallpaperInfo.Id,
                Window = wallpaper.Model.WallpaperInfo.Title,
                Format = wallpaper.Model.WallpaperInfo.Type,
                WallpaperDir = GetWallpaperDirectory(wallpaper.Model.FilePath)
            });

            // The lookup runs against the previous snapshot, so only wallpapers whose id was not
            // active before can be tracked.
            var findUsed = _usedWallpapers.FirstOrDefault(item => item.ApplyedId == wallpaper.Model.WallpaperInfo.Id);

            // Scene wallpapers and wallpapers whose CreateTime is already zero are never tracked
            // here.
            if (findUsed == null && wallpaper.CreateTime > 0 && wallpaper is not SceneWallpaper)
            {
                Log.Information(wr.agv.KH(), wallpaper.Model.WallpaperInfo.Id);

                var filePath = wallpaper.Model.FilePath;

                var extArgs = new Dictionary<string, object>
                {
                    { wr.agv.hY(), wallpaper.Model.WallpaperInfo.Id },
                    { wr.agv.Kh(), wallpaper.Model.WallpaperInfo.Type.FormatStr() },
                    { wr.agv.KI(), TimeUtils.GetSpan(wallpaper.CreateTime) },
                    { wr.agv.Ki(), WallpaperHelper.IsSSD(relative) },
                    { wr.agv.KJ(), WallpaperHelper.IsSSD(filePath) },
                    { wr.agv.Kj(), App.GetService<WallpaperPlayerService>().CurrentEngineStartMode() }
                };
                App.GetService<Common.Services.SensorsReporter>().Track(wr.agv.KK(), extArgs);
                // Resetting CreateTime makes sure the launch event is sent at most once per
                // wallpaper instance.
                wallpaper.CreateTime = 0;
            }
        }

        // The snapshot is replaced only after the loop. Replacing it earlier would make every
        // wallpaper look already known.
        _usedWallpapers = applyedInformation;

        // Both settings are parsed with SafeInt. A value of zero or below enables the matching
        // restore behaviour below.
        int restoreMgTime = App.GetService<LogicSettingService>().GetString(wr.agv.bA(), wr.agv.Kk())
            .SafeInt();
        int defaultRestoreMgTime =
            App.GetService<LogicSettingService>().GetString(wr.agv.bA(), wr.agv.KL())
                .SafeInt();

        if (applyedInformation.Count > 0)
        {
            // A non-positive default value starts the periodic restore timer.
            // CheckRestoreWallpapers does nothing if the timer is already running.
            if (defaultRestoreMgTime <= 0)
            {
                CheckRestoreWallpapers();
            }

            if (restoreMgTime <= 0)
            {
                var currentStatus = App.GetService<WallpaperCarouselService>().CurrentStatus();
                // While the carousel is playing, the configured wallpaper is restored only if the
                // carousel says the last applied id needs reporting. In any other carousel state
                // it is always restored.
                if (currentStatus == CarouselStatus.Play
                        ? App.GetService<WallpaperCarouselService>()
                            .NeedReport(applyedInformation.LastOrDefault()?.ApplyedId)
                        : true)
                {
                    RestoreConfiguredWallpaper();
                }
            }
        }
        else
        {
            // With no active wallpapers the restore timer is stopped, not disposed, so
            // CheckRestoreWallpapers can start the same timer again.
            StopRestoreWallpapers();

            if (restoreMgTime <= 0)
            {
                CheckWallpaperRules(false);
            }
        }

        // Audio and media capture are re-evaluated before subscribers hear about the change, so
        // capture matches the new set of wallpapers.
        FFTFrameAvailableEventHandler();
        WallpaperChanged?.Invoke(this, applyedInformation);
    }

    /// <summary>
    /// Converts absolute path to just directory path
    /// </summary>
    private static string? GetWallpaperDirectory(string? filePath)
    {
        // Null or empty input gives null, as do unresolvable paths and any exception.
        if (string.IsNullOrEmpty(filePath)) return null;
        try
        {
            string? dir;
            // A path that is already a directory is returned in its full form, unchanged
            // otherwise.
            if (Directory.Exists(filePath)) // Check if it's already a directory
            {
                dir = filePath;
            }
            else
            {
                dir = Path.GetDirectoryName(filePath);
                // A bare file name has no directory part, so null is returned instead of resolving
                // against the working directory.
                if (string.IsNullOrEmpty(dir)) return null;
            }

            return Path.GetFullPath(dir);
        }
        catch (Exception e)
        {
            Log.Warning(e, wr.agv.Kg(), filePath);
            return null;
        }
    }

    /// <summary>
    /// Returns an empty list when the wallpaper service throws, so callers can treat failure as "no
    /// web wallpapers".
    /// </summary>
    private static List<Webview2Wallpaper> GetWebview2Wallpapers()
    {
        try
        {
            return App.GetService<IWallpaperService>().Wallpapers
                .OfType<Webview2Wallpaper>().ToList();
        }
        catch (Exception e)
        {
            Log.Warning(e, wr.agv.Kl());
            return new List<Webview2Wallpaper>(0);
        }
    }

    /// <summary>
    /// Starts capture when at least one WebView2 wallpaper is active and stops it when none are.
    /// The flag makes both transitions happen at most once.
    /// </summary>
    private void FFTFrameAvailableEventHandler()
    {
        List<Webview2Wallpaper> webview2Wallpapers;
        try
        {
            webview2Wallpapers = GetWebview2Wallpapers();
        }
        catch (Exception e)
        {
            Log.Warning(e, wr.agv.KM());
            return;
        }

        // The lock keeps subscribe and unsubscribe paired when the change event and the apply
        // paths call this at the same time.
        lock (_harmonizationSyncRoot)
        {
            try
            {
                if (webview2Wallpapers.Count > 0)
                {
                    if (!_dynamicHarmonization)
                    {
                        // The delegates are kept in fields so the same instances can be removed
                        // later. A fresh method group would not unsubscribe the original handler.
                        _fftFrameAvailableEventHandler = FFTFrameAvailableCallBack;
                        _injectionMediaEventHandler = MediaMonitorCallBack;
                        AudioCapture.Instance.FrameAvailable += _fftFrameAvailableEventHandler;
                        MediaInjectionPump.Instance.MediaEvent += _injectionMediaEventHandler;
                        // The start and stop calls are not awaited, so capture may still be
                        // starting after the flag is set.
                        AudioCapture.Instance.StartAsync();
                        MediaInjectionPump.Instance.StartAsync();
                        _dynamicHarmonization = true;
                        Log.Information(wr.agv.Km(), webview2Wallpapers.Count);
                    }
                }
                else
                {
                    if (_dynamicHarmonization)
                    {
                        AudioCapture.Instance.FrameAvailable -= _fftFrameAvailableEventHandler;
                        MediaInjectionPump.Instance.MediaEvent -= _injectionMediaEventHandler;

                        // The fields are cleared only after unsubscribing, because the removal
                        // needs the stored delegates.
                        _fftFrameAvailableEventHandler = null;
                        _injectionMediaEventHandler = null;

                        AudioCapture.Instance.StopAsync();
                        MediaInjectionPump.Instance.StopAsync();
                        _dynamicHarmonization = false;
                        Log.Information(wr.agv.KN());
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, wr.agv.Kn());
            }
        }
    }

    public Task<bool> ExistQualityWallpaperAsync()
    {
        bool targetMode = false;
        foreach (var item in App.GetService<IWallpaperService>().Wallpapers)
            if (item.IsSupportQuality && !item.Model.IsPreview)
            {
                targetMode = true;
                break;
            }

        return Task.FromResult(targetMode);
    }

    public Task ResetQualityWallpaperAsync()
    {
        return App.GetService<WallpaperService>().ShowQualityWallpapeAsync();
    }

    public Task<List<ApplyedInformation>> GetUsedWallpapers()
    {
        var usesWallpapers = new List<ApplyedInformation>();

        foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
        {
            usesWallpapers.Add(new ApplyedInformation
            {
                ApplyedId = wallpaper.Model.WallpaperInfo.Id,
                Window = wallpaper.Model.WallpaperInfo.Title,
                Format = wallpaper.Model.WallpaperInfo.Type,
                WallpaperDir = GetWallpaperDirectory(wallpaper.Model.FilePath)
            });
        }

        Log.Debug(wr.agv.KO(), usesWallpapers.JsonStringify());

        return Task.FromResult(usesWallpapers);
    }

    public Task<bool> CheckWallpaperImageMode(string id)
    {
        return Task.FromResult(App.GetService<IPlaybackMonitorService>().CheckWallpaperImageMode(id));
    }

    public Task<List<ApplyedInformation>> GetUsedWallpapersById(string id)
    {
        var usesWallpapers = new List<ApplyedInformation>();

        foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
        {
            // Carousel-driven instances are excluded, so only directly applied wallpapers with
            // this id are returned.
            if (wallpaper.Model.WallpaperInfo.Id == id && !wallpaper.Model.IsCarousel)
            {
                usesWallpapers.Add(new ApplyedInformation
                {
                    Window = wallpaper.Model.WallpaperInfo.Title,
                    ApplyedId = wallpaper.Model.WallpaperInfo.Id,
                    Format = wallpaper.Model.WallpaperInfo.Type,
                    WallpaperDir = GetWallpaperDirectory(wallpaper.Model.FilePath)
                });
            }
        }

        return Task.FromResult(usesWallpapers);
    }

    public Task<Dictionary<string, int>> GetWallpapersWithMonitor()
    {
        Dictionary<string, int> res = new Dictionary<string, int>();

        foreach (var wallpaper in App.GetService<IWallpaperService>().Wallpapers)
        {
            // If the same id is active on two screens, the first screen's index is kept.
            res.TryAdd(wallpaper.Model.WallpaperInfo.Id, wallpaper.Screen.Index);
        }

        return Task.FromResult(res);
    }

    public async Task<SetWallpaperResp> SetWallpaperAsync(string id, WallpaperType format, string filePath, string token,
        bool native)
    {
        return await SetWallpaperAsync(id, format, filePath, token, native, null);
    }

    public async Task<SetWallpaperResp> SetWallpaperPreviewAsync(string id, WallpaperType format, string filePath,
        string token, int countDown)
    {
        return await SetWallpaperPreviewAsync(id, format, filePath, token, countDown, null);
    }

#if WALLPAPER_RPC_FOREIGN_DESIGN // another design's members (OnceCompleteService, ILocalWallpaperService, Wallpaper/PlayType/AppType, IPCService, ...): types that exist in no part; the build joins these members in WallpaperRpcService.Join.cs
    public async Task<SetWallpaperResp> SetWallpaperAsync(string id, WallpaperType format, string filePath, string token,
        bool native, Dictionary<string, object>? extArgs)
    {
        return await App.GetService<OnceCompleteService>().RunAsync(async () =>
        {
            var sensorsReporter = App.GetService<SensorsReporter>();
            var wallpapers = new List<ApplyedInformation>();

            string videoOrPlaylistId = id;

            Wallpaper wallpaper;

            var response = await App.GetService<ILocalWallpaperService>().AddLocalWallpaperAsync(filePath, format);

            if (native)
            {
                // For native apply, an invalid path returns at once with WpeFileInvalidPath.
                // Nothing is tracked, applied or raised in that case.
                if (response.Succeed == false && response.Error == SetLocalWallpaperError.InvalidPath)
                {
                    return new SetWallpaperResp
                    {
                        Id = id,
                        Type = format,
                        Uri = filePath,
                        Token = token,
                        Code = (int)ErrorCode.WpeFileInvalidPath,
                        Message = "The encrypted and protected video cannot be configured as native wallpaper, please check!",
                        Viewer = false,
                        Wallpapers = wallpapers
                    };
                }

                wallpaper = new Wallpaper
                {
                    Id = response.Id!,
                    Project = Path.GetDirectoryName(response.WallpaperLibPath!)!,
                    Local = filePath,
                    ExistPlayerConfig = response.ExistPlayerConfig,
                    CanDiy = response.CanDiy,
                    Formats = response.Formats,
                    Type = response.Type!,
                    Monitor = 1,
                    Version = response.Miniversion ?? string.Empty,
                    Size = response.Size,
                    Scales = response.Scales
                };

                // For native apply, the response carries the id assigned by the local library, not
                // the caller's id.
                videoOrPlaylistId = wallpaper.Id;
            }
            else
            {
                wallpaper = new Wallpaper
                {
                    Id = id
                };
            }

            // A dictionary passed in by the caller is modified in place by AppendLaunchInfo.
            extArgs ??= new Dictionary<string, object>();

            AppendLaunchInfo(extArgs);

            sensorsReporter.Track(EventsExtraStrings.kShowStart, extArgs);

            // The native map is cleared before every apply, so no entries from an earlier apply
            // remain.
            App.Arguments.NativeWpeMap.Clear();

            var preloadService = App.GetService<WallpaperSceneRenderService>();
            preloadService.PreLaunchTask("native_command");

            var applyResult = await App.GetService<IWallpaperService>().ApplyWallpaperAsync(wallpaper, format,
                AppType.App.Check(wallpaper.Type) ? PlayType.Playlist : PlayType.Video);

            var success = applyResult.Success;
            var applyErrorCode = applyResult.ErrorCode;

            ApplyWallpaperError? applyError = null;

            if (success)
            {
                Log.Information(wr.agv.KN());

                // A successful apply removes both the target monitor and the main-screen index
                // from DefaultBlack.
                if (DefaultBlack.Contains(wallpaper.Monitor) ||
                    DefaultBlack.Contains(ScreenHelper.MAIN_SCREEN_INDEX))
                {
                    var id1 = wallpaper.Monitor;
                    DefaultBlack.RemoveAll(it =>
                        id1 == it || it == ScreenHelper.MAIN_SCREEN_INDEX);
                }

                wallpapers.Add(new ApplyedInformation
                {
                    ApplyedId = wallpaper.Id,
                    Window = wallpaper.Title,
                    Format = format,
                    WallpaperDir = GetWallpaperDirectory(wallpaper.Local) ?? string.Empty
                });

                if (!preloadService.IsReady)
                    await preloadService.PerformPreload();

                // Set on success only. The change handler later replaces this snapshot with the
                // full list from the service.
                _usedWallpapers = wallpapers;
                FFTFrameAvailableEventHandler();

                CheckWallpaperRules(false);
            }
            else
            {
                var innerCode = applyErrorCode ?? ErrorCode.UnknownError;
                applyError = new ApplyWallpaperError
                {
                    Code = (int)innerCode,
                    Message = innerCode.GetDescription(),
                    Wallpapers = wallpapers,
                    EnginePlayerError = applyResult.EnginePlayerError,
                    EnginePlayerError201 = applyResult.EnginePlayerError201
                };
            }

            var response2 = new SetWallpaperResp
            {
                Id = videoOrPlaylistId,
                Type = format,
                Uri = filePath,
                Token = token,
                Code = (int)(applyErrorCode ?? ErrorCode.Success),
                Message = applyErrorCode == null ? string.Empty : applyErrorCode.GetDescription(),
                Viewer = false,
                Wallpapers = wallpapers,
                Monitor = wallpaper.Monitor,
                EngineErrorMessage = applyResult.EnginePlayerError,
                EngineErrorMessage201 = applyResult.EnginePlayerError201,
                EngineErrorMessageFromEvent = applyResult.EnginePlayerErrorFromEvent,
                FFmpegErrorMessage = applyResult.FFmpegErrorMessage
            };

            if (success)
            {
                App.GetService<CustomizeListenerService>().ReportSetWallpaper(response2);
                App.GetService<PreventPowerShutdownService>().Report();
                App.GetService<WallpaperSceneRenderService>().PreLaunchTask(reason: "set_succured");
            }

            sensorsReporter.Track(EventsExtraStrings.kShowFinish, new Dictionary<string, object>
            {
                { wr.agv.KP(), success },
                { "error_code", (int?)applyErrorCode }
            });

            // WallpaperError is raised after the finish event is tracked, just before the response
            // is returned.
            if (applyError != null)
            {
                WallpaperError?.Invoke(this, applyError);
            }

            return response2;
        });
    }

    public async Task<SetWallpaperResp> SetWallpaperPreviewAsync(string id, WallpaperType format, string filePath,
        string token, int countDown, Dictionary<string, object>? extArgs)
    {
        return await App.GetService<OnceCompleteService>().RunAsync(async () =>
        {
            var sensorsReporter = App.GetService<SensorsReporter>();
            sensorsReporter.Track(EventsExtraStrings.kPreviewStart, extArgs ?? new());

            // Captured before the apply, so the preview receives the engine state as it was before
            // this call.
            bool currentEngineState = App.GetService<WallpaperPlayerService>().IsAlive;

            var wallpapers = new List<ApplyedInformation>();

            var wallpaper = new Wallpaper
            {
                Id = id,
                Project = filePath,
                ExistPlayerConfig = true,
                ExtraData = new Dictionary<string, object>
                {
                    { wr.agv.KQ(), countDown },
                    { wr.agv.KR(), currentEngineState }
                }
            };

            var preloadService = App.GetService<WallpaperSceneRenderService>();
            preloadService.PreLaunchTask("preview_wallpaper");

            var applyResult = await App.GetService<IWallpaperService>().ApplyWallpaperAsync(wallpaper, format, PlayType.Preview);
            var success = applyResult.Success;
            var applyErrorCode = applyResult.ErrorCode;

            ApplyWallpaperError? applyError = null;

            if (success)
            {
                Log.Information(wr.agv.KN());

                if (!preloadService.IsReady)
                    await preloadService.PerformPreload();

                // A successful preview leaves the active snapshot empty, because no entries are
                // added for previews.
                _usedWallpapers = wallpapers;
                FFTFrameAvailableEventHandler();

                CheckWallpaperRules(false);
            }
            else
            {
                var innerCode = applyErrorCode ?? ErrorCode.UnknownError;
                applyError = new ApplyWallpaperError
                {
                    Code = (int)innerCode,
                    Message = innerCode.GetDescription(),
                    Wallpapers = wallpapers,
                    EnginePlayerError = applyResult.EnginePlayerError,
                    EnginePlayerError201 = applyResult.EnginePlayerError201
                };
            }

            var response2 = new SetWallpaperResp
            {
                Id = id,
                Type = format,
                Uri = filePath,
                Token = token,
                Code = (int)(applyErrorCode ?? ErrorCode.Success),
                Message = applyErrorCode == null ? string.Empty : applyErrorCode.GetDescription(),
                Viewer = success,
                Wallpapers = wallpapers,
                Monitor = wallpaper.Monitor,
                EngineErrorMessage = applyResult.EnginePlayerError,
                EngineErrorMessage201 = applyResult.EnginePlayerError201,
                EngineErrorMessageFromEvent = applyResult.EnginePlayerErrorFromEvent,
                FFmpegErrorMessage = applyResult.FFmpegErrorMessage
            };

            if (success)
            {
                App.GetService<WallpaperSceneRenderService>().PreLaunchTask(reason: "preview_succured");
            }

            sensorsReporter.Track(EventsExtraStrings.kPreviewFinish, new Dictionary<string, object>
            {
                { wr.agv.KP(), success },
                { "error_code", (int?)applyErrorCode }
            });

            if (applyError != null)
            {
                WallpaperError?.Invoke(this, applyError);
            }

            return response2;
        });
    }
#endif
    
#if WALLPAPER_RPC_FOREIGN_DESIGN // another design's members (OnceCompleteService, ILocalWallpaperService, Wallpaper/PlayType/AppType, IPCService, ...): types that exist in no part; the build joins these members in WallpaperRpcService.Join.cs
    public async Task CloseWallpaperAsync(ApplyedInformation applyedWallpaper)
    {
        await App.GetService<UserBehaviorListenerService>().UploadAsync(async () =>
        {
            await App.GetService<WallpaperService>().CloseWallpaperAsync(applyedWallpaper.Window);

            App.GetService<KeyboardHook2Service>().OnLastWallpaperEnd();

            // While any carousel is active, the player check is skipped so the carousel can keep
            // the player running.
            if (App.GetServices<ICarouselService>().Any(it => it.HasActive()))
                return;

            await CheckPlayerAndThrow();
        });
    }

    public Task<WallpaperPausedStatus> GetWallpaperPausedStatus(ApplyedInformation applyedWallpaper)
    {
        var wallpaper = App.GetService<IWallpaperService>().Wallpapers.FirstOrDefault(it =>
            it.Model.WallpaperInfo.Id == applyedWallpaper.ApplyedId);

        return Task.FromResult(wallpaper?.PauseType ?? WallpaperPausedStatus.None);
    }

    public async Task CloseAllWallpaperAsync()
    {
        await App.GetService<UserBehaviorListenerService>().UploadAsync(async () =>
        {
            await App.GetService<WallpaperService>().CloseAllWallpaperAsync();

            App.GetService<KeyboardHook2Service>().OnLastWallpaperEnd();

            if (App.GetServices<ICarouselService>().Any(it => it.HasActive()))
                return;

            await CheckPlayerAndThrow();
        });
    }

    public async Task SetScreenSaverAsync(WallpaperType format, string filePath)
    {
        var sensorsReporter = App.GetService<SensorsReporter>();
        sensorsReporter.Track(EventsExtraStrings.kScreenSaverStart);

        await App.GetService<IWallpaperService>().ApplyScreenSaverWallpaperAsync(format, filePath);

        await Task.Delay(10);

        App.GetService<ConfigureScreenSaverService>().Configure();

        sensorsReporter.Track(EventsExtraStrings.kScreenSaverFinish, new Dictionary<string, object>
        {
            { wr.agv.KP(), true },
            { wr.agv.KQP(), null! }
        });
    }

    public Task<bool> EnginePlayerAvailable()
    {
        var pathResolver = new FilePathResolver(new RealFileSystem(), new CrossPlatformPath(),
            Settings<WallpaperLivePlayerSettingsData>.Default.WallpaperLivePlayerDefaultLocationPath);
        var enginePlayerService = new EnginePlayerService(pathResolver);

        // Returns false when no engine player exists on disk for the current engine version.
        if (pathResolver.GetExistingEnginePlayerPath(enginePlayerService.GetEngineVersion()) == null)
            return Task.FromResult(false);
        return Task.FromResult(true);
    }
#endif

    public Task<CheckEnginePlayerVersionResp> CheckEnginePlayerVersion()
    {
        return Task.FromResult(new CheckEnginePlayerVersionResp
        {
            AvailableVersion = UpgradeSummary.None
        });
    }

    private void EnginePlayerUpgradeService_PlayerInformationChanged(object? sender,
        EnginePlayerUpgradeInformation e)
    {
        EnginePlayerUpgradeProgressChanged?.Invoke(this, e);
    }

    public Task ConfigureScreenSaver()
    {
        var enginePlayerService = App.GetService<WallpaperPlayerService>();
        return Task.CompletedTask;
    }

    public async Task SetDisplaySettingsAsync(bool duplicateScreen)
    {
        await Task.CompletedTask;
    }

#if WALLPAPER_RPC_FOREIGN_DESIGN // another design's members (OnceCompleteService, ILocalWallpaperService, Wallpaper/PlayType/AppType, IPCService, ...): types that exist in no part; the build joins these members in WallpaperRpcService.Join.cs
    public async Task ExitAsync()
    {
        await App.GetService<OnceCompleteService>().RunAsync(async () =>
        {
            var sensorsReporter = App.GetService<SensorsReporter>();
            try
            {
                sensorsReporter.Track(EventsExtraStrings.kExit);
                await CheckPlayerAndThrow();
            }
            finally
            {
                // Inside finally, cleanup and shutdown run even when the player check throws.
                DefaultBlack.Clear();
                App.Current.ShutdownCancellationTokenSource.Cancel();
                App.Current.Shutdown();
            }
        });
    }

    public async Task RebootAsync()
    {
        await App.GetService<OnceCompleteService>().RunAsync(async () =>
        {
            var sensorsReporter = App.GetService<SensorsReporter>();

            try
            {
                sensorsReporter.Track(EventsExtraStrings.kReboot);
                await CheckPlayerAndThrow();
            }
            finally
            {
                DefaultBlack.Clear();
                App.Current.ShutdownCancellationTokenSource.Cancel();
                App.Current.Shutdown();
                // The restart is requested only after cancellation and shutdown have been issued.
                ExecutableHelper.RestartCurrentProgram();
            }
        });
    }

    public async Task EngineWallpaperUiReady(string window, string pkg, string id)
    {
        // An id of the form "a,b" passes its second part as the screen index, and int.Parse throws
        // if that part is not numeric. Any other id is matched against the active wallpapers.
        var parts = id?.Split(',');
        if (parts?.Length == 2)
        {
            App.GetService<IPlaybackMonitorService>().EnginePlaybackReady(int.Parse(parts[1]));
        }
        else
        {
            var instance = App.GetService<IWallpaperService>().Wallpapers.FirstOrDefault(el => el.Model.WallpaperInfo.Id == id);
            if (instance != null)
            {
                App.GetService<IPlaybackMonitorService>().EnginePlaybackReady(instance.Screen.Index);
                Serilog.Log.Information(wr.agv.KS(), instance.Screen.Index);
            }
            else
            {
                Serilog.Log.Warning(string.Format(wr.agv.KT(), id));
            }
        }

        // The preview state is read before CompileReady is signalled to the player service.
        bool isPreviewMode = await IsPreviewCountdownProcessAsync();

        App.GetService<WallpaperPlayerService>().CompileReady();

        string recordBlendImageProcKey = wr.agv.KU();
        ProcessState state;
        if (isPreviewMode)
        {
            // Only a background-process launch with video background processing turned off limits
            // the state to video and tells the engine to play video.
            if (EnvironmentHelper.IsExistArgumentSafe(Constants.RUN_ARG_BACKGROUND_PROCESS)
                && !App.GetService<IUserSettingsService>().Settings.IsVideoBackgroundProcess)
            {
                state = ProcessState.VideoLimit;
                IPCService.GetInstance().WriteToEngine(new StartWallpaperCommand(Constants.RUN_ARG_PLAYVIDEO));
            }
            else
            {
                state = ProcessState.Others;
            }
        }
        else
        {
            state = ProcessState.Others;
        }

        await App.GetService<WallpaperProcessService>().CheckAndCloseProcessAsync(state, true);

        var blendImageJson = Settings<JObj>.Default.SafeData.GetTyped<JStr?>(recordBlendImageProcKey);
        // The blend form is handled only for the video state and only when a blend flag has been
        // stored.
        if (Enums.AppType.Video.Check(state) && blendImageJson != null)
        {
            var isBlend = blendImageJson.Value.SafeBool();
            // The blend form process is killed before the engine is told what to play, so only one
            // blend form can run.
            App.GetService<WallpaperProcessService>()
                .KillProcessByPath(
                    Constants.BLEND_IMAGE_FORM_PATH);

            if (isBlend)
            {
                IPCService.GetInstance().WriteToEngine(new StartWallpaperCommand(Constants.RUN_ARG_PLAYIMAGE));
            }
            else
            {
                // A non-empty result from PullBlendForm means failure, and the error it returned
                // is thrown.
                if (!string.IsNullOrWhiteSpace(WallpaperAssist2Service.PullBlendForm(true, out var error)))
                {
                    throw error?.ToEx();
                }
            }
        }
    }
#endif

    /// <summary>
    /// Creates the restore timer on first use and starts it if it is idle. The rules are checked
    /// once right away, before the first tick.
    /// </summary>
    private void CheckRestoreWallpapers()
    {
        if (_restoreWallpaperTimer == null)
        {
            int actualRestoreTime = App.GetService<LogicSettingService>().GetInt(wr.agv.BY(), wr.agv.Ko());
            // A setting of zero gives 1800000 ms, which is 30 minutes. Any other value is read as
            // seconds, so 60 gives 60000 ms.
            _restoreWallpaperTimer =
                new CustomThreadingTimer(actualRestoreTime == 0 ? 1800000 : actualRestoreTime * 1000);
            _restoreWallpaperTimer.Tick += RestoreWallpaperTimer_Tick;
        }

        if (!_restoreWallpaperTimer.IsRunning)
        {
            CheckWallpaperRules(true);
            _restoreWallpaperTimer.Start();
        }
    }

    /// <summary>
    /// Only stops the timer. The instance and its Tick subscription are kept for the next start.
    /// </summary>
    private void StopRestoreWallpapers()
    {
        if (_restoreWallpaperTimer != null && _restoreWallpaperTimer.IsRunning)
        {
            _restoreWallpaperTimer.Stop();
        }
    }
}
