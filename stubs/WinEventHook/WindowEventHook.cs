// Stand-in for the WinEventHook package (not served on NuGet): the members 010_WallpaperRender
// calls, over user32 SetWinEventHook/UnhookWinEvent. Windows only.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace WinEventHook
{
    public enum WindowEvent : uint
    {
        EVENT_OBJECT_CREATE = 0x8000,
        EVENT_OBJECT_DESTROY = 0x8001,
    }

    public class WinEventHookEventArgs : EventArgs
    {
        public WinEventHookEventArgs(IntPtr windowHandle, WindowEvent eventType)
        {
            WindowHandle = windowHandle;
            EventType = eventType;
        }

        public IntPtr WindowHandle { get; }

        public WindowEvent EventType { get; }
    }

    /// <summary>
    /// Receives the given window events of one thread. The hook lives on its own thread, which
    /// runs the message loop that out-of-context hooks need.
    /// </summary>
    public sealed class WindowEventHook : IDisposable
    {
        private const uint WINEVENT_OUTOFCONTEXT = 0;
        private const uint WM_QUIT = 0x0012;

        private delegate void WinEventProc(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint eventThread, uint eventTime);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr module, WinEventProc callback, uint processId, uint threadId, uint flags);

        [DllImport("user32.dll")]
        private static extern bool UnhookWinEvent(IntPtr hook);

        [DllImport("user32.dll")]
        private static extern int GetMessage(out MSG msg, IntPtr hwnd, uint filterMin, uint filterMax);

        [DllImport("user32.dll")]
        private static extern bool PostThreadMessage(uint threadId, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr hwnd;
            public uint message;
            public IntPtr wParam;
            public IntPtr lParam;
            public uint time;
            public int ptX;
            public int ptY;
        }

        private readonly WindowEvent _eventMin;
        private readonly WindowEvent _eventMax;
        private readonly WinEventProc _callback;
        private Thread _thread;
        private uint _loopThreadId;

        public event EventHandler<WinEventHookEventArgs> EventReceived;

        public WindowEventHook(WindowEvent eventMin) : this(eventMin, eventMin)
        {
        }

        public WindowEventHook(WindowEvent eventMin, WindowEvent eventMax)
        {
            _eventMin = eventMin;
            _eventMax = eventMax;
            _callback = OnWinEvent;
        }

        public void HookToThread(uint threadId)
        {
            if (_thread != null)
            {
                return;
            }

            using var started = new ManualResetEventSlim();
            _thread = new Thread(() =>
            {
                _loopThreadId = GetCurrentThreadId();
                IntPtr hook = SetWinEventHook((uint)_eventMin, (uint)_eventMax, IntPtr.Zero, _callback, 0, threadId, WINEVENT_OUTOFCONTEXT);
                started.Set();
                while (GetMessage(out _, IntPtr.Zero, 0, 0) > 0)
                {
                }
                if (hook != IntPtr.Zero)
                {
                    UnhookWinEvent(hook);
                }
            }) { IsBackground = true, Name = "WindowEventHook" };
            _thread.Start();
            started.Wait();
        }

        private void OnWinEvent(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint eventThread, uint eventTime)
        {
            EventReceived?.Invoke(this, new WinEventHookEventArgs(hwnd, (WindowEvent)eventType));
        }

        public void Dispose()
        {
            if (_thread != null && _loopThreadId != 0)
            {
                PostThreadMessage(_loopThreadId, WM_QUIT, IntPtr.Zero, IntPtr.Zero);
            }
            _thread = null;
        }
    }
}
