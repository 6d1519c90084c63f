/*
 * Extension helpers that run an async relay command either only when it is idle, or after waiting
 * for a running execution to finish.
 */
using CommunityToolkit.Mvvm.Input;

namespace Common.UI.Utils;

/// <summary>
/// 命令扩展
/// </summary>
public static class CommandExtensions
{
    /// <summary>
    /// 异步尝试执行
    /// </summary>
    /// <param name="asyncReplayCommand">可异步回放指令</param>
    /// <param name="paramter">参数</param>
    public static async Task TryExecuteAsync(this IAsyncRelayCommand asyncReplayCommand, object paramter = null)
    {
        // When the command is already running, nothing executes and the returned task simply
        // completes.
        if (!asyncReplayCommand.IsRunning)
            await asyncReplayCommand.ExecuteAsync(paramter);
    }

    /// <summary>
    /// 异步尝试执行，先等待之前的停止，再执行
    /// </summary>
    /// <param name="asyncReplayCommand">可异步回放指令</param>
    /// <param name="paramter">参数</param>
    public static async Task TryAndWaitExecuteAsync(this IAsyncRelayCommand asyncReplayCommand, object paramter = null)
    {
        if (asyncReplayCommand.IsRunning)
        {
            var executionTask = asyncReplayCommand.ExecutionTask;
            // If the command reports running but has no execution task, nothing executes.
            if (executionTask != null)
            {
                // Waits for the running execution first, then starts a new one with the given
                // parameter.
                await executionTask;
                await asyncReplayCommand.ExecuteAsync(paramter);
            }
        }
        else
        {
            await asyncReplayCommand.ExecuteAsync(paramter);
        }
    }
}
