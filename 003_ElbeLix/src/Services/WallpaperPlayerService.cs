/*
 * Runs and watches the external engine player process that renders scene wallpapers, and passes
 * wallpaper commands to it through an RPC client. Registry settings decide the start mode:
 * `_enableMirrorMode` is recomputed by several methods and read by `CurrentEngineStartMode` and
 * `SetSceneWallpaper`. Window lookups poll the desktop for the player's scene and mirror windows.
 * They stop when `_processId` becomes null or when a newer lookup replaces `_progressId`. When the
 * process ends, `ProcessExited` sorts the exit code into one of three outcomes: hand playback back
 * to the carousel, repair the player after repeated exits, or schedule a restart after a doubling
 * delay. An hourly timer clears the crash count.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using Common;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.UI.Helpers;
using Common.Utils;
using Newtonsoft.Json;
using Serilog;
using WallpaperRender.Exceptions;
using WallpaperRender.Interface;
using WallpaperRender.Services;

namespace ElbeLix.Services;

/// <summary>
/// 负责启动 EnginePlayer.exe
/// </summary>
public partial class WallpaperPlayerService : IWallpaperPlayerDelegate
{
    /// <summary>
    /// Pending window lookup started by `SetSceneWallpaper`. Each call awaits and disposes the
    /// previous one before starting another, so only one lookup is tracked at a time.
    /// </summary>
    private Task<IntPtr>? _windowHandleTask;
    /// <summary>
    /// Token passed to each window lookup task. Cancelling it ends the wait inside
    /// `SetSceneWallpaper`'s background task.
    /// </summary>
    private readonly CancellationTokenSource _tokenSource = new();

    /// <summary>
    /// 引擎播放器是否存在
    /// </summary>
    /// <returns>如果引擎播放器进程存在，则为 true</returns>
    public bool HasEnginePlayerProcess()
    {
        // True only while a `Process` object is held and it has not exited. `ProcessExited` and
        // `StopService` null the field, so a stopped player reads false without touching
        // `HasExited`.
        return _processId != null && _processId.HasExited == false;
    }

    private Common.Job.ProcessJob? _job;

    /// <summary>
    /// 壁纸播放器进程
    /// </summary>
    private Process? _processId;

    /// <summary>
    /// Clearing `_sleepCount` makes the next crash restart at once rather than after a delay.
    /// Stopping the hourly timer is temporary, because `ProcessExited` starts it again on the next
    /// crash.
    /// </summary>
    public void ResetCrashCount()
    {
        _sleepCount = 0;
        _crashCount = 0;
        _retryTimerCountSecond?.Stop();
    }

    /// <summary>
    /// Cancels any delayed restart that `ProcessExited` scheduled; the cancelled `Task.Delay`
    /// throws, so that restart never runs. Errors from `Cancel` are swallowed, and the field is
    /// cleared so the next crash creates a fresh source.
    /// </summary>
    private void ResetToken()
    {
        try
        {
            _retryTokenSource?.Cancel();
        }
        catch
        {
        }

        _retryTokenSource = null;
    }

    /// <summary>
    /// Cap in seconds on the crash backoff. Starting at 5 and doubling gives 5, 10, 20 … 1280, then
    /// 1800 from then on.
    /// </summary>
    private const int MaxSleep = 60 * 30;

    /// <summary>
    /// Raised by `ProcessExited` only for exits that are neither manual nor in the normal-exit code
    /// list. It carries the exit code, current start mode and retry count.
    /// </summary>
    public event EventHandler<Exception>? EnginePlayerError;

    /// <summary>
    ///     开机自启动，播放器启动次数
    /// </summary>
    private int _processCreateCount;

    /// <summary>
    ///     播放器崩溃后启动次数
    /// </summary>
    private int _retrycount;

    /// <summary>
    ///     播放器崩溃后睡眠时间
    /// </summary>
    private int _sleepCount;

    /// <summary>
    ///     崩溃次数
    /// </summary>
    private int _crashCount;

    /// <summary>
    ///     睡眠计时器
    /// </summary>
    private CustomThreadingTimer? _retryTimerCountSecond;

    /// <summary>
    ///     取消睡眠token
    /// </summary>
    private CancellationTokenSource? _retryTokenSource;

    /// <summary>
    ///     是否手动退出engine
    /// </summary>
    private bool _manualExit;

    /// <summary>
    /// True selects the DEBUG start mode and is sent as `IsD3D12`. It also forces `CompatibleMode`
    /// to 0 in `SetSceneWallpaper`.
    /// </summary>
    private bool _enableMirrorMode;
    private bool _useRpc;
    /// <summary>
    /// Stopwatch ticks between the timestamp written in the RPC info file and the moment that file
    /// was read.
    /// </summary>
    private long _rpcCost;
    /// <summary>
    /// Set by `TrackEngineLaunchTime` only when the RPC connection attempt fails.
    /// </summary>
    private long _openWallpaperTime;
    private long _processStartTime;
    /// <summary>
    /// Fixed at construction from the app's last start time. `IsFristOpenAfterBoot` compares it
    /// with the boot time.
    /// </summary>
    private long _lastOpenTime;
    private const string ExtractingEnginePlayer = "ExtractingEnginePlayer";
    /// <summary>
    /// Holds the code of the latest exit that was neither manual nor normal.
    /// </summary>
    private int _lastExitCode;
    /// <summary>
    /// Handles belong to the current player process, so `ExitEnginePlayer` clears both maps when it
    /// kills it.
    /// </summary>
    private Dictionary<string, IntPtr> _sceneWindowHandles = new();
    private Dictionary<string, IntPtr> _mirrorWindowHandles = new();
    /// <summary>
    /// Completed with false when the player exits with a crash code. `ExitEnginePlayer` swaps in a
    /// new source only once the current one has completed, so pending waiters are not orphaned.
    /// </summary>
    private TaskCompletionSource<bool> _processExitedTask = new();
    /// <summary>
    /// When false, the repair step after more than three launches is skipped and no restart is
    /// scheduled either.
    /// </summary>
    private bool _needRepair = true;
    /// <summary>
    /// `GetOpenTiming` reads the command-line restart/boot flags only while this is true and clears
    /// it, so those flags affect only the first open. `GetLaunchTiming` reads it without clearing.
    /// </summary>
    private bool _checkMirrorFrist = true;

    /// <summary>
    /// The upgrade subscription lets a successful player upgrade trigger a start. The stored exit
    /// code is reset to 0 so a value from an earlier run is not read as current. The carousel
    /// switch counter is reset to the configured maximum, which defaults to 100.
    /// </summary>
    public WallpaperPlayerService()
    {
        InitEnginePlayerUpgradeService();
        RegistryHelper.SetBehaviorRegistryValue(RegistryKeyDefinitions.EnginePlayerExitCode, 0);
        InitEngineStartData();
        _lastOpenTime = App.LastStartTime;
        var registryDesktopMaxCount = App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.DESKTOP_SETTING, LogicSettingKeys.DesktopMaxDynamicWallpaperCount, 100);
        App.GetService<WallpaperCarouselService>().ResetDDProjectSwitchTimes(registryDesktopMaxCount);
    }

    /// <summary>
    /// In DEBUG start mode, mirror turns on if mirror scene or RPC mode is enabled, or if the
    /// screen count is zero or less; for example, all off with a count of 0 gives true. Otherwise
    /// it needs mirror scene on, input hook off and a count above 0; a count of 2 with the hook on
    /// gives false.
    /// </summary>
    private void InitEngineStartData()
    {
        var enableMirror = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableMirrorScene).SafeBool();
        var enableInputHook = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableInputHook).SafeBool();
        var enableRpcMode = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableRpcMode).SafeBool();
        var mirrorScreenCount = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.MirrorScreenCount).SafeInt();
        if (IsDebug())
        {
            _enableMirrorMode = enableMirror || enableRpcMode || mirrorScreenCount <= 0;
        }
        else
        {
            _enableMirrorMode = enableMirror && enableInputHook != true && mirrorScreenCount > 0;
        }
    }

    private bool IsDebug()
    {
        // Read from the registry on every call, so a change to the start mode takes effect without
        // recreating the service.
        return RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EngineStartMode).SafeString() == EngineStartMode.DEBUG;
    }

    private void InitEnginePlayerUpgradeService()
    {
        var service = App.GetService<EnginePlayerUpgradeService>();
        service.EnginePlayerUpgradeInfomationChanged += OnEnginePlayerUpgradeChanged;
    }

    private void OnEnginePlayerUpgradeChanged(object? sender, EnginePlayerUpgradeInformation e)
    {
        // Only the Success status starts the player. The start is not awaited, so the upgrade
        // event handler returns at once.
        if (e.UpgradeStatus == EnginePlayerUpgradeInformation.EnginePlayerUpgradeStatus.Success)
        {
            Log.Information("升级线程通知播放器开始启动");
            _ = TryStartWallpaperPlayerProcess();
        }
    }

    /// <summary>
    /// 引擎播放器是否正在启动中
    /// </summary>
    /// <returns>如果引擎播放器正在启动，则为 true</returns>
    public bool EnginePlayerProcessStarting()
    {
        // The semaphore has a single slot, so a count of 0 means some caller currently holds it
        // for a start.
        return _semaphoreSlimForStartProcess.CurrentCount == 0;
    }

    /// <summary>
    /// 停止服务
    /// </summary>
    public void StopService()
    {
        Log.Information("应用程序正在关闭...");
        if (_processId != null)
        {
            // Unsubscribing before `Kill` keeps `ProcessExited` from treating this stop as a
            // crash, so no error event, backoff or restart follows.
            _processId.Exited -= ProcessExited;
            _processId.Kill();
            _processId = null;
        }
    }

    /// <summary>
    /// 检查d3d12渲染是否启用，设置引擎启动模式
    /// </summary>
    /// <returns></returns>
    private async Task TrySetEngineStartMode()
    {
        // Yields at once so the caller (`ProcessExited`) continues before the registry is read.
        await Task.Delay(1);
        var enableD3d12 = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableD3D12).SafeBool(false);
        var videoPlayMode = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.VideoPlayMode).SafeInt();
        // Both conditions are needed: D3D12 enabled and a positive video play mode. For example,
        // mode 2 with D3D12 on gives true; mode 0 gives false.
        _enableMirrorMode = enableD3d12 && videoPlayMode > 0;
    }
    /// <summary>
    /// Unlike `InitEngineStartData`, this reads RPC mode rather than the mirror-scene flag. In
    /// DEBUG, mirror is on if RPC is on, the count is ≤ 0, or the hook is off. Otherwise it needs
    /// hook off, count &gt; 0 and RPC on; for example, hook off, count 1 and RPC off gives false.
    /// </summary>
    private void UpdatesRegistryValue()
    {
        var enableInputHook = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableInputHook).SafeBool(false);
        var enableRpcMode = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableRpcMode).SafeBool(false);
        var mirrorScreenCount = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.MirrorScreenCount).SafeInt();
        if (IsDebug())
        {
            _enableMirrorMode = enableRpcMode || mirrorScreenCount <= 0 || !enableInputHook;
        }
        else
        {
            _enableMirrorMode = !enableInputHook && mirrorScreenCount > 0 && enableRpcMode;
        }
    }
    
    /// <summary>
    /// Writes a DX label and overwrites `EnableD3D12`. When the compatibility check reports true,
    /// the label is "dx12" and the flag becomes 1, unless both `EnableMirrorScene` and the current
    /// `EnableD3D12` are set, which gives 0. A false check writes "dx11" and 0. Any exception
    /// writes "unknown" and 0. Both writes run after the try, so every outcome is stored.
    /// </summary>
    public async Task CheckDxVersion()
    {
        // 检查 DX11/DX12 版本并设置注册表
        string dx = string.Empty;
        int setDx = -1;
        try
        {
            var (dx11, _) = await CompatHelper.IsDX11Installed();
            if (dx11)
            {
                dx = "dx12";
                // 仅在两个开关都启用时强制使用 Dx11
                bool isMirrorEnabled = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableMirrorScene).SafeBool(false);
                bool isDx11Enabled = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableD3D12).SafeBool(false);
                if (isMirrorEnabled && isDx11Enabled)
                {
                    setDx = 0; // 开启 DX11 驱动
                }
                else
                {
                    setDx = 1; // 默认启用 DX12 驱动
                }
            }
            else
            {
                dx = "dx11";
                setDx = 0; // 使用 DX11 驱动
            }

        }
        catch
        {
            dx = "unknown";
            setDx = 0; // 使用 DX11 驱动
        }
        RegistryHelper.SetConfigRegistryValue(RegistryKeyDefinitions.DxVersion, dx);
        RegistryHelper.SetConfigRegistryValue(RegistryKeyDefinitions.EnableD3D12, setDx);
    }
    
    /// <summary>
    /// The mirror flag alone chooses the result: true gives DEBUG, false gives NORMAL. This value
    /// is reported in `EnginePlayerException`.
    /// </summary>
    public string CurrentEngineStartMode()
    {
        if (!_enableMirrorMode)
        {
            return EngineStartMode.NORMAL;
        }
        else
        {
            return EngineStartMode.DEBUG;
        }
    }

    /// <summary>
    /// 在开机自启动后会过一段时间才启动引擎播放器
    /// </summary>
    public async Task TryStartWallpaperPlayerProcess()
    {
        // Refreshes mirror mode from the registry first, so the start uses current settings rather
        // than those read at construction.
        UpdatesRegistryValue();
        await InternalTryStartWallpaperPlayerProcess();
    }

    /// <summary>
    /// 更新壁纸播放器模式
    /// </summary>
    private void UpdateWallpaperPlayerMode()
    {
        if (!_enableMirrorMode && !IsDebug())
        {
            var enableInputHook = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableInputHook);
            var enableRpcMode = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableRpcMode);
            var mirrorScreenCount = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.MirrorScreenCount);
            if (enableInputHook != null && enableRpcMode != null && mirrorScreenCount != null)
            {
                _enableMirrorMode = !enableInputHook.SafeBool(false) && enableRpcMode.SafeBool(false) && mirrorScreenCount.SafeInt(0) > 0;
            }
        }
        else if (IsDebug() && _enableMirrorMode)
        {
            var enableInputHook = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableInputHook);
            var enableRpcMode = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableRpcMode);
            var mirrorScreenCount = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.MirrorScreenCount);
            if (enableInputHook != null && enableRpcMode != null && mirrorScreenCount != null)
            {
                _enableMirrorMode = !enableInputHook.SafeBool(false) || enableRpcMode.SafeBool(false) || !(mirrorScreenCount.SafeInt(0) > 0);
            }
        }
    }

    /// <summary>
    /// 检查是否启用D3D12和镜像模式
    /// </summary>
    /// <returns></returns>
    private bool CheckWhetherEnableD3D12Mirror()
    {
        var enableInputHook = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableInputHook).SafeBool(false);
        var enableRpcMode = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.EnableRpcMode).SafeBool(false);
        var mirrorScreenCount = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.MirrorScreenCount).SafeInt();
        if (IsDebug())
        {
            return enableRpcMode || enableInputHook && mirrorScreenCount > 0;
        }
        return enableRpcMode && mirrorScreenCount > 0 || enableInputHook;
    }

    /// <summary>
    /// One slot: whoever holds it is starting the player, which `EnginePlayerProcessStarting`
    /// reports.
    /// </summary>
    private SemaphoreSlim _semaphoreSlimForStartProcess = new(1, 1);

    /// <summary>
    ///     等待播放器准备好，否则交给MPV
    /// </summary>
    /// <returns></returns>
    public async Task<ErrorCode> WaitEnginePlayerReady()
    {
        // Waits only when either readiness signal is still incomplete; otherwise returns OK at
        // once.
        if (!_mirrorReadyTask.Task.IsCompleted || !_projectReadyTask.Task.IsCompleted)
        {
            Serilog.Log.Debug($"{ExtractingEnginePlayer}：等待EnginePlayer启动中");
            var source = new CancellationTokenSource();
            source.CancelAfter(TimeSpan.FromSeconds(30));
            // Waits for any start in progress by taking the semaphore, releases it immediately so
            // it never blocks a start, then cancels the source. The source also cancels itself
            // after 30 seconds.
            _ = Task.Run(async () =>
            {
                await _semaphoreSlimForStartProcess.WaitAsync();
                _semaphoreSlimForStartProcess.Release();
                source.Cancel();
            }, source.Token);
            var info = await EnsureWallpaperPlayerReady();
            if (info)
            {
                Serilog.Log.Debug($"{ExtractingEnginePlayer}：EnginePlayer已启动成功");
            }
            else
            {
                Serilog.Log.Debug($"{ExtractingEnginePlayer}：EnginePlayer启动失败");
                return ErrorCode.EnginePlayerStartFailed;
            }
        }

        return ErrorCode.OK;
    }

    /// <summary>
    /// 等待EnginePlayer启动之后创建窗口
    /// </summary>
    public async Task<(IntPtr window, int processId)> WaitForSceneWallpaperWindow(string title)
    {
        IntPtr window;
        int processId = 0;
        // title作为一个进度
        _progressId = title;
        var stopWatch = Stopwatch.StartNew();
        const int timeOut = 20000;
        if (_processId != null)
        {
            // A running process counts as mirror-ready, which releases waiters on the mirror
            // signal.
            _mirrorReadyTask.TrySetResult(true);
        }

        Log.Debug("开启采集操作...{title}, {}, {_mirrorReadyTask.Task.IsCompleted}, {_projectReadyTask.Task.IsCompleted}", title, _processId?.Id, _mirrorReadyTask.Task.IsCompleted, _projectReadyTask.Task.IsCompleted);
        IEnumerable<WallpaperWindow> windowList;
        while (stopWatch.ElapsedMilliseconds < timeOut)
        {
            if (_processId == null)
            {
                Log.Information("ProjectCrashExit WaitForSceneWallpaperWindow 开启采集操作中取消...主程序无进程了");
                break;
            }

            // Waits up to 10 s for project readiness. If that signal does not arrive in time,
            // `WaitAsync` throws a cancellation exception to the caller instead of returning (0,
            // 0).
            await _projectReadyTask.Task.WaitAsync(new CancellationTokenSource(timeOut / 2).Token);
            windowList = EnumWindowUtils.FindWallpaperWindows();
            // Stays 0, so the first window in enumeration order with a matching title prefix and a
            // positive `CreateTime` is returned.
            var createTime = 0L;
            foreach (var wallpaperWindow in windowList)
            {
                if (wallpaperWindow.Title.StartsWith(title) && wallpaperWindow.CreateTime > createTime)
                {
                    window = wallpaperWindow.Handle;
                    processId = wallpaperWindow.ProcessId;
                    Log.Information("Project Get WIndow {window}, {processId}", window, processId);
                    return (window, processId);
                }
            }

            // 进度结束
            if (_progressId != title) break;
            await Task.Delay(250);
        }

        Log.Information("Project Get Failed");
        return (0, 0);
    }

    /// <summary>
    /// 等待获取所有的Mirror窗口
    /// </summary>
    public async Task<(List<IntPtr> window, int processId)> WaitForSceneWallpaperMirrorWindows(int count)
    {
        var stopWatch = Stopwatch.StartNew();
        const int timeOut = 2000;
        if (_processId != null)
        {
            // Records the mirror process id and marks mirror readiness, so the wait inside the
            // loop normally returns at once.
            _mirrorProcessId = _processId.Id;
            _mirrorReadyTask.TrySetResult(true);
        }

        List<IntPtr> windows = [];
        IEnumerable<WallpaperWindow> windowList = [];
        while (stopWatch.ElapsedMilliseconds < timeOut)
        {
            // 可能崩溃了
            if (_processId == null)
            {
                Log.Information("ProjectCrashExit WaitForSceneWallpaperMirrorWindows 开启采集操作中取消...主程序无进程了");
                break;
            }

            await _mirrorReadyTask.Task.WaitAsync(new CancellationTokenSource(timeOut / 2).Token);
            var result = EnumWindowUtils.FindMirrorWindows("91B402A0C5be52ca");
            result.AddRange(EnumWindowUtils.FindMirrorWindows("UnityHwndHolder"));
            windowList = result;
            foreach (var t in windowList)
            {
                // The `Contains` check keeps handles unique while results build up across polls.
                if (!windows.Contains(t.Handle))
                {
                    windows.Add(t.Handle);
                    Log.Debug("GET WINDOW {t}, {t1}", t.Handle, t.ProcessId);
                }
            }

            if (windows.Count >= count)
            {
                // The pid comes from the first window of the latest poll. With a `count` of 0 or
                // less and an empty poll, `First` throws.
                var pid = windowList.First().ProcessId;
                Log.Debug("GET WINDOW Success {pid}", pid);
                return (windows, pid);
            }

            await Task.Delay(250);
        }

        Log.Information("Mirror Get Failed {}", windows.Count);

        return ([], 0);
    }

    /// <summary>
    /// 尝试链接RPC
    /// </summary>
    public async Task<bool> TryConnectWallpaperPlayerRpc()
    {
        var rpcFolder = RegistryHelper.GetConfigRegistryValue("RpcPath").SafeString();
        if (string.IsNullOrEmpty(rpcFolder) || !Path.Exists(rpcFolder))
        {
            Log.Error("RpcPathNotFound");
            return false;
        }

        var file = Path.Combine(rpcFolder, "RpcInfo");
        if (!File.Exists(file))
        {
            Log.Error($"{file} is not found");
            return false;
        }

        bool initStauts;
        try
        {
            var stream = await File.ReadAllTextAsync(file);
            var rpcInfo = stream.Split("::");
            // 延时数据
            _rpcCost = Stopwatch.GetTimestamp() - rpcInfo[2].SafeLong();
            var port = Encoding.UTF8.GetString(Convert.FromBase64String(rpcInfo[1]));

            int base64UrlLen = rpcInfo[0].Length;
            // base64url -> base64
            var tempbase64WebUrlStringBuilder = new StringBuilder(rpcInfo[0]);
            tempbase64WebUrlStringBuilder.Replace('-', '+');
            tempbase64WebUrlStringBuilder.Replace('_', '/');

            // Base64 填充
            var base64url = tempbase64WebUrlStringBuilder.ToString().PadRight(4 * ((base64UrlLen + 3) / 4), '=');
            var key = Encoding.UTF8.GetString(Convert.FromBase64String(base64url));
            Log.Information("{port}", port);
            var uri = $"ws://localhost:{port}";
            initStauts = await _rpcClient.InitRpcClient(uri, key);
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to connectWallpaperPlayerRpc");
            return false;
        }

        return initStauts;
    }

    /// <summary>
    /// 是否为开机自启动后第一次打开壁纸
    /// </summary>
    /// <returns></returns>
    public bool IsFristOpenAfterBoot()
    {
        var bootTime = TimeUtils.GetBootTime();
        return _lastOpenTime < bootTime;
    }

    /// <summary>
    /// 获取壁纸开启类型
    /// </summary>
    public string GetLaunchTiming()
    {
        try
        {
            if (_checkMirrorFrist)
            {
                var cmdArgs = CmdArgs.Parse(Environment.GetCommandLineArgs());
                var args = ServerArgs.FromCmdArgs(cmdArgs);
                if (args != null)
                {
                    if (args.Restart)
                    {
                        return OpenWallpaperTiming.RESTART;
                    }

                    if (args.StartFrom == LogicSettingKeys.Boot)
                    {
                        return LogicSettingKeys.Boot;
                    }
                }
            }

            // 开机自启动后的第一次打开壁纸
            if (IsFristOpenAfterBoot())
            {
                return OpenWallpaperTiming.BOOTSTART;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "GetOpenTiming error");
        }
        return OpenWallpaperTiming.DEFAULT;
    }

    /// <summary>
    /// 获取壁纸播放时机
    /// </summary>
    /// <returns></returns>
    public string GetOpenTiming()
    {
        // 获取开机自启动参数
        if (_checkMirrorFrist)
        {
            _checkMirrorFrist = false;
            var cmdArgs = CmdArgs.Parse(Environment.GetCommandLineArgs());
            var args = ServerArgs.FromCmdArgs(cmdArgs);
            if (args != null)
            {
                if (args.Restart)
                {
                    return OpenWallpaperTiming.RESTART;
                }

                if (args.StartFrom == LogicSettingKeys.Boot)
                {
                    return LogicSettingKeys.Boot;
                }
            }
        }

        // 开机自启动后的第一次打开壁纸
        if (IsFristOpenAfterBoot())
        {
            return OpenWallpaperTiming.BOOTSTART;
        }

        return OpenWallpaperTiming.DEFAULT;
    }

    /// <summary>
    /// 记录开启时间
    /// </summary>
    public async Task TrackEngineLaunchTime()
    {
        if (!await TryConnectWallpaperPlayerRpc())
        {
            _openWallpaperTime = Stopwatch.GetTimestamp();
        }
    }

    /// <summary>
    /// 检查壁纸引擎进程是否应该停止
    ///     - 当前情况是如果没有视频壁纸（且MPV播放器壁纸）在工作（包括壁纸队列）时
    /// </summary>
    public bool CheckAndStopWallpaperPlayer()
    {
        // 场景壁纸让他一直播放
        var hasSceneWallpaper = App.GetService<IWallpaperService>().HasSceneWallpaper();
        if (hasSceneWallpaper)
        {
            return false;
        }

        if (HasEnginePlayerProcess())
        {
            Serilog.Log.Information("没有壁纸在播放，壁纸引擎进程即将需要退出");
            ExitEnginePlayer();
        }
        else
        {
            Serilog.Log.Information("没有壁纸在播放，壁纸引擎进程无需退出");
        }

        return true;
    }

    /// <summary>
    /// 退出引擎播放器
    /// </summary>
    private void ExitEnginePlayer()
    {
        try
        {
            StopService();
            _sceneWindowHandles.Clear();
            _mirrorWindowHandles.Clear();
            if (_processExitedTask == null || _processExitedTask.Task.IsCompleted)
            {
                _processExitedTask = new TaskCompletionSource<bool>();
            }
            Log.Debug($"Engine播放器被结束了");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "ExitEnginePlayer failed");
        }
    }

    /// <summary>
    /// 下载EnginePlayer
    /// </summary>
    private async Task DownLoadWallpaperEngine()
    {
        App.GetService<EnginePlayerUpgradeService>().RepairEnginePlayer();
    }

    /// <summary>
    /// 检查镜像模式是否暂停了，暂停了则播放
    /// </summary>
    private async Task CheckMirrorScenePauseAndResume()
    {
        // Does nothing unless a scene wallpaper exists; otherwise waits one second before sending
        // the resume notice.
        if (App.GetService<IWallpaperService>().HasSceneWallpaper())
        {
            await Task.Delay(1000);
            App.GetService<IWallpaperService>().NotifyWallpaperResumeByImageMode();
        }
    }

    /// <summary>
    /// 播放器崩溃事件
    /// </summary>
    /// <param name="sender">事件发送者</param>
    /// <param name="args">事件参数</param>
    private void ProcessExited(object? sender, EventArgs args)
    {
        // Stays -1 if reading `ExitCode` throws, and that -1 is what gets stored in the registry.
        var exitCode = -1;
        bool isNormalExit = false;
        bool isCrashExit = false;
        try
        {
            exitCode = _processId.ExitCode;
            Log.Information("播放器被结束了 接下来开始检查原因、处理 {exitCode}", exitCode);
            // The four hexadecimal codes appear in both lists, so those exits raise no error event
            // yet still take the crash path below.
            isNormalExit = exitCode == 0 || exitCode == 0x40010004L ||
                           exitCode == unchecked((int)0xC000013A) ||
                           exitCode == unchecked((int)0xC000021A) ||
                           exitCode == unchecked((int)0xC000026B);
            isCrashExit = exitCode == 90002L || exitCode == 0x40010004L ||
                          exitCode == unchecked((int)0xC000013A) ||
                          exitCode == unchecked((int)0xC000021A) ||
                          exitCode == unchecked((int)0xC000026B);
            // Cleared early so `HasEnginePlayerProcess` reads false and the window-polling loops
            // stop.
            _processId = null;
            // 尝试重置一下壁纸轮播计数、MPV计数
            int registryDesktopMaxCount = App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.DESKTOP_SETTING, LogicSettingKeys.DesktopMaxDynamicWallpaperCount, 100);
            App.GetService<WallpaperCarouselService>()
                .ResetDDProjectSwitchTimes(registryDesktopMaxCount);
        }
        catch (InvalidOperationException e)
        {
            Log.Error(e, "ProcessExited failed kill");
        }
        // Written on every exit; the constructor resets it to 0 at the next launch.
        RegistryHelper.SetBehaviorRegistryValue(RegistryKeyDefinitions.EnginePlayerExitCode, exitCode);
        if (_manualExit == false && isNormalExit == false)
        {
            _lastExitCode = exitCode;
            _retrycount++;
            EnginePlayerError?.Invoke(this,
                new EnginePlayerException(exitCode, "引擎播放器被结束了", CurrentEngineStartMode(), true,
                    _retrycount));
            Log.Error($"ProjectCrashExit 播放器异常退出");
        }

        if (isCrashExit)
        {
            Log.Error("ProjectCrash 播放器因失败而崩溃退出");
            if (_processExitedTask.Task.IsCompleted == false)
            {
                _processExitedTask.SetResult(false);
            }

            // Among the crash codes, only 90002 changes the mode or triggers the fallback; the
            // others just return.
            if (exitCode == 90002L)
            {
                if (!_enableMirrorMode)
                {
                    _ = TrySetEngineStartMode();
                }
                _ = TryFallbackRender();
            }

            return;
        }

        Log.Error($"ProjectNonCrash 播放器不是崩溃退出");

        // Exits caused by `Restart` set `_manualExit` and do not count toward the repair
        // threshold.
        if (_manualExit == false)
        {
            _processCreateCount++;
        }

        // 启动失败或者连续崩溃直接修复
        if (_processCreateCount > 3)
        {
            try
            {
                Log.Error($"播放器启动失败或者连续崩溃超过三次，主动下载修复！");
                // `VulkanUtils.VulkanInfo` is read only for the effect of evaluating it; the value
                // is discarded.
                _ = VulkanUtils.VulkanInfo;
                if (exitCode == 90002L || !_needRepair)
                {
                    Log.Information($"崩溃次数超过三次，不进行下载修复");
                    return;
                }
                App.GetService<EnginePlayerUpgradeService>().RepairEnginePlayer();
                Log.Error("主动下载播放器成功！");
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "主动下载或启动失败！");
            }
        }

        // Each crash waits the previous sleep, then doubles it for next time. The first crash
        // restarts at once (sleep 0) and sets 5; the second waits 5 s and sets 10; this continues
        // up to `MaxSleep`.
        var retryCrashSleepTime = _sleepCount;
        _sleepCount = _sleepCount == 0 ? 5 : Math.Min(_sleepCount * 2, MaxSleep);
        _crashCount++;
        // Created once with a one-hour period; each tick runs `DealPlayerCrash`.
        if (_retryTimerCountSecond == null)
        {
            _retryTimerCountSecond = new CustomThreadingTimer(1000 * 60 * 60);
            _retryTimerCountSecond.Tick += DealPlayerCrash;
        }

        if (_retryTimerCountSecond.IsRunning == false)
        {
            _retryTimerCountSecond.Start();
        }

        // Cancels any restart still pending from an earlier crash, so only the latest crash
        // schedules one.
        ResetToken();
        _retryTokenSource = new CancellationTokenSource();
        var sleepTimeToken = _retryTokenSource.Token;
        if (retryCrashSleepTime > 0)
        {
            Log.Information(
                "壁纸引擎播放器崩溃恢复中，20秒检查次数为{retryCrashSleepTime},当前第{timeCount}次崩溃，下次睡眠{sleepCount}秒",
                retryCrashSleepTime, _crashCount, _sleepCount);
            _ = Task.Run(async () =>
            {
                // If the token is cancelled during the delay, the delay throws and
                // `RecoveryEnginePlayerAsync` is skipped.
                await Task.Delay(TimeSpan.FromSeconds(retryCrashSleepTime), sleepTimeToken);
                await RecoveryEnginePlayerAsync();
            });
            return;
        }

        _ = RecoveryEnginePlayerAsync();

        return;

        // Hourly check: clears only `_crashCount`, keeping `_sleepCount`, and starts the player if
        // no process is held.
        async void DealPlayerCrash(object? timerSender, TimerTickEventArgs timerTickEventArgs)
        {
            Log.Information("壁纸引擎播放器每小时状态检查中，{_crashCount}, {}", ProjectConstant.CrashCountLimit, _needRepair);

            _crashCount = 0; // 清空崩溃计数，因为这个logic运行1个小时了
            if (_processId == null)
            {
                Log.Information($"ProjectCrashExit 壁纸引擎播放器启动流程");
                await InternalTryStartWallpaperPlayerProcess();
            }
            else
            {
                Log.Information($"ProjectCrashExit 壁纸引擎播放器正在启动流程");
            }
        }
    }

    /// <summary>
    /// 自动回退使用MPV播放
    /// </summary>
    public async Task TryFallbackRender()
    {
        await Task.Delay(2000);
        try
        {
            Log.Information("引擎已经两轮崩溃处理完成，回退到MPV做兼容");
            if (App.GetService<IWallpaperService>().HasSceneWallpaper())
            {
                Log.Debug("存在场景壁纸");
                return;
            }

            var registryDesktopMaxCount = App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.DESKTOP_SETTING, LogicSettingKeys.DesktopMaxDynamicWallpaperCount, 100);
            App.GetService<WallpaperCarouselService>()
                .ResetDDProjectSwitchTimes(registryDesktopMaxCount);
            ExitEnginePlayer();
            Log.Information("由壁纸应用轮播器进行壁纸播放");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "播放器回退逻辑失败");
        }
    }

    /// <summary>
    /// 开始采集或者触发截图
    /// </summary>
    public async Task<string?> CaptureFrame(string window, string path)
    {
        return await _rpcClient.CaptureFrame(window, path);

    }

    /// <summary>
    /// 指定标题的壁纸是否正在播放
    /// </summary>
    private bool IsWallpaperPlaying(string title)
    {
        try
        {
            var wallpapers = App.GetService<IWallpaperService>()?.Wallpapers;
            if (wallpapers == null)
            {
                return false;
            }

            foreach (var wallpaper in wallpapers)
            {
                if (wallpaper.Model?.WallpaperInfo?.Title == title && !wallpaper.IsPausedByImageMode)
                {
                    return true;
                }
            }
        }
        catch
        {
            // 忽略检测失败的情况
        }

        return false;
    }

    /// <summary>
    /// 判断壁纸暂停或者播放
    /// </summary>
    public async Task<bool> ResumeOrPauseSceneWallpaper(string window, bool resume)
    {
        // 这里处理状态检测，因为可能会被UI强制修改状态导致Engine保持某个状态快照而引起的状态BUG
        var nIsResumeOrPauseSceneWallpaper = false;
        try
        {
            nIsResumeOrPauseSceneWallpaper = resume == IsWallpaperPlaying(window + "MirrorInput");
        }
        catch
        {
            // 忽略检测失败的情况
        }
        if (nIsResumeOrPauseSceneWallpaper)
        {
            return true;
        }

        return await _rpcClient.ResumeOrPauseSceneWallpaper(window, resume);
    }

    public async Task<bool> IsUiReady(string window)
    {
        return await _rpcClient.IsUiReady(window);
    }

    /// <summary>
    /// 设置场景壁纸
    /// </summary>
    public async Task<(string sceneWindow, string mirrorWindow, string window, int adjustOffset)> SetSceneWallpaper(
        string window, string pkgPath, string id, int countdown, Dictionary<string, object>? exArgs, string token,
        string userId)
    {
        Stopwatch stopWatch = new();
        if (LockScreenSceneWallpaperManager.HasRunningSceneWallpaper())
        {
            LockScreenSceneWallpaperManager.CloseSceneWallpaper();
        }

        if (_windowHandleTask != null)
        {
            try
            {
                if (!_windowHandleTask.IsCompleted)
                {
                    await _windowHandleTask;
                }
            }
            catch
            {
                // ignored
            }

            // `Dispose` needs a completed task; the await above ensures that, even when the task
            // faulted.
            _windowHandleTask.Dispose();
            _windowHandleTask = null;
        }

        stopWatch.Start();

        _windowHandleTask = Task.Run(async () =>
        {
            var result = await WaitForSceneWallpaperWindow(window).WaitAsync(_tokenSource.Token);
            Log.Information(
                $"error windows is null title is {result.window}  pid is {result.processId} time use is {stopWatch.ElapsedMilliseconds} ms");
            return result.window;
        }, _tokenSource.Token);

        var engineMonitorService = App.GetService<WallpaperEngineMonitorService>();
        bool isFullSpan = engineMonitorService.CheckFullSpan();
        var opacityValue = App.GetService<ScreenSaverSettingService>().Opacity.SafeInt();
        // In mirror mode `CompatibleMode` is forced to 0; otherwise it comes from the D3D12 buffer
        // process mode setting. `CheckAlwaysResendToMonitor` is set only when the monitor timer is
        // running and full span is detected.
        var setSceneWallpaperArgs = new SceneWallpaperSetArgs
        {
            ProjectPath = pkgPath,
            TargetWallpaperId = id,
            SurfaceHandle = window,
            VolumeOfPreviewVideo = 50,
            IsEnableAudio = false,
            IsReLoad = false,
            IsD3D12 = _enableMirrorMode,
            IsWaitThirtySeconds = false,
            IsUse4KScreenSize = App.GetService<GeneralSettingService>().UseMirror,
            IsUserProperty = false,
            FileNumberLimit = 0,
            FilePathLimit = 0,
            CheckAlwaysResendToMonitor = engineMonitorService.GetTimerState() && isFullSpan,
            MirrorScreenCount = RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.MirrorScreenCount).SafeInt(),
            BillingToken = token,
            BillingUserId = userId,
            ExtArgs = exArgs ?? new Dictionary<string, object>(),
            IsLowPerformanceMode = App.GetService<GeneralSettingService>().LowMemoryModel > 0, // 确保0表示不启用低性能模式
            EnableSoftwareFpsLimit = App.GetService<GeneralSettingService>().EnableSoftwareFpsLimit,
            GuaranteeTopLevelWindow = App.GetService<LogicSettingService>().GetBool(LogicSettingKeys.DESKTOP_SETTING, LogicSettingKeys.EnableSceneWallpaperTopLevel, false),
            ImageQuality = opacityValue,
            RenderHighProfessionHdr = App.GetService<LogicSettingService>().GetBool(LogicSettingKeys.DESKTOP_SETTING, LogicSettingKeys.EnableHdrRenderingWallpaper, false),
            CursorDetectionExclusionList = App.GetService<WallpaperCollectService>().GetMouseExclusionList(),
            UseCompatibilityPlayMode = App.GetService<GeneralSettingService>().CompatibilityPlaybackMode,
            CompatibleMode = _enableMirrorMode
                ? 0
                : RegistryHelper.GetConfigRegistryValue(RegistryKeyDefinitions.D3d12BufferProcessMode).SafeInt()
        };
        var setWallpaperResult =
            await _rpcClient.SetSceneWallpaper(JsonConvert.SerializeObject(setSceneWallpaperArgs), true);
        if (setWallpaperResult == null)
        {
            ResetToken();
            return (string.Empty, string.Empty, window, 0);
        }
        if (setWallpaperResult.SceneWindow.SafeInt() == 0)
        {
            ResetToken();
            return (string.Empty, string.Empty, window, 0);
        }

        Log.Information(
            $"RpcClient SetSceneWallpaper result {setWallpaperResult.SceneWindow} {_enableMirrorMode} {setWallpaperResult.AfterPlay}");
        ResetToken();
        return (setWallpaperResult.SceneWindow, setWallpaperResult.MirrorWindow, window,
            setWallpaperResult.AfterPlay.SafeInt());
    }

    /// <summary>
    ///     上报打开壁纸耗时
    /// </summary>
    public async Task ReportOpenWallpaperCost(long cost)
    {
        await _rpcClient.ReportOpenWallpaperCost(cost);
    }

    /// <summary>
    ///     获取用户ID
    /// </summary>
    public async Task<string> GetUserId()
    {
        return await _rpcClient.GetUserId();
    }

    /// <summary>
    ///     验证在线壁纸是否可用
    /// </summary>
    /// <param name="id">在线壁纸标识</param>
    /// <returns></returns>
    public async Task<bool> CheckWallpaperAuth(string id)
    {
        return await _rpcClient.CheckWallpaperAuth(id);
    }

    /// <summary>
    /// 获取壁纸所需的密钥
    /// </summary>
    /// <param name="id">壁纸标识</param>
    /// <returns></returns>
    public async Task<string> GetSetWallpaperEncryptKey(string id)
    {
        return await _rpcClient.GetSetWallpaperEncryptKey(id);
    }

    /// <summary>
    /// 检查网络是否可用
    /// （优先使用缓存）
    /// </summary>
    public async Task<bool> CheckNetworkAvailable()
    {
        return await _rpcClient.CheckNetworkAvailable();
    }

    /// <summary>
    /// 获取进程id
    /// </summary>
    public int ProcId()
    {
        // Returns 0 when there is no process or when reading `Id` throws, for example on a process
        // that has not started.
        try
        {
            if (_processId == null)
                return 0;
            return _processId.Id;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    ///     上传用户日志
    /// </summary>
    public void UploadUserLog()
    {
        // Starts the upload without awaiting it, so this returns at once.
        _ = UploadUserLogAsync();
    }

    /// <summary>
    /// 关闭壁纸
    /// </summary>
    public async Task<bool> CloseSceneWallpaper(string window)
    {
        return await _rpcClient.CloseSceneWallpaper(window);
    }

    /// <summary>
    /// 设置音频开关
    /// </summary>
    public async Task<bool> EnableAudio(string window, bool isEnable)
    {
        return await _rpcClient.SetDesktopWallpaperEnableAudioAsync(window, isEnable);
    }

    /// <summary>
    /// 是否为使用专辑封面作为壁纸
    /// </summary>
    public async Task<bool> IsUseAlbumCover(string window)
    {
        return await _rpcClient.IsUseAlbumCover(window);
    }

    /// <summary>
    /// 上传用文件列检查，目录检查
    /// </summary>
    public async Task<bool> WorkBeforePublish(string projectPath, Dictionary<string, object> ext)
    {
        return await _rpcClient.WorkBeforePublish(projectPath, ext);
    }

    /// <summary>
    /// 壁纸镜像模式触发重启播放
    /// </summary>
    /// <returns></returns>
    public bool RestartWhenimageMode()
    {
        var isRestart = true;
        ReadOnlyCollection<IWallpaper> currentList = App.GetService<IWallpaperService>().Wallpapers.AsReadOnly();
        foreach (var wallpaper in currentList)
        {
            if (wallpaper.IsPausedByImageMode == false && wallpaper.Category.IsSceneWallpaperType())
            {
                isRestart = false;
                break;
            }
        }

        if (isRestart)
        {
            Log.Information("重启EnginePlayer以解除壁纸暂停");
            return Restart();
        }

        return false;
    }

    /// <summary>
    /// 检查是否启用了鼠标离开监听
    /// </summary>
    /// <returns>是否启用</returns>
    public bool IsMouseLeaveHookEnabled()
    {
        // Only a stored value of 1 enables the hook; the default 0 and any other value disable it.
        int value = App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.TEST_SETTING, LogicSettingKeys.EnableMouseLeaveHook, 0);
        return value == 1;
    }
    
    /// <summary>
    /// 检查是否启用了桌面输入监听
    /// </summary>
    /// <returns>是否启用</returns>
    public bool IsDesktopInputHookEnabled()
    {
        int value = App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.TEST_SETTING, LogicSettingKeys.EnableDesktopInputHook, 0);
        return value == 1;
    }
    
    /// <summary>
    /// 检查是否启用了桌面输入法监听
    /// </summary>
    /// <returns>是否启用</returns>
    public bool IsDesktopInputImeEnabled()
    {
        int value = App.GetService<LogicSettingService>().GetInt(LogicSettingKeys.TEST_SETTING, LogicSettingKeys.EnableDesktopInputIme, 0);
        return value == 1;
    }

    /// <summary>
    /// 重启EnginePlayer
    /// </summary>
    public bool Restart()
    {
        try
        {
            _manualExit = true;
            if (_processId != null)
            {
                _processId.Kill();
            }
            else
            {
                _ = InternalTryStartWallpaperPlayerProcess();
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "RestartEnginePlayer error");
            return false;
        }
        return true;
    }

    /// <summary>
    ///     更新锁屏壁纸
    /// </summary>
    /// <param name="path"></param>
    public void SetLockScreenImage(string path)
    {
        LockScreenHelper.SetLockScreenImage(path);
    }
}
