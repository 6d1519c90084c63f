using Serilog;
using static WallpaperRender.MsgWindows.MessageWindowNative;

namespace WallpaperRender.MsgWindows;

/// <summary>
/// A message-only window with its own message loop, so the process has a thread that pumps
/// window messages (window-event hooks and timers set up on it are served there).
/// </summary>
public class WndProcMsgWindow
{
    private readonly WndProc _wndProc;
    private Thread _thread;
    private IntPtr _hwnd;

    public event Action<uint, IntPtr, IntPtr> MessageReceived;

    public WndProcMsgWindow()
    {
        _wndProc = OnWndProc;
    }

    public IntPtr GetWindowHandle() => _hwnd;

    public void StartMessageLoop()
    {
        if (_thread != null)
        {
            return;
        }

        _thread = new Thread(() =>
        {
            _hwnd = CreateMessageWindow("WallpaperRender.WndProcMsgWindow", _wndProc);
            if (_hwnd == IntPtr.Zero)
            {
                Log.Warning("WndProcMsgWindow: message window not created");
                return;
            }
            RunMessageLoop();
        }) { IsBackground = true, Name = nameof(WndProcMsgWindow) };
        _thread.SetApartmentState(ApartmentState.STA);
        _thread.Start();
    }

    private IntPtr OnWndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        MessageReceived?.Invoke(msg, wParam, lParam);
        return DefWindowProc(hWnd, msg, wParam, lParam);
    }
}
