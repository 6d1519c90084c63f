using System.Runtime.InteropServices;
using Serilog;
using WallpaperRender.Models;
using static WallpaperRender.MsgWindows.MessageWindowNative;

namespace WallpaperRender.MsgWindows;

/// <summary>
/// A message-only window that receives WM_INPUT for the mouse and the keyboard even while it is
/// not foreground, and reports them with the cursor's screen position.
/// </summary>
public class RawInputMsgWindow
{
    private readonly WndProc _wndProc;
    private Thread _thread;
    private IntPtr _hwnd;
    private IntPtr _desktopKeyboardWindow;

    public event EventHandler<RawInputMsgModel.MouseRawArgs> MouseRawMsg;
    public event EventHandler<RawInputMsgModel.KeyboardArgs> KeyboardRawMsg;

    public RawInputMsgWindow()
    {
        _wndProc = OnWndProc;
    }

    public IntPtr GetWindowHandle() => _hwnd;

    public Task StartMessageLoopAsync()
    {
        if (_thread != null)
        {
            return Task.CompletedTask;
        }

        var started = new TaskCompletionSource();
        _thread = new Thread(() =>
        {
            _hwnd = CreateMessageWindow("WallpaperRender.RawInputMsgWindow", _wndProc);
            if (_hwnd == IntPtr.Zero || !Register(_hwnd))
            {
                Log.Warning("RawInputMsgWindow: raw input not registered");
                started.TrySetResult();
                return;
            }
            started.TrySetResult();
            RunMessageLoop();
        }) { IsBackground = true, Name = nameof(RawInputMsgWindow) };
        _thread.Start();
        return started.Task;
    }

    /// <summary>
    /// Keeps the desktop window whose keys are reported; false when it is no window any more.
    /// </summary>
    public bool TryRebindDesktopKeyboardHook(IntPtr desktopWindow)
    {
        if (desktopWindow == IntPtr.Zero || !IsWindow(desktopWindow))
        {
            return false;
        }
        _desktopKeyboardWindow = desktopWindow;
        return true;
    }

    private static bool Register(IntPtr hwnd)
    {
        var devices = new[]
        {
            new RAWINPUTDEVICE { usUsagePage = 0x01, usUsage = 0x02, dwFlags = RIDEV_INPUTSINK, hwndTarget = hwnd },
            new RAWINPUTDEVICE { usUsagePage = 0x01, usUsage = 0x06, dwFlags = RIDEV_INPUTSINK, hwndTarget = hwnd },
        };
        return RegisterRawInputDevices(devices, (uint)devices.Length, (uint)Marshal.SizeOf<RAWINPUTDEVICE>());
    }

    private IntPtr OnWndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        if (msg == WM_INPUT)
        {
            try
            {
                HandleRawInput(lParam);
            }
            catch (Exception e)
            {
                Log.Warning(e, "RawInputMsgWindow: WM_INPUT handling failed");
            }
        }
        return DefWindowProc(hWnd, msg, wParam, lParam);
    }

    private void HandleRawInput(IntPtr rawInput)
    {
        uint headerSize = (uint)Marshal.SizeOf<RAWINPUTHEADER>();
        uint size = 0;
        GetRawInputData(rawInput, RID_INPUT, IntPtr.Zero, ref size, headerSize);
        if (size == 0)
        {
            return;
        }

        IntPtr buffer = Marshal.AllocHGlobal((int)size);
        try
        {
            if (GetRawInputData(rawInput, RID_INPUT, buffer, ref size, headerSize) != size)
            {
                return;
            }
            var header = Marshal.PtrToStructure<RAWINPUTHEADER>(buffer);
            IntPtr data = buffer + (int)headerSize;
            if (header.dwType == RIM_TYPEMOUSE)
            {
                var mouse = Marshal.PtrToStructure<RAWMOUSE>(data);
                HandleMouse(mouse);
            }
            else if (header.dwType == RIM_TYPEKEYBOARD)
            {
                var keyboard = Marshal.PtrToStructure<RAWKEYBOARD>(data);
                // lParam of a key message: repeat count 1, scan code, extended flag, and the
                // previous-state and transition bits for a key release.
                long lParam = 1 | ((long)keyboard.MakeCode << 16);
                if ((keyboard.Flags & RI_KEY_E0) != 0) lParam |= 1L << 24;
                if ((keyboard.Flags & RI_KEY_BREAK) != 0) lParam |= (1L << 30) | (1L << 31);
                KeyboardRawMsg?.Invoke(this, new RawInputMsgModel.KeyboardArgs(keyboard.Message, keyboard.VKey, (nint)lParam));
            }
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    private void HandleMouse(RAWMOUSE mouse)
    {
        if (!GetCursorPos(out var pos))
        {
            return;
        }

        ushort flags = mouse.usButtonFlags;
        void Raise(RawInputMsgModel.RawInputMouseBtn button, RawInputMsgModel.RawInputMouseType type) =>
            MouseRawMsg?.Invoke(this, new RawInputMsgModel.MouseRawArgs(pos.X, pos.Y, button, type));

        if ((flags & RI_MOUSE_LEFT_BUTTON_DOWN) != 0) Raise(RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.down);
        if ((flags & RI_MOUSE_LEFT_BUTTON_UP) != 0) Raise(RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.up);
        if ((flags & RI_MOUSE_RIGHT_BUTTON_DOWN) != 0) Raise(RawInputMsgModel.RawInputMouseBtn.right, RawInputMsgModel.RawInputMouseType.down);
        if ((flags & RI_MOUSE_RIGHT_BUTTON_UP) != 0) Raise(RawInputMsgModel.RawInputMouseBtn.right, RawInputMsgModel.RawInputMouseType.up);
        if ((flags & RI_MOUSE_MIDDLE_BUTTON_DOWN) != 0) Raise(RawInputMsgModel.RawInputMouseBtn.middle, RawInputMsgModel.RawInputMouseType.down);
        if ((flags & RI_MOUSE_MIDDLE_BUTTON_UP) != 0) Raise(RawInputMsgModel.RawInputMouseBtn.middle, RawInputMsgModel.RawInputMouseType.up);
        if (mouse.lLastX != 0 || mouse.lLastY != 0) Raise(RawInputMsgModel.RawInputMouseBtn.left, RawInputMsgModel.RawInputMouseType.move);
    }
}
