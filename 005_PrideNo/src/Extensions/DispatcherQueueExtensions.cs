using System;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;

namespace PrideNo.Extensions;

/// <summary>
/// Runs work on a DispatcherQueue and hands back its completion: inline when already on that
/// queue's thread, else enqueued with the given priority (a refused enqueue faults the task).
/// </summary>
public static class DispatcherQueueExtensions
{
    public static Task EnqueueAsync(this DispatcherQueue dispatcher, Action function, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
        => dispatcher.EnqueueAsync<object>(() => { function(); return Task.FromResult<object>(null); }, priority);

    public static Task EnqueueAsync(this DispatcherQueue dispatcher, Func<Task> function, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
        => dispatcher.EnqueueAsync<object>(async () => { await function(); return null; }, priority);

    public static Task<T> EnqueueAsync<T>(this DispatcherQueue dispatcher, Func<Task<T>> function, DispatcherQueuePriority priority = DispatcherQueuePriority.Normal)
    {
        if (dispatcher.HasThreadAccess)
        {
            try { return function(); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        if (!dispatcher.TryEnqueue(priority, async () =>
            {
                try { tcs.SetResult(await function()); }
                catch (Exception e) { tcs.SetException(e); }
            }))
        {
            tcs.SetException(new InvalidOperationException("Failed to enqueue the operation"));
        }
        return tcs.Task;
    }
}
