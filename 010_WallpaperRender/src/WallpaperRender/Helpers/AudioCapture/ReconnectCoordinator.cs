using Serilog;

namespace WallpaperRender.Helpers.AudioCapture;

/// <summary>
/// Coordinates WASAPI reconnection with 2-second exponential backoff.
/// Sequence: 2s → stop → cleanup → dependent-cleanup callback → 500ms delay → restart → fail? 4s → stop → ... (doubling)
/// Dependent cleanup invoked after StopAsync() and Cleanup(): FftComputed and VolumeBroadcast.
/// Cap at 30s.
/// </summary>
public sealed class ReconnectCoordinator : IDisposable
{
    private readonly LoopbackCapture _capture;
    private readonly Action _teardownDependentsCallback;
    private CancellationTokenSource? _coordinatorCts;
    private Task? _coordinatorTask;
    /// <summary>
    /// Holds at most one pending wake-up, so a burst of ReconnectNeeded events collapses into a
    /// single pass of the loop.
    /// </summary>
    private readonly SemaphoreSlim _reconnectSignal = new(0, 1);
    private volatile bool _isRunning;

    public bool IsRunning => _isRunning;

    private const int DefaultInitialDelayMs = 2000;
    private const int DefaultDependentCleanupDelayMs = 500;
    private const int StopTimeoutMs = 2000;
    private const int MaxDelayMs = 30000;  // Cap at 30s

    /// <summary>
    /// Creates a new ReconnectCoordinator.
    /// </summary>
    /// <param name="capture">The LoopbackCapture instance to coordinate reconnection for.</param>
    /// <param name="teardownDependentsCallback">Callback invoked after the capture has been stopped and cleaned up
    /// to release dependent resources (FftComputed subscribers, VolumeBroadcast).</param>
    public ReconnectCoordinator(LoopbackCapture capture, Action teardownDependentsCallback)
    {
        _capture = capture ?? throw new ArgumentNullException(nameof(capture));
        _teardownDependentsCallback = teardownDependentsCallback ?? throw new ArgumentNullException(nameof(teardownDependentsCallback));

        _capture.ReconnectNeeded += OnReconnectNeeded;
    }

    private void OnReconnectNeeded()
    {
        try
        {
            // Releasing only while the count is zero keeps the semaphore at its maximum of one;
            // the catches cover a release that races another caller or runs after Dispose.
            if (_reconnectSignal.CurrentCount == 0)
            {
                _reconnectSignal.Release();
            }
        }
        catch (SemaphoreFullException) { }
        catch (ObjectDisposedException) { }
    }

    /// <summary>
    /// Starts the reconnect coordinator background task.
    /// </summary>
    public void Start()
    {
        if (_isRunning)
            return;

        _coordinatorCts = new CancellationTokenSource();
        _isRunning = true;
        _coordinatorTask = Task.Run(() => RunReconnectLoopAsync(_coordinatorCts.Token), _coordinatorCts.Token);

        Log.Information("ReconnectCoordinator: Started");
    }

    /// <summary>
    /// Stops the reconnect coordinator and waits for background task to finish.
    /// </summary>
    public async Task StopAsync(int timeoutMs = StopTimeoutMs)
    {
        if (!_isRunning)
            return;

        // Signal the current delay to exit early
        _isRunning = false;
        // Clearing the flag before cancelling makes the loop's checks stop it even if it is
        // between awaits and not watching the token.
        try { _coordinatorCts?.Cancel(); }
        catch (Exception ex) { Log.Warning(ex, "ReconnectCoordinator: Error cancelling coordinator CTS"); }

        if (_coordinatorTask != null)
        {
            try
            {
                // Wait for task to complete with timeout
                await _coordinatorTask.WaitAsync(TimeSpan.FromMilliseconds(timeoutMs));
            }
            catch (TimeoutException)
            {
                Log.Error("ReconnectCoordinator: StopAsync timed out after {Timeout}ms, task may still be running", timeoutMs);
                // Don't wait forever — log and continue
            }
            catch (OperationCanceledException)
            {
                // CancellationToken was signaled before WaitAsync completed
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReconnectCoordinator: Error waiting for task completion");
            }
        }

        // The task reference and token source are dropped even after a timeout, so a later Start
        // creates fresh ones while the old task may still be finishing.
        _coordinatorTask = null;
        _coordinatorCts?.Dispose();
        _coordinatorCts = null;

        Log.Information("ReconnectCoordinator: Stopped");
    }

