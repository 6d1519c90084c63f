/*
 * Runs the ShareCli executable, whose path comes from LauncherHelper.CurrentClipBuilderPath, once
 * in the background with "--self-test". The resulting task is cached in a static field so every
 * caller shares one run. EnsureWarmupAsync starts and publishes the task, and
 * RunWarmupProcessAsync starts the process and waits up to three seconds. Only a timeout clears
 * the cached task so a later call can retry. A missing executable, a start failure or a non-zero
 * exit code stays cached as false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Helpers;
using Serilog;

namespace ElbeLix.Helpers;

/// <summary>
/// 后台任务 - ShareCli 预热
/// </summary>
internal static class BackgroundDailyTasks
{
    /// <summary>
    /// Shared by all callers. Null means no warmup is cached, either because none has started yet
    /// or because a timeout cleared it.
    /// </summary>
    private static Task<bool>? _warmupTask;

    /// <summary>
    /// 后台以 `--self-test` 参数运行 ShareCli 进行预热。
    /// 已有预热任务时直接返回原 Task；超时后允许再次预热。
    /// 返回值（成功/失败）仅供诊断日志使用。
    /// </summary>
    public static Task<bool> EnsureWarmupAsync()
    {
        if (_warmupTask is not null) return _warmupTask;
        // The async method runs synchronously up to its first await, so the file check and
        // Process.Start happen here on the caller's thread.
        Task<bool> task = RunWarmupProcessAsync();
        // Stores the task only if no other caller has stored one first. Otherwise the existing
        // task wins, and the one started here still runs to completion unobserved.
        Interlocked.CompareExchange(ref _warmupTask, task, null);
        // Rereads the field so that concurrent callers all get whichever task was published.
        return _warmupTask;
    }

    private static async Task<bool> RunWarmupProcessAsync()
    {
        var cliPath = LauncherHelper.CurrentClipBuilderPath();
        Log.Information("ShareCli 预热开始: {Path}", cliPath);

        if (!File.Exists(cliPath))
        {
            Log.Warning("ShareCli 未找到，跳过预热: {Path}", cliPath);
            return false;
        }

        try
        {
            var psi = new ProcessStartInfo(cliPath, "--self-test")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            using var process = new Process { StartInfo = psi, EnableRaisingEvents = true };
            process.Start();

            // The three-second limit covers only waiting for the process to exit, not starting it.
            using var ct = new CancellationTokenSource(TimeSpan.FromSeconds(3));
            try
            {
                await process.WaitForExitAsync(ct.Token);
            }
            catch (OperationCanceledException)
            {
                // Kill can throw if the process exited between the timeout and this call. The
                // error is ignored because the run is reported as failed either way.
                try { process.Kill(entireProcessTree: true); } catch { }
                Log.Warning("ShareCli 预热超时（3s），进程已终止");
                // Clearing the field lets the next EnsureWarmupAsync call start a fresh run.
                Volatile.Write(ref _warmupTask, null);
                return false;
            }

            var success = process.ExitCode == 0;
            Log.Information("ShareCli 预热完成: ExitCode={ExitCode}, Success={Success}",
                process.ExitCode, success);
            return success;
        }
        catch (Exception ex)
        {
            // Failures such as Process.Start throwing are logged and turned into false instead of
            // faulting the shared task.
            Log.Warning(ex, "ShareCli 预热失败（降级继续运行）");
            return false;
        }
    }
}
