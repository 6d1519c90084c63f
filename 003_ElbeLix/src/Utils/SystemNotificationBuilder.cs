using Microsoft.Toolkit.Uwp.Notifications;
using Serilog;

namespace ElbeLix.Utils;

/// <summary>
/// A button of an interactive toast: its text, the activation arguments it sends, and the text of
/// the dismiss button shown beside it.
/// </summary>
public class NotificationAction
{
    public string Text { get; }

    public string Arguments { get; }

    public string DismissText { get; }

    public NotificationAction(string text, string arguments, string dismissText)
    {
        Text = text;
        Arguments = arguments;
        DismissText = dismissText;
    }
}

/// <summary>
/// Windows toasts of the server process. A click on a toast or one of its buttons raises
/// ToastActivated with that element's activation arguments.
/// </summary>
public class SystemNotificationBuilder
{
    private readonly string _appId;

    private readonly string _appName;

    public event Action<string>? ToastActivated;

    public SystemNotificationBuilder(string appId, string appName)
    {
        _appId = appId;
        _appName = appName;
        try
        {
            ToastNotificationManagerCompat.OnActivated += e => ToastActivated?.Invoke(e.Argument);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Toast activation is not available for {AppName}", _appName);
        }
    }

    public void ShowInteractiveNotification(string title, string body, string launchArgs, NotificationAction[] actions)
    {
        var builder = new ToastContentBuilder()
            .AddText(title)
            .AddText(body)
            .AddToastActivationInfo(launchArgs, ToastActivationType.Foreground);
        foreach (var action in actions)
        {
            builder.AddButton(new ToastButton(action.Text, action.Arguments) { ActivationType = ToastActivationType.Foreground });
            builder.AddButton(new ToastButtonDismiss(action.DismissText));
        }
        Show(builder);
    }

    public void ShowSimpleNotification(string title, string body)
    {
        Show(new ToastContentBuilder().AddText(title).AddText(body));
    }

    private void Show(ToastContentBuilder builder)
    {
        try
        {
            builder.Show();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to show a toast for {AppId}", _appId);
        }
    }
}
