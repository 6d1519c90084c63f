using WallpaperRender.Models;
using static WallpaperRender.MsgWindows.MessageWindowNative;

namespace WallpaperRender.Hooks;

/// <summary>
/// Polls the cursor position every 8 ms while awake and reports each change as a move, for when
/// neither raw input nor the mouse hook delivers moves.
/// </summary>
public sealed class CursorPollFallback : IDisposable
{
    private const int PollIntervalMs = 8;
    private System.Threading.Timer _timer;
    private bool _awake;
    private POINT _last;

    public event EventHandler<RawInputMsgModel.MouseRawArgs> MouseRawMsg;

    public void Start()
    {
        _timer ??= new System.Threading.Timer(_ => Poll(), null, Timeout.Infinite, Timeout.Infinite);
    }

    public void WakeUp()
    {
        _awake = true;
        _timer?.Change(0, PollIntervalMs);
    }

    public void GoToSleep()
    {
        _awake = false;
        _timer?.Change(Timeout.Infinite, Timeout.Infinite);
    }

    private void Poll()
    {
        if (!_awake || !GetCursorPos(out var pos))
        {
            return;
        }
        if (pos.X == _last.X && pos.Y == _last.Y)
        {
            return;
        }
        _last = pos;
        MouseRawMsg?.Invoke(this, new RawInputMsgModel.MouseRawArgs(pos.X, pos.Y, RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.move));
    }

    public void Dispose()
    {
        _awake = false;
        _timer?.Dispose();
        _timer = null;
    }
}
