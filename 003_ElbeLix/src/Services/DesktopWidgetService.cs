using System.Diagnostics;
using System.Drawing;
using Common.Helpers;
using Common.UI.Events;
using ElbeLix.Popups;
using ElbeLix.Services.GameLogin;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// The desktop widget's bubbles and state: game-binding and privacy tips, the share invitation,
/// share recording progress and results are shown as NoticePopups at the bottom right of the
/// primary screen; hiding the widget is remembered in the behaviour registry (the tray's flag) and
/// confirmed with an InfoDialog. Everything runs on the UI thread.
/// </summary>
public class DesktopWidgetService
{
    private const int Margin = 16;

    private NoticePopup? _bubble;

    private NoticePopup? _recording;

    private bool _iconHidden;

    public void Initialize()
    {
        Log.Information("Desktop widget visible: {Visible}", IsVisible());
    }

    /// <summary>
    /// Closes the current bubble (the UI asked for it).
    /// </summary>
    public void CloseBubbleOnUiThread()
    {
        App.Current.RunInUIThread(() => CloseBubble());
    }

    public void ShowBubble(GameAccountBindTipsEvent e)
    {
        ShowBubble(Text("BindTitle"), e.GameName ?? e.GameId, Text("BindButton"), () => _ = App.GetService<GameAccountService>().EnsureBoundAsync(e.GameId));
    }

    public void ShowPrivacyBubble(GamePrivacyTipsEvent e)
    {
        ShowBubble(e.ProfileSettingTitle, e.ProfileSettingSubTitle, e.ProfileSettingButtonTxt, () => _ = GamePrivacyLauncher.OpenPrivacySettings(e.GameId, e.ProfileSettingUrl, e.ProfileTutorialUrl));
    }

    public void ShowShareBubble()
    {
        ShowBubble(Text("ShareTitle"), Text("ShareMessage"), Text("ShareButton"),
            () => _ = App.GetService<ShareRecord.ShareRecordVideoService>().StartShareRecord(nameof(DesktopWidgetService)));
    }

    public void ShowShareRecording(string sessionId, bool isVideo)
    {
        App.Current.RunInUIThread(() =>
        {
            HideShareRecordingInternal();
            _recording = new NoticePopup(Text("RecordingTitle"), Text(isVideo ? "RecordingVideo" : "RecordingScene"), Text("RecordingButton"), null);
            ShowAtCorner(_recording);
        });
    }

    public void OnShareRecordingStateChanged()
    {
        Log.Information("Share recording state changed");
    }

    public void HideShareRecording()
    {
        App.Current.RunInUIThread(HideShareRecordingInternal);
    }

    public void OpenShareResult(string wallpaperId, string name, string nickname, string path, string gameId)
    {
        ShowBubble(Text("ShareDoneTitle"), name, Text("ShareDoneButton"), () => OpenUrl(Path.GetDirectoryName(path) ?? path));
    }

    public void OpenShareFailed(string wallpaperId, int code, string message)
    {
        ShowBubble(Text("ShareFailedTitle"), $"{message} ({code})", Text("ShareFailedButton"), null);
    }

    /// <summary>
    /// Shows or hides the widget and remembers it; hiding is confirmed with a dialog.
    /// </summary>
    public void ToggleVisible()
    {
        var visible = !IsVisible();
        RegistryHelper.SetBehaviorRegistryValue(UiConsts.RegistryBehaviorWidget, visible ? 1 : 0);
        if (!visible)
        {
            App.Current.RunInUIThread(() =>
            {
                CloseBubble();
                new InfoDialog().ShowCentered();
            });
        }
    }

    /// <summary>
    /// Hides the widget for this run only (the process is exiting).
    /// </summary>
    public void HideIconOnly()
    {
        _iconHidden = true;
        App.Current.RunInUIThread(() =>
        {
            CloseBubble();
            HideShareRecordingInternal();
        });
    }

    private bool IsVisible()
    {
        var value = RegistryHelper.GetBehaviorRegistryValue(UiConsts.RegistryBehaviorWidget);
        return value is not int flag || flag != 0;
    }

    private void ShowBubble(string title, string message, string button, Action? onClick)
    {
        if (_iconHidden || !IsVisible())
        {
            return;
        }
        App.Current.RunInUIThread(() =>
        {
            CloseBubble();
            _bubble = new NoticePopup(title, message, button, onClick);
            ShowAtCorner(_bubble);
        });
    }

    private static void ShowAtCorner(NoticePopup popup)
    {
        var area = PopupScreen.PrimaryWorkingArea();
        popup.ShowAt(new Point(area.Right - DpiScaling.ScalePixels(362) - Margin, area.Bottom - DpiScaling.ScalePixels(160) - Margin));
    }

    private void CloseBubble()
    {
        _bubble?.Close();
        _bubble = null;
    }

    private void HideShareRecordingInternal()
    {
        _recording?.Close();
        _recording = null;
    }

    private static void OpenUrl(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }

    /// <summary>
    /// The widget's texts: hidden, so placeholders made from their keys.
    /// </summary>
    private static string Text(string key) => "DesktopWidgetService." + key;
}
