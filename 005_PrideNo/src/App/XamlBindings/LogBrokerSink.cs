/*
 * Buffers Serilog events from any thread in an unbounded channel and replays them on a dispatcher
 * queue. Emit only writes to the channel, while TryStartPump enqueues a loop that drains it in
 * batches every tick and passes each event to the action. Dispose and ResetCancellation cancel the
 * shared token source to end that loop.
 */
using System.Diagnostics;
using System.Threading.Channels;
using Microsoft.UI.Dispatching;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;

namespace App.XamlBindings;

internal class LogBrokerSink : ILogEventSink, IDisposable
{
    /// <summary>
    /// Serves both as the tick period and as the time budget for draining the channel on each tick.
    /// </summary>
    private readonly TimeSpan pumpInterval = TimeSpan.FromMilliseconds(500);
    private readonly Channel<LogEvent> channel = Channel.CreateUnbounded<LogEvent>();
    private readonly DispatcherQueue dispatcherQueue;
    private readonly DispatcherQueuePriority priority;
    private readonly Action<LogEvent> action;
    /// <summary>
    /// The running pump captures this source's token when it starts, so cancelling it later stops
    /// that pump.
    /// </summary>
    private CancellationTokenSource cancellationSource = new();


    public LogBrokerSink(Action<LogEvent> action, DispatcherQueue dispatcherQueue, DispatcherQueuePriority priority)
    {
        this.dispatcherQueue = dispatcherQueue;
        this.priority = priority;
        this.action = action;
    }

    public void Dispose()
    {
        cancellationSource?.Cancel();
        cancellationSource?.Dispose();
    }

    public void Emit(LogEvent logEvent)
    {
        // Push to channel — non-blocking, no UI thread involved
        channel.Writer.TryWrite(logEvent);
    }

    public bool TryStartPump()
    {
        cancellationSource ??= new CancellationTokenSource();
        CancellationToken cancelToken = cancellationSource.Token;

        // Returns false if the queue rejects the work; otherwise the loop, and every call to
        // action, runs on the dispatcher queue's thread.
        return dispatcherQueue.TryEnqueue(priority, async () =>
        {
            List<LogEvent> logEvents = [];


            var ballance = new Stopwatch();
            using PeriodicTimer timer = new(pumpInterval);
            try
            {
                // Throws OperationCanceledException once the token is cancelled, which ends the
                // loop.
                while (await timer.WaitForNextTickAsync(cancelToken))
                {
                    ballance.Restart();
                    // Reads until the channel is empty or about 500 ms have passed, so a flood of
                    // events cannot stall delivery of the batch.
                    do
                    {
                        if (!channel.Reader.TryRead(out LogEvent logEvent))
                        {
                            break;
                        }
                        if (logEvent is not null)
                        {
                            logEvents.Add(logEvent);
                        }
                    }
                    while (ballance.ElapsedMilliseconds <= pumpInterval.Milliseconds);
                    foreach (var item in logEvents)
                    {
                        action(item);
                    }
                    // Cleared so the same list is reused on the next tick.
                    logEvents.Clear();
                }
            }
            catch (OperationCanceledException)
            {
                // shutting down, exit cleanly
            }
            catch (Exception ex)
            {
                // Reported through Serilog's internal diagnostics before the exception is
                // rethrown.
                SelfLog.WriteLine(ex.ToString());
                throw;
            }
        });
    }

    /// <summary>
    /// Stops any running pump, and the fresh source gives the next TryStartPump a live token.
    /// </summary>
    public void ResetCancellation()
    {
        cancellationSource?.Cancel();
        cancellationSource?.Dispose();
        cancellationSource = new CancellationTokenSource();
    }
}
