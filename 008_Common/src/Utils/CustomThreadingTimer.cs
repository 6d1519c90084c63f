namespace Common.Utils;

/// <summary>
/// Arguments of one CustomThreadingTimer tick.
/// </summary>
public class TimerTickEventArgs : EventArgs
{
    public DateTime SignalTime { get; }

    public TimerTickEventArgs(DateTime signalTime)
    {
        SignalTime = signalTime;
    }
}

/// <summary>
/// A repeating thread-pool timer that raises Tick every Interval milliseconds while it runs.
/// </summary>
public class CustomThreadingTimer : IDisposable
{
    private readonly object _lock = new();
    private System.Threading.Timer? _timer;

    public event EventHandler<TimerTickEventArgs>? Tick;

    /// <summary>
    /// Period in milliseconds.
    /// </summary>
    public int Interval { get; private set; }

    public bool IsRunning { get; private set; }

    public CustomThreadingTimer(int interval)
    {
        Interval = interval;
    }

    /// <summary>
    /// Starts ticking; an interval given here replaces Interval. A running timer keeps its
    /// schedule.
    /// </summary>
    public void Start(int? interval = null)
    {
        lock (_lock)
        {
            if (interval.HasValue)
            {
                Interval = interval.Value;
            }
            if (IsRunning)
            {
                return;
            }
            IsRunning = true;
            // A period already past (negative) ticks at once.
            _timer = new System.Threading.Timer(OnTimer, null, Math.Max(0, Interval), Math.Max(1, Interval));
        }
    }

    /// <summary>Restarts the countdown with the current interval.</summary>
    public void Restart() => Restart(Interval);

    /// <summary>
    /// Stops, then starts again with a full period of <paramref name="interval"/> milliseconds.
    /// </summary>
    public void Restart(int interval)
    {
        Stop();
        Start(interval);
    }

    public void Stop()
    {
        lock (_lock)
        {
            IsRunning = false;
            _timer?.Dispose();
            _timer = null;
        }
    }

    public void Dispose()
    {
        Stop();
    }

    private void OnTimer(object? state)
    {
        if (IsRunning)
        {
            Tick?.Invoke(this, new TimerTickEventArgs(DateTime.Now));
        }
    }
}
