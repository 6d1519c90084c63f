/*
 * Runs work on a UI dispatcher queue that is held in one static field, which every method reads.
 * Init must run before any scheduling call. Until then, or after UnInit, each Run method skips its
 * action, and the generic async one returns default. Awaited and direct calls use Normal priority,
 * and idle calls use Low. The async overloads write exceptions to standard error instead of
 * rethrowing them.
 */
using System;
using System.Threading.Tasks;
using PrideNo.Extensions;

namespace PrideNo.Utils;

public class ThreadPoolUtils
{
    /// <summary>
    /// Shared by all threads, and null means no dispatcher is bound.
    /// </summary>
    private static Microsoft.UI.Dispatching.DispatcherQueue? _mDispatcher = null;

    public static bool isNull()
    {
        return _mDispatcher == null;
    }

    public static void Init(Microsoft.UI.Dispatching.DispatcherQueue dispatcher)
    {
        _mDispatcher = dispatcher;
    }

    public static void UnInit()
    {
        _mDispatcher = null;
    }

    public static void RunInUiThread(Action action)
    {
        if (_mDispatcher is null) { return; }
        _ = _mDispatcher.EnqueueAsync(action, Microsoft.UI.Dispatching.DispatcherQueuePriority.Normal);
    }

    public static void RunInUiThreadIdle(Action action)
    {
        if (_mDispatcher is null) { return; }
        _ = _mDispatcher.EnqueueAsync(action, Microsoft.UI.Dispatching.DispatcherQueuePriority.Low);
    }

    /// <summary>Runs the action at idle priority once delayMs milliseconds have passed.</summary>
    public static void RunInUiThreadIdle(int delayMs, Func<Task> action)
    {
        if (_mDispatcher is null) { return; }
        // The field is read again after the delay, so an UnInit during the wait queues nothing.
        // The task that action returns is discarded, so its failures are not observed here.
        _ = Task.Delay(delayMs).ContinueWith(_ => _mDispatcher?.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () => _ = action()));
    }

    public static void TryRunInUiThreadIdle(Microsoft.UI.Dispatching.DispatcherQueueHandler handler)
    {
        if (_mDispatcher is null) { return; }
        // The result of TryEnqueue is ignored, so a refused enqueue goes unnoticed.
        _mDispatcher.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, handler);
    }

    public static async Task RunInUiThreadAsync(Func<Task> action)
    {
        try
        {
            if (_mDispatcher is null) { return; }
            await _mDispatcher.EnqueueAsync(async () =>
            {
                await action();
            }, Microsoft.UI.Dispatching.DispatcherQueuePriority.Normal);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
    }

    public static async Task<T?> RunInUiThreadAsync<T>(Func<Task<T>> action)
    {
        try
        {
            if (_mDispatcher is null) { return default; }
            return await _mDispatcher.EnqueueAsync(() => action(), Microsoft.UI.Dispatching.DispatcherQueuePriority.Normal);
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            return default;
        }
    }

    public static bool IsUiThread()
    {
        // True on any thread that has a dispatcher queue, not only the one given to Init.
        return Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread() != null;
    }
}
