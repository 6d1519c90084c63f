/*
 * Manages the external engine player process and the service's session-level upkeep around it.
 * Engine launch is serialized by a shared lock, and its command line depends on registry options,
 * the current user and the power-saving flag. The power-saving check flips that flag and restarts
 * the engine, so the next launch picks up the changed arguments. Connecting to the scene engine
 * over RPC completes a ready signal the first time it succeeds. Environment reports and user-log
 * uploads are rate-limited by stored timestamps, and a close event is tracked with session
 * metrics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Services;
using Common.UI.Services;
using Common.Utils;
using Newtonsoft.Json;
using Serilog;
using WallpaperRender.Interface;
using wr;

namespace ElbeLix.Services;

public partial class WallpaperPlayerService : IWallpaperPlayerDelegate
{
    public async Task RequestPreviousAsync()
    {
        // Only one engine start runs at a time. The finally block releases the lock even when
        // preparation or launch throws, and errors are logged rather than rethrown.
        await _engineStartLock.WaitAsync();
        try
        {
            // These preparation steps run inside the lock, before the command line is built.
            PrepareEnvironmentForEngine();
            ResetEngineState();
            ApplyEngineSettings();
            PrepareEngineResources();
            var optimizeLevel = RegistryHelper.GetOptimizeLevel();
            var guardThread = RegistryHelper.GetGuardThread();
            var zeroCopy = RegistryHelper.GetZeroCopy();
            var arguments = new StringBuilder();
            // Power-saving mode overrides the registry: clearing zeroCopy suppresses the zero-copy
            // argument below, and the optimize level is forced to 4.
            if (_isPowerSavingMode)
            {
                zeroCopy = string.Empty;
                optimizeLevel = 4;
                arguments.Append(Sr.PowerSavingArgument);
            }

            // Each valued argument is written as a prefix, the value, then an end marker.
            arguments.Append($"{Sr.OptimizeLevelArgument}{optimizeLevel}{Sr.ArgumentValueEnd}");
            arguments.Append($"{Sr.GuardThreadArgument}{guardThread}{Sr.ArgumentValueEnd}");
            arguments.Append(Sr.EngineArgument1);
            arguments.Append(Sr.EngineArgument2);
            arguments.Append(Sr.EngineArgument3);
            var userId = App.GetService<IUserTokenReader, UserTokenReaderImpl>().GetUserId();
            // The user-id argument is added only when an id is available.
            if (!LangExtensions.IsNullOrEmpty(userId))
            {
                arguments.Append($"{Sr.UserIdArgument}{userId}{Sr.ArgumentValueEnd}");
            }

            if (!LangExtensions.IsNullOrEmpty(zeroCopy))
            {
                arguments.Append($"{Sr.ZeroCopyArgument}{zeroCopy}{Sr.ZeroCopyArgumentEnd}");
            }

            // With shell execution off, the player starts directly from its path, and its working
            // directory is the folder that holds the player.
            var startInfo = new ProcessStartInfo
            {
                FileName = LauncherHelper.CurrentEnginePlayerPath(),
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(LauncherHelper.CurrentEnginePlayerPath()),
                Arguments = arguments.ToString()
            };
            // EnableRaisingEvents lets the process raise its Exited event.
            var process = new Process
            {
                EnableRaisingEvents = true,
                StartInfo = startInfo
            };
            // EngineStart runs on the thread pool so the caller is not blocked, and it receives
            // the argument builder as well as the process.
            await Task.Run(() => EngineStart(process, arguments));
            // The stored start time is read before it is overwritten, so this field keeps the
            // previous start, or 0 when none is stored.
            _lastEngineStartTimestamp = LangExtensions.SafeLong(
                RegistryHelper.GetBehaviorRegistryValue(Sr.AttributeLastEngineStartTime), 0L);
            RegistryHelper.SetBehaviorRegistryValue(Sr.AttributeLastEngineStartTime, TimeUtils.TimeStamp());
        }
        catch (Exception ex)
        {
            Log.Error(ex, Sr.ExceptionRequestPreviousAsync);
        }
        finally
        {
            _engineStartLock.Release();
        }
    }

    /// <summary>
    /// Returns false when no RPC connection is made, when the stop call gives no answer within 5
    /// seconds (timeout default false), or when anything throws.
    /// </summary>
    private static async Task<bool> StopScreenRecordingAsync(string recordingId)
    {
        Log.Information(Sr.StopScreenRecordingStart, recordingId);
        try
        {
            var sceneEngine =
                await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(Sr.RpcSceneEngine);
            if (sceneEngine == null)
            {
                Log.Warning(Sr.StopScreenRecordingNoEngine);
                return false;
            }

            var result = await Common.Utils.TaskExtensions.WithTimeoutAsync(
                sceneEngine.StopScreenRecording(recordingId), TimeSpan.FromSeconds(5), false);
            Log.Information(Sr.StopScreenRecordingResult, result);
            return result;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, Sr.StopScreenRecordingFailed, recordingId);
            return false;
        }
    }

    /// <summary>
    /// Returns whether the scene engine RPC connection succeeded. The first success completes the
    /// ready signal, resets the auto-pause counter and logs the engine process ids.
    /// </summary>
    public async Task<bool> RequestPauseAsync()
    {
        try
        {
            var sceneEngine =
                await App.GetService<RpcClientPool>().ConnectToAsync<ISceneEngineRpcService>(Sr.RpcSceneEngine);
            // The IsCompleted check keeps later calls from completing the task again, since
            // SetResult throws on an already completed task.
            if (sceneEngine != null && !_playerReadyTcs.Task.IsCompleted)
            {
                Log.Information(Sr.EnginePlayerConnected);
                _playerReadyTcs.SetResult(true);
                _autoPauseSeconds = 0;
                List<int> processIds = Process.GetProcessesByName(Sr.EngineProcessName).Select(p => p.Id).ToList();
                Log.Information(Sr.EngineProcessIds, LangExtensions.Join(processIds.Select(id => id.ToString()), Sr.StringDiv));
            }

            return sceneEngine != null;
        }
        catch (Exception ex)
        {
            Log.Error(ex, Sr.EnginePlayerConnectFailed);
        }

        return false;
    }

    private async Task CheckPowerSavingModeAsync()
    {
        // When the power-saving feature setting is missing or not positive, nothing happens.
        if (LangExtensions.SafeInt(RegistryHelper.GetConfigRegistryValue(Sr.PowerSavingEnabledKey), 0) <= 0)
        {
            return;
        }

        Log.Information(Sr.CheckPowerSavingMode);
        // On AC power while saving, leave only if the leave option is set; off AC and not saving,
        // enter only if the enter option is set. Each switch restarts the engine so the new mode
        // takes effect.
        if (IsOnAcPower() && _isPowerSavingMode)
        {
            if (LangExtensions.SafeBool(RegistryHelper.GetConfigRegistryValue(Sr.LeavePowerSavingKey), false))
            {
                _isPowerSavingMode = false;
                Log.Information(Sr.LeavePowerSavingMode);
                await RestartEngineAsync();
            }
        }
        else if (!IsOnAcPower() && !_isPowerSavingMode &&
                 LangExtensions.SafeBool(RegistryHelper.GetConfigRegistryValue(Sr.EnterPowerSavingKey), false))
        {
            _isPowerSavingMode = true;
            Log.Information(Sr.EnterPowerSavingMode);
            await RestartEngineAsync();
        }
    }

    private async Task EnsureEnginePlayerAsync()
    {
        var response = await App.GetService<EnginePlayerUpgradeService>().CheckEnginePlayerVersion();
        // While the player is being upgraded, it is neither prepared nor started.
        if (response.Status == CheckEnginePlayerVersionResp.EnginePlayerStatus.Upgrading)
        {
            return;
        }

        await PrepareEnginePlayerAsync();
        if (ShouldStartEnginePlayer())
        {
            ResetEnginePlayerState();
            await StartEnginePlayerAsync();
        }
    }

    private async Task PersistStateAndReportAsync()
    {
        // The power-saving state is persisted on every call, even when the report itself is
        // skipped.
        RegistryHelper.SetConfigRegistryValue(Sr.PowerSavingStateKey, _isPowerSavingMode);
        var seconds = TimeUtils.GetSpanInSeconds(_lastReportTimestamp);
        // Reporting happens at most once per 600 seconds. For example, 601 seconds since the last
        // report resets the timestamp and reports, while exactly 600 skips.
        if (seconds > 600L)
        {
            _lastReportTimestamp = TimeUtils.TimeStamp();
            Log.Information(Sr.ReportEnvironmentStart, seconds);
        }
        else
        {
            Log.Information(Sr.ReportEnvironmentSkipped, seconds);
            return;
        }

        await Task.Run(ReportEnvironment);
    }

    public async Task<string> UploadUserLogAsync()
    {
        Log.Information(Sr.UploadUserLogStart);
        // Returns null when uploading is disabled (the setting defaults to 0) or when the last
        // upload finished 600 seconds ago or less.
        if (App.GetService<LogicSettingService>().GetInt(Sr.LogicSettingGroup, Sr.UploadUserLogEnabledKey, 0) == 0)
        {
            Log.Information(Sr.UploadUserLogDisabled);
            return null;
        }

        if (TimeUtils.GetSpanInSeconds(_lastLogUploadTimestamp) <= 600L)
        {
            Log.Information(Sr.UploadUserLogTooOften);
            return null;
        }

        var now = DateTime.Now;
        var tokenReader = App.GetService<IUserTokenReader, UserTokenReaderImpl>();
        // Uploads logs from midnight of the previous day until now. The timestamp is updated only
        // after the upload returns.
        var result = await App.GetService<TraceReportService>()
            .UploadUserLogsAsync(tokenReader.GetUserId(), now.Date.AddDays(-1), now);
        _lastLogUploadTimestamp = TimeUtils.TimeStamp();
        Log.Information(Sr.UploadUserLogResult, result);
        return result;
    }

    private async Task UploadLogAfterCloseAsync()
    {
        var dictionary = new Dictionary<string, object>();
        var span = TimeUtils.GetSpan(_startTimestamp);
        dictionary[Sr.TrackKeySpan] = span;
        dictionary[Sr.TrackKeyOpenTiming] = GetOpenTiming();
        var path = DirectoryHelper.CurrentPath();
        dictionary[Sr.TrackKeyProgramOnSsd] = WallpaperHelper.IsSSD(path);
        var path2 = App.GetService<IUserSettingsService>().Settings.SaveDir;
        dictionary[Sr.TrackKeySaveDirOnSsd] = WallpaperHelper.IsSSD(path2);
        dictionary[Sr.TrackKeyEngineStartMode] = CurrentEngineStartMode();
        App.GetService<SensorsReporter>().Track(Sr.TrackEventClose, dictionary);
        // A threshold of 0, which is also the default, becomes 40. The span is compared against
        // the threshold times 1000, so with 40 the log is uploaded only when the span exceeds
        // 40000.
        int uploadThresholdSeconds = App.GetService<LogicSettingService>()
            .GetInt(Sr.LogicSettingLogGroup, Sr.UploadLogThresholdKey, 0);
        if (uploadThresholdSeconds == 0)
        {
            uploadThresholdSeconds = 40;
        }

        if (span > uploadThresholdSeconds * 1000)
        {
            UploadUserLog();
        }
    }

    private async Task StartInitializeAsync()
    {
        // Process optimization runs on the thread pool.
        await Task.Run(OptimizeEngineProcess);
    }
}
