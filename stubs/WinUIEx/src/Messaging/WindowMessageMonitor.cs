// Stand-in for the "WinUIEx" package (not served by NuGet here): only the members the client calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;

namespace WinUIEx.Messaging
{
    /// <summary>
    /// Raises <see cref="WindowMessageReceived"/> for each message sent to a window, through a
    /// comctl32 window subclass. The monitor stays alive until it is disposed.
    /// </summary>
    public sealed class WindowMessageMonitor : IDisposable
    {
        private static readonly HashSet<WindowMessageMonitor> Live = new();
        private readonly IntPtr _hwnd;
        private readonly SubclassProc _proc;
        private readonly UIntPtr _id;

        public event EventHandler<WindowMessageEventArgs> WindowMessageReceived;

        public WindowMessageMonitor(Window window)
        {
            _hwnd = WinRT.Interop.WindowNative.GetWindowHandle(window);
            _proc = OnMessage;
            lock (Live)
            {
                Live.Add(this);
                _id = (UIntPtr)(uint)Live.Count;
            }
            SetWindowSubclass(_hwnd, _proc, _id, IntPtr.Zero);
        }

        private IntPtr OnMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, UIntPtr id, IntPtr data)
        {
            var handler = WindowMessageReceived;
            if (handler != null)
            {
                var args = new WindowMessageEventArgs(new Message(hwnd, msg, wParam, lParam));
                handler(this, args);
                if (args.Handled) return args.Result;
            }
            return DefSubclassProc(hwnd, msg, wParam, lParam);
        }

        public void Dispose()
        {
            RemoveWindowSubclass(_hwnd, _proc, _id);
            lock (Live) Live.Remove(this);
        }

        private delegate IntPtr SubclassProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam, UIntPtr id, IntPtr data);

        [DllImport("comctl32.dll")]
        private static extern bool SetWindowSubclass(IntPtr hwnd, SubclassProc proc, UIntPtr id, IntPtr data);

        [DllImport("comctl32.dll")]
        private static extern bool RemoveWindowSubclass(IntPtr hwnd, SubclassProc proc, UIntPtr id);

        [DllImport("comctl32.dll")]
        private static extern IntPtr DefSubclassProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
    }

    public sealed class WindowMessageEventArgs : EventArgs
    {
        internal WindowMessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; }
        /// <summary>Set to true to answer the message with <see cref="Result"/> instead of passing it on.</summary>
        public bool Handled { get; set; }
        public IntPtr Result { get; set; }
    }

    public readonly struct Message
    {
        internal Message(IntPtr hwnd, uint messageId, IntPtr wParam, IntPtr lParam)
        {
            Hwnd = hwnd;
            MessageId = messageId;
            WParam = wParam;
            LParam = lParam;
        }

        public IntPtr Hwnd { get; }
        public uint MessageId { get; }
        public IntPtr WParam { get; }
        public IntPtr LParam { get; }
    }
}
