using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using B;
using Common.Helpers;
using Common.UI.Events;
using ElbeLix.Services.GameLogin;
using ElbeLix.Services.ShareRecord;
using ElbeLix.UI.DesktopWidget;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// The desktop widget: whether it is shown (the behaviour registry value DesktopWidgetVisible,
/// 0 = hidden, anything else or nothing = shown, which the UI's setting also writes), the share
/// recording state it shows, and the bubbles it raises beside its place on the desktop
/// (DesktopWidgetPositionX/Y, else the bottom right of the primary screen): game-account binding,
/// game privacy, share invitations and share results. The widget's own art is not in this source,
/// so its window is not drawn; bubbles and dialogs are the B popups. Every call is on the UI thread.
/// </summary>
public class DesktopWidgetService
{
    private const int Margin = 16;

    private NoticePopup? _bubble;

    public bool Visible { get; private set; } = true;

    public ShareRecordingState ShareState { get; private set; } = ShareRecordingState.Idle;

    public string? ShareSessionId { get; private set; }

    public bool ShareIsVideo { get; private set; }

    public void Initialize()
    {
        A();
        Log.Information("Desktop widget initialized, visible={Visible}", Visible);
    }

    /// <summary>
    /// Re-reads the visibility the UI process stored and applies it.
    /// </summary>
    public void A()
    {
        var value = RegistryHelper.GetBehaviorRegistryValue(RegistryHelper.DesktopWidgetVisible);
        Visible = value is not int visible || visible != 0;
        if (!Visible)
        {
            CloseBubble();
        }
    }

    /// <summary>
    /// The tray's show/hide entry: flips and stores the visibility and tells the UI process.
    /// </summary>
    public void ToggleVisible()
    {
        Visible = !Visible;
        RegistryHelper.SetBehaviorRegistryValue(RegistryHelper.DesktopWidgetVisible, Visible ? 1 : 0);
        if (!Visible)
        {
            CloseBubble();
        }
        App.GetService<EventBusService>().NotifyToOuter(new DesktopWidgetVisibleNotifyUIEvent(Visible));
    }

    /// <summary>
    /// At exit: takes the widget and its bubble off the desktop without changing the stored
    /// visibility.
    /// </summary>
    public void HideIconOnly()
    {
        CloseBubble();
    }

    /// <summary>
    /// Binding runs in the UI process's sign-in page: the button hands the tip over to it.
    /// </summary>
    public void ShowBubble(GameAccountBindTipsEvent e)
    {
        ShowNotice(e.GameName, "绑定游戏账号后即可同步游戏数据", "去绑定",
            () => App.GetService<EventBusService>().NotifyToOuter(e));
    }

    public void ShowPrivacyBubble(GamePrivacyTipsEvent e)
    {
        ShowNotice(e.ProfileSettingTitle, e.ProfileSettingSubTitle, e.ProfileSettingButtonTxt,
            () => _ = GamePrivacyLauncher.OpenPrivacySettings(e.GameId, e.ProfileSettingUrl, e.ProfileTutorialUrl));
    }

    public void ShowShareBubble()
    {
        ShowNotice("分享动态壁纸", "录制当前壁纸，生成分享视频", "去分享",
            () => _ = App.GetService<ShareRecordVideoService>().StartShareRecord("desktop_widget"));
    }

    public void ShowShareRecording(string sessionId, bool isVideo)
    {
        ShareSessionId = sessionId;
        ShareIsVideo = isVideo;
        ShareState = ShareRecordingState.Recording;
        Log.Information("Widget share recording {Session} video={IsVideo}", sessionId, isVideo);
    }

    public void OnShareRecordingStateChanged()
    {
        Log.Information("Widget share state {State} {Session}", ShareState, ShareSessionId);
    }

    public void HideShareRecording()
    {
        ShareState = ShareRecordingState.Idle;
        ShareSessionId = null;
    }

    /// <summary>
    /// The clip is made: offers to show it in its folder.
    /// </summary>
    public void OpenShareResult(string wallpaperId, string wallpaperName, string userNickname, string outputPath, string gameId)
    {
        Log.Information("Share result {WallpaperId} {GameId}: {Path}", wallpaperId, gameId, outputPath);
        new InfoDialog(1f, wallpaperName, outputPath, "打开文件夹", () => ShowInFolder(outputPath), "关闭", null).ShowCentered();
    }

    public void OpenShareFailed(string wallpaperId, int errorCode, string errorMessage)
    {
        Log.Warning("Share failed {WallpaperId}: {Code} {Message}", wallpaperId, errorCode, errorMessage);
        new InfoDialog(1f, "分享视频生成失败", $"{errorMessage} ({errorCode})", "知道了").ShowCentered();
    }

    private void ShowNotice(string title, string message, string buttonText, Action onPrimary)
    {
        if (!Visible)
        {
            return;
        }
        CloseBubble();
        var bubble = new NoticePopup(title, message, buttonText, onPrimary);
        bubble.Closed += () =>
        {
            if (_bubble == bubble)
            {
                _bubble = null;
            }
        };
        _bubble = bubble;
        bubble.ShowAt(BubbleLocation(bubble.PopupHeight));
    }

    private void CloseBubble()
    {
        var bubble = _bubble;
        _bubble = null;
        bubble?.Close();
    }

    /// <summary>
    /// Above the widget's stored place, else the bottom right corner of the primary screen's work
    /// area.
    /// </summary>
    private static Point BubbleLocation(int height)
    {
        var x = RegistryHelper.GetBehaviorRegistryValue(RegistryHelper.DesktopWidgetPositionX);
        var y = RegistryHelper.GetBehaviorRegistryValue(RegistryHelper.DesktopWidgetPositionY);
        if (x is int left && y is int top)
        {
            return new Point(left, Math.Max(0, top - height - Margin));
        }
        var area = Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1920, 1080);
        return new Point(area.Right - NoticePopup.PopupWidth - Margin, area.Bottom - height - Margin);
    }

    private static void ShowInFolder(string path)
    {
        try
        {
            Process.Start(new ProcessStartInfo("explorer.exe", $"/select,\"{path}\"") { UseShellExecute = true });
        }
        catch (Exception e)
        {
            Log.Error(e, "Show {Path} in folder failed", path);
        }
    }
}
