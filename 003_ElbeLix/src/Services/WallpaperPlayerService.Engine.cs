using System.Diagnostics;
using System.Text;
using Common.Extensions;
using Common.Helpers;
using Common.Utils;
using Serilog;
using WallpaperRender.Interface;

namespace ElbeLix.Services;

/// <summary>
/// The engine-player process state the other parts of WallpaperPlayerService use: the start lock,
/// the ready signals, the engine WebSocket client, and starting/recovering the player process.
/// </summary>
public partial class WallpaperPlayerService : IWallpaperPlayerDelegate
{
    private readonly EnginePlayerRpcClient _rpcClient = new();
    private readonly SemaphoreSlim _engineStartLock = new(1, 1);
    private TaskCompletionSource<bool> _mirrorReadyTask = new();
    private TaskCompletionSource<bool> _projectReadyTask = new();
    private TaskCompletionSource<bool> _playerReadyTcs = new();
    private string? _progressId;
    private int _mirrorProcessId;
    private bool ISVULKAN_SUPPORT = true;
    private bool hasCheckedSupportVulkan;
    private readonly Dictionary<string, object> _previewEffectsCache = new();
    private readonly Dictionary<string, object> _viewEffectsCache = new();
    private int _autoPauseSeconds;
    private bool _isPowerSavingMode;
    private long _lastReportTimestamp;
    private long _lastLogUploadTimestamp;
    private readonly long _startTimestamp = TimeUtils.TimeStamp();
    private long _lastEngineStartTimestamp;

    private static string AppVersion => PackageUtils.VersionName;

    /// <summary>
    /// The engine preload at start (not awaited by the controller): GPU support, the power mode,
    /// then the player's configs and process.
    /// </summary>
    public async Task PreloadWallpaperEngineAsync()
    {
        try
        {
            await CheckSupporVulkanVersion();
            await CheckPowerSavingModeAsync();
            await EnsureEnginePlayerAsync();
            await StartInitializeAsync();
            await PersistStateAndReportAsync();
        }
        catch (Exception e)
        {
            Log.Error(e, "PreloadWallpaperEngineAsync failed");
        }
    }

    /// <summary>
    /// Starts the player process once (the start semaphore keeps a single start at a time), then
    /// connects the engine RPC and marks the player ready.
    /// </summary>
    private async Task InternalTryStartWallpaperPlayerProcess()
    {
        await _semaphoreSlimForStartProcess.WaitAsync();
        try
        {
            if (HasEnginePlayerProcess())
            {
                return;
            }

            await RequestPreviousAsync();
            if (_processId == null)
            {
                _projectReadyTask.TrySetResult(false);
                return;
            }

            _projectReadyTask.TrySetResult(await TryConnectWallpaperPlayerRpc());
        }
        catch (Exception ex)
        {
            Log.Error(ex, "InternalTryStartWallpaperPlayerProcess failed");
            _projectReadyTask.TrySetResult(false);
        }
        finally
        {
            _semaphoreSlimForStartProcess.Release();
        }
    }

    /// <summary>
    /// Starts the process built by RequestPreviousAsync and keeps it in the job object.
    /// </summary>
    private void EngineStart(Process process, StringBuilder arguments)
    {
        Log.Information("EngineStart {file} {args}", process.StartInfo.FileName, arguments.ToString());
        process.Exited += ProcessExited;
        process.Start();
        _processId = process;
        _processStartTime = Stopwatch.GetTimestamp();
        _job?.AddProcess(process.Handle);
    }

    private void PrepareEnvironmentForEngine()
    {
        var rpcFolder = RegistryHelper.GetConfigRegistryValue("RpcPath").SafeString();
        if (!string.IsNullOrEmpty(rpcFolder))
        {
            Directory.CreateDirectory(rpcFolder);
        }
    }

    private void ResetEngineState()
    {
        _manualExit = false;
        if (_processExitedTask.Task.IsCompleted)
        {
            _processExitedTask = new TaskCompletionSource<bool>();
        }

        if (_mirrorReadyTask.Task.IsCompleted)
        {
            _mirrorReadyTask = new TaskCompletionSource<bool>();
        }

        if (_projectReadyTask.Task.IsCompleted)
        {
            _projectReadyTask = new TaskCompletionSource<bool>();
        }

        if (_playerReadyTcs.Task.IsCompleted)
        {
            _playerReadyTcs = new TaskCompletionSource<bool>();
        }
    }

    private void ApplyEngineSettings()
    {
        UpdateWallpaperPlayerMode();
    }

    private void PrepareEngineResources()
    {
        _job ??= new Common.Job.ProcessJob();
    }

    /// <summary>
    /// Waits up to 30 seconds for the player to be started and connected; starts it when none runs.
    /// </summary>
    private async Task<bool> EnsureWallpaperPlayerReady()
    {
        if (!HasEnginePlayerProcess() && !EnginePlayerProcessStarting())
        {
            _ = InternalTryStartWallpaperPlayerProcess();
        }

        try
        {
            return await _projectReadyTask.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }
        catch (TimeoutException)
        {
            return false;
        }
    }

    private void StartEnginePlayer()
    {
        _ = InternalTryStartWallpaperPlayerProcess();
    }

    private Task StartEnginePlayerAsync()
    {
        return InternalTryStartWallpaperPlayerProcess();
    }

    private Task RecoveryEnginePlayerAsync()
    {
        return InternalTryStartWallpaperPlayerProcess();
    }

    /// <summary>
    /// Stops the running player and starts it again with the current arguments.
    /// </summary>
    private async Task RestartEngineAsync()
    {
        ExitEnginePlayer();
        await InternalTryStartWallpaperPlayerProcess();
    }

    private Task PrepareEnginePlayerAsync()
    {
        return LoadEnginePlayerConfigsAsync();
    }

    private bool ShouldStartEnginePlayer()
    {
        return !HasEnginePlayerProcess() && !EnginePlayerProcessStarting();
    }

    private void ResetEnginePlayerState()
    {
        ResetCrashCount();
        ResetEngineState();
    }

    private void InstallEnginePlayer()
    {
        App.GetService<EnginePlayerUpgradeService>().RepairEnginePlayer();
    }

    private Task ReportEnvironment()
    {
        return TrackRenderConfigsAsync();
    }

    private static bool IsOnAcPower()
    {
        return SystemInformation.PowerStatus.PowerLineStatus != PowerLineStatus.Offline;
    }

    private void OptimizeEngineProcess()
    {
        try
        {
            if (_processId is { HasExited: false })
            {
                _processId.PriorityClass = _isPowerSavingMode ? ProcessPriorityClass.BelowNormal : ProcessPriorityClass.Normal;
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "OptimizeEngineProcess failed");
        }
    }

    private Task RefreshRenderSettingsAsync()
    {
        UpdatesRegistryValue();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Drops the texture cache the engine keeps beside a wallpaper package, so that the next
    /// capture rebuilds it.
    /// </summary>
    private static bool ClearTextureCache(string pkgUrl)
    {
        try
        {
            var folder = Directory.Exists(pkgUrl) ? pkgUrl : Path.GetDirectoryName(pkgUrl);
            var cache = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, "cache");
            if (cache == null || !Directory.Exists(cache))
            {
                return false;
            }

            Directory.Delete(cache, true);
            return true;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "ClearTextureCache failed");
            return false;
        }
    }
}
