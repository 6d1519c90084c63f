using System.Runtime.InteropServices;
using Serilog;
using WallpaperRender.Models;
using static WallpaperRender.MsgWindows.MessageWindowNative;

namespace WallpaperRender.Hooks;

/// <summary>
/// WH_MOUSE_LL hook on its own message-loop thread, a second source of mouse events beside raw
/// input.
/// </summary>
public sealed class LowLevelMouseHook
{
    private readonly HookProc _proc;
    private Thread _thread;
    private uint _threadId;
    private long _lastEventTickMs;

    public event EventHandler<RawInputMsgModel.MouseRawArgs> MouseRawMsg;

    public LowLevelMouseHook()
    {
        _proc = OnHook;
    }

    public bool IsRunning { get; private set; }

    public long LastEventTickMs => Interlocked.Read(ref _lastEventTickMs);

    public void Start()
    {
        if (IsRunning)
        {
            return;
        }

        using var started = new ManualResetEventSlim();
        _thread = new Thread(() =>
        {
            _threadId = GetCurrentThreadId();
            IntPtr hook = SetWindowsHookEx(WH_MOUSE_LL, _proc, GetModuleHandle(null), 0);
            IsRunning = hook != IntPtr.Zero;
            started.Set();
            if (!IsRunning)
            {
                Log.Warning("LowLevelMouseHook: hook not installed, error {Error}", Marshal.GetLastWin32Error());
                return;
            }
            RunMessageLoop();
            UnhookWindowsHookEx(hook);
        }) { IsBackground = true, Name = nameof(LowLevelMouseHook) };
        _thread.Start();
        started.Wait();
    }

    public void Stop()
    {
        if (IsRunning && _threadId != 0)
        {
            PostThreadMessage(_threadId, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
        }
        IsRunning = false;
        _thread = null;
    }

    private IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code >= 0)
        {
            Interlocked.Exchange(ref _lastEventTickMs, Environment.TickCount64);
            var info = Marshal.PtrToStructure<MSLLHOOKSTRUCT>(lParam);
            var args = (int)wParam switch
            {
                WM_MOUSEMOVE => new RawInputMsgModel.MouseRawArgs(info.pt.X, info.pt.Y, RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.move),
                WM_LBUTTONDOWN => new RawInputMsgModel.MouseRawArgs(info.pt.X, info.pt.Y, RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.down),
                WM_LBUTTONUP => new RawInputMsgModel.MouseRawArgs(info.pt.X, info.pt.Y, RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.up),
                WM_RBUTTONDOWN => new RawInputMsgModel.MouseRawArgs(info.pt.X, info.pt.Y, RawInputMsgModel.RawInputMouseBtn.right, RawInputMsgModel.RawInputMouseType.down),
                WM_RBUTTONUP => new RawInputMsgModel.MouseRawArgs(info.pt.X, info.pt.Y, RawInputMsgModel.RawInputMouseBtn.right, RawInputMsgModel.RawInputMouseType.up),
                WM_MBUTTONDOWN => new RawInputMsgModel.MouseRawArgs(info.pt.X, info.pt.Y, RawInputMsgModel.RawInputMouseBtn.middle, RawInputMsgModel.RawInputMouseType.down),
                WM_MBUTTONUP => new RawInputMsgModel.MouseRawArgs(info.pt.X, info.pt.Y, RawInputMsgModel.RawInputMouseBtn.middle, RawInputMsgModel.RawInputMouseType.up),
                _ => null
            };
            if (args != null)
            {
                try
                {
                    MouseRawMsg?.Invoke(this, args);
                }
                catch (Exception e)
                {
                    Log.Warning(e, "LowLevelMouseHook: handler failed");
                }
            }
        }
        return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
    }
}