    private async Task RunReconnectLoopAsync(CancellationToken cancellationToken)
    {
        int currentDelayMs = DefaultInitialDelayMs;

        // While capture runs the loop waits with no timeout and wakes only on a signal; once
        // capture stops it also wakes on the backoff delay, so a silent stop is retried without
        // any event.
        while (_isRunning && !cancellationToken.IsCancellationRequested)
        {
            // Wait for capture signal OR timeout to attempt reconnect
            int delayMs = _capture.IsRunning ? Timeout.Infinite : currentDelayMs;

            try
            {
                await _reconnectSignal.WaitAsync(delayMs, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }

            if (!_isRunning || cancellationToken.IsCancellationRequested)
                break;

            bool deviceInvalidated = _capture.ReconnectRequested;
            // A stop with no pending device request is treated as capture dying, such as after
            // sleep; both flags false means the wake-up was spurious and the loop simply waits
            // again.
            bool captureDied = !_capture.IsRunning && !deviceInvalidated;
            if (!deviceInvalidated && !captureDied)
                continue;

            if (deviceInvalidated)
            {
                Log.Information("ReconnectCoordinator: Device invalidation detected - starting reconnect sequence");
            }
            else
            {
                Log.Information("ReconnectCoordinator: Capture died unexpectedly - starting wake-from-sleep reconnect (delay {DelayMs}ms)", currentDelayMs);
            }

            try
            {
                // Step 1: Stop current capture
                await _capture.StopAsync(StopTimeoutMs);

                // Step 2: Cleanup capture resources
                _capture.Cleanup();
                // The request flag is cleared only after stop and cleanup, so an invalidation
                // arriving during teardown is still seen by the check after the restart delay.
                _capture.ClearReconnectRequest();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReconnectCoordinator: Error during capture cleanup");
                // Continue with reconnect anyway
            }

            // Step 3: Invoke dependent cleanup (FftComputed subscribers, VolumeBroadcast)
            try
            {
                // Runs after capture is stopped so dependents are torn down while no new FFT or
                // volume data can reach them.
                _teardownDependentsCallback();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReconnectCoordinator: Error invoking TeardownDependents callback");
                // Swallow — callback failure shouldn't prevent restart
            }

            // Step 4: 500ms delay before restart
            if (deviceInvalidated)
            {
                Log.Information("ReconnectCoordinator: Waiting {DefaultDependentCleanupDelayMs}ms before restart...", DefaultDependentCleanupDelayMs);
                try
                {
                    await Task.Delay(DefaultDependentCleanupDelayMs, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                if (!_isRunning || cancellationToken.IsCancellationRequested)
                    break;

                // Another invalidation arrived during the delay: run the sequence again
                if (_capture.ReconnectRequested)
                {
                    Log.Information("ReconnectCoordinator: Device invalidated again during restart delay - restarting sequence");
                    // Re-arms the signal so the next WaitAsync returns at once and the whole
                    // stop-cleanup-restart sequence runs again for the newer device.
                    OnReconnectNeeded();
                    continue;
                }
            }

            // Step 5: Attempt restart with current target device
            bool reconnected = false;
            try
            {
                reconnected = await _capture.StartAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReconnectCoordinator: Connect attempt failed");
            }

            if (reconnected)
            {
                Log.Information("ReconnectCoordinator: Reconnected successfully to device: {Device}", _capture.CurrentDeviceName);
                // Success resets backoff to 2s; failure doubles it up to 30s: 2s, 4s, 8s, 16s,
                // 30s, 30s.
                currentDelayMs = DefaultInitialDelayMs;
            }
            else
            {
                Log.Warning("ReconnectCoordinator: Reconnect failed, next attempt in {DelayMs}ms", currentDelayMs);
                // Exponential backoff: double the delay, cap at 30s
                currentDelayMs = Math.Min(currentDelayMs * 2, MaxDelayMs);
            }
        }

        Log.Information("ReconnectCoordinator: Reconnect loop exited");
    }

    public void Dispose()
    {
        // Unsubscribing first stops new signals from reaching the semaphore that is disposed
        // below; the loop is cancelled but not awaited here.
        _capture.ReconnectNeeded -= OnReconnectNeeded;

        if (_isRunning)
        {
            Log.Warning("ReconnectCoordinator: Disposed while running, stopping");
            _isRunning = false;
            try { _coordinatorCts?.Cancel(); }
            catch (Exception ex) { Log.Warning(ex, "ReconnectCoordinator: Error cancelling CTS during dispose"); }
        }

        _reconnectSignal.Dispose();
    }
}
