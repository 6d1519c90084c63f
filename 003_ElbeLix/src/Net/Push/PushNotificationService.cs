using System.Diagnostics;
using Common;
using Common.Helpers;
using Common.Utils;
using ElbeLix.Services;
using Serilog;

namespace ElbeLix.Net.Push;

/// <summary>
/// Operation pushes shown as notification cards by the notification process (JalvoRo): each push
/// is acknowledged to the push server, JalvoRo is started when it is not running, and the card
/// text goes to its message window. The user's action on the card comes back through
/// WndMessageService ("click" opens the push's link, "setting" the client's settings page). While the push connection is up, a timer
/// re-enables operation pushes every TIME_INTERVAL minutes of the wallpaper_push settings.
/// </summary>
public class PushNotificationService
{
    private const int NotificationWindowWaitMs = 5000;

    private readonly CustomThreadingTimer _switchTimer = new(60000);

    private readonly object _lock = new();

    private OperationPushData? _current;

    private bool _subscribed;

    public PushNotificationService()
    {
        _switchTimer.Tick += (_, _) => _ = App.GetService<PushService>().Send(new PushSwitchRequest(true));
    }

    /// <summary>
    /// Called once the push connection is up: turns operation pushes on and starts the switch
    /// timer.
    /// </summary>
    public void Start()
    {
        lock (_lock)
        {
            if (!_subscribed)
            {
                App.GetService<WndMessageService>().MessageReceived += OnNotificationAction;
                _subscribed = true;
            }
        }
        _ = App.GetService<PushService>().Send(new PushSwitchRequest(true));
        UpdateTimer();
    }

    /// <summary>
    /// Re-reads the interval (minutes) from the logic settings; 0 or missing stops the timer.
    /// </summary>
    public void UpdateTimer()
    {
        var minutes = App.GetService<LogicSettingService>().GetInt(LogicSettings.Group.WALLPAPER_PUSH, LogicSettings.Key.TIME_INTERVAL, 0);
        if (minutes <= 0)
        {
            _switchTimer.Stop();
            return;
        }
        _switchTimer.Restart(minutes * 60000);
    }

    public void StopService()
    {
        _switchTimer.Stop();
    }

    /// <summary>
    /// Acknowledges the push, then hands its card to JalvoRo.
    /// </summary>
    public async Task HandleOperationPushMessageAsync(OperationPushData data)
    {
        Log.Information("Operation push {TaskId}: {Title}", data.TaskId, data.Title);
        lock (_lock)
        {
            _current = data;
        }
        await App.GetService<PushService>().Send(new PushAckRequest(data.TaskId));
        try
        {
            // JalvoRo reads the image from disk: a pushed link is fetched into the image cache first.
            if (Uri.TryCreate(data.Image, UriKind.Absolute, out var imageUri) && imageUri.Scheme.StartsWith("http"))
            {
                data.Image = await App.GetService<ImageStorageService>().GetImageFileAsync(data.Image);
            }
            await EnsureNotificationProcessAsync();
            if (!WndMessageService.Send(Common.Constants.NotificationWndMessageService, ToNotificationText(data)))
            {
                Log.Warning("Notification window {Window} not found", Common.Constants.NotificationWndMessageService);
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to show operation push {TaskId}", data.TaskId);
        }
    }

    /// <summary>
    /// The card as JalvoRo reads it: title, subtitle, tag and image, one per line.
    /// </summary>
    public static string ToNotificationText(OperationPushData data)
    {
        return string.Join("\n", data.Title ?? string.Empty, data.Subtitle ?? string.Empty,
            data.Tag ?? string.Empty, data.Image ?? string.Empty);
    }

    private static async Task EnsureNotificationProcessAsync()
    {
        if (Process.GetProcessesByName(Common.Constants.NotificationProcessName).Length > 0)
        {
            return;
        }
        var path = LauncherHelper.CurrentNotificationPath();
        Log.Information("Starting the notification process {Path}", path);
        Process.Start(new ProcessStartInfo(path)
        {
            UseShellExecute = false,
            WorkingDirectory = Path.GetDirectoryName(path)
        });
        // The new process needs a moment to create its message window.
        var waited = 0;
        while (waited < NotificationWindowWaitMs && !WndMessageService.WindowExists(Common.Constants.NotificationWndMessageService))
        {
            await Task.Delay(200);
            waited += 200;
        }
    }

    private void OnNotificationAction(string action)
    {
        OperationPushData? current;
        lock (_lock)
        {
            current = _current;
        }
        Log.Information("Notification action {Action} on {TaskId}", action, current?.TaskId);
        if (action == "click" && !string.IsNullOrEmpty(current?.Url))
        {
            Process.Start(new ProcessStartInfo(current.Url) { UseShellExecute = true });
        }
        else if (action == "setting")
        {
            App.GetService<MainRouterService>().NavigateTo(UiConsts.DeepLinkSettings);
        }
    }
}
