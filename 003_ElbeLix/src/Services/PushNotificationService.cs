using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Common;
using Common.Helpers;
using ElbeLix.Net.Push;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Shows operation pushes through the notification program (JalvoRo): starts it when it is not
/// running and sends each notification to its message window as WM_COPYDATA text holding title,
/// subtitle, tag and image path, one per line. The word the user's action produces ("click",
/// "close", "setting") comes back to this process's message window (WndMessageService), which
/// hands it to OnNotificationAction. Pushes wait in a queue; at most one is shown per interval
/// (wallpaper_push/time_interval, in minutes), and the timer shows the next when it is due.
/// </summary>
public class PushNotificationService
{
    private const int WM_COPYDATA = 0x004A;

    private const int DefaultIntervalMinutes = 1;

    [StructLayout(LayoutKind.Sequential)]
    private struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string? lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

    private readonly ConcurrentQueue<OperationPushData> _pending = new();
    private readonly SemaphoreSlim _showLock = new(1, 1);
    private System.Threading.Timer? _timer;
    private TimeSpan _interval = TimeSpan.FromMinutes(DefaultIntervalMinutes);
    private DateTime _lastShown = DateTime.MinValue;

    /// <summary>
    /// The push shown last; its action refers to it.
    /// </summary>
    public OperationPushData? Current { get; private set; }

    /// <summary>
    /// Called each time the push connection is up: starts the timer once.
    /// </summary>
    public void Start()
    {
        _timer ??= new System.Threading.Timer(_ => _ = ShowNextAsync(), null, Timeout.Infinite, Timeout.Infinite);
        UpdateTimer();
    }

    /// <summary>
    /// Re-reads the interval from the logic settings (after each settings sync).
    /// </summary>
    public void UpdateTimer()
    {
        var minutes = App.GetService<LogicSettingService>().GetInt(LogicSettings.Group.WALLPAPER_PUSH, LogicSettings.Key.TIME_INTERVAL, DefaultIntervalMinutes);
        _interval = TimeSpan.FromMinutes(Math.Max(0, minutes));
        var period = _interval > TimeSpan.Zero ? _interval : TimeSpan.FromMinutes(DefaultIntervalMinutes);
        _timer?.Change(period, period);
    }

    public void StopService()
    {
        _timer?.Dispose();
        _timer = null;
    }

    public async Task HandleOperationPushMessageAsync(OperationPushData data)
    {
        Log.Information("Operation push {TaskId}: {Title}", data.TaskId, data.Title);
        _pending.Enqueue(data);
        await ShowNextAsync();
    }

    /// <summary>
    /// The user's action on the shown notification: "click" opens its link, "setting" opens the UI;
    /// every action acknowledges the push's task.
    /// </summary>
    public void OnNotificationAction(string action)
    {
        var data = Current;
        Log.Information("Notification action {Action} for {TaskId}", action, data?.TaskId);
        if (data == null)
        {
            return;
        }
        if (action == "click" && !string.IsNullOrEmpty(data.Url))
        {
            try
            {
                Process.Start(new ProcessStartInfo(data.Url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                Log.Error(e, "Open {Url} failed", data.Url);
            }
        }
        else if (action == "setting")
        {
            // Opening the UI goes through ProcessManager, which is not in this build yet.
            Log.Information("Notification settings asked for {TaskId}", data.TaskId);
        }
        if (!string.IsNullOrEmpty(data.TaskId))
        {
            _ = App.GetService<PushService>().Send(new PushAckRequest(data.TaskId));
        }
        Current = null;
    }

    /// <summary>
    /// The WM_COPYDATA text JalvoRo's MessageForm reads.
    /// </summary>
    public static string BuildMessage(OperationPushData data, string? imagePath)
    {
        return string.Join("\n", data.Title ?? "", data.SubTitle ?? "", data.Tag ?? "", imagePath ?? "");
    }

    private async Task ShowNextAsync()
    {
        if (!await _showLock.WaitAsync(0))
        {
            return;
        }
        try
        {
            if (DateTime.Now - _lastShown < _interval || !_pending.TryDequeue(out var data))
            {
                return;
            }
            // JalvoRo loads the image from disk; a push image that is not a local file is left
            // out and the card shows its bundled background.
            var imagePath = !string.IsNullOrEmpty(data.Image) && File.Exists(data.Image) ? data.Image : null;
            if (!EnsureNotificationProcess())
            {
                return;
            }
            if (SendToWindow(Constants.NotificationWndMessageService, BuildMessage(data, imagePath)))
            {
                Current = data;
                _lastShown = DateTime.Now;
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Show operation push failed");
        }
        finally
        {
            _showLock.Release();
        }
    }

    /// <summary>
    /// Starts the notification program when no copy runs; false when it cannot be started.
    /// </summary>
    protected virtual bool EnsureNotificationProcess()
    {
        if (Process.GetProcessesByName(Constants.NotificationProcessName).Length > 0)
        {
            return true;
        }
        var path = LauncherHelper.CurrentNotificationPath();
        if (!File.Exists(path))
        {
            Log.Warning("Notification program {Path} not found", path);
            return false;
        }
        try
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(path) });
            return true;
        }
        catch (Exception e)
        {
            Log.Error(e, "Start {Path} failed", path);
            return false;
        }
    }

    /// <summary>
    /// Sends the text to the window with the given title; waits up to five seconds for a freshly
    /// started program to create it.
    /// </summary>
    protected virtual bool SendToWindow(string windowName, string text)
    {
        if (!OperatingSystem.IsWindows())
        {
            Log.Warning("No window {Window} outside Windows", windowName);
            return false;
        }
        var window = IntPtr.Zero;
        for (var i = 0; i < 50 && window == IntPtr.Zero; i++)
        {
            window = FindWindow(null, windowName);
            if (window == IntPtr.Zero)
            {
                Thread.Sleep(100);
            }
        }
        if (window == IntPtr.Zero)
        {
            Log.Warning("Window {Window} not found", windowName);
            return false;
        }
        var buffer = Marshal.StringToHGlobalUni(text);
        try
        {
            var data = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = text.Length * 2, lpData = buffer };
            SendMessage(window, WM_COPYDATA, IntPtr.Zero, ref data);
            return true;
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }
}
