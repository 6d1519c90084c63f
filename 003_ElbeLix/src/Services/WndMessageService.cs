using System.Runtime.InteropServices;
using System.Windows.Forms;
using Common;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// The server process's message window, titled Constants.WallpaperWndMessageService, so other
/// processes (the notification process JalvoRo) can find it and send it text with WM_COPYDATA.
/// Received text is raised as MessageReceived. Send delivers text to another process's window by
/// its title the same way.
/// </summary>
public class WndMessageService
{
    private const int WmCopyData = 0x004A;

    private Thread? _thread;

    private MessageWindow? _window;

    public event Action<string>? MessageReceived;

    /// <summary>
    /// Creates the window on its own STA thread, which then pumps its messages.
    /// </summary>
    public void StartMessageLoop()
    {
        if (_thread != null)
        {
            return;
        }
        _thread = new Thread(() =>
        {
            try
            {
                _window = new MessageWindow(this);
                Application.Run();
            }
            catch (Exception e)
            {
                Log.Error(e, "WndMessageService: message window failed");
            }
        }) { IsBackground = true, Name = nameof(WndMessageService) };
        _thread.SetApartmentState(ApartmentState.STA);
        _thread.Start();
    }

    /// <summary>
    /// Sends <paramref name="text"/> (UTF-16) with WM_COPYDATA to the top-level window titled
    /// <paramref name="windowTitle"/>; false when there is no such window.
    /// </summary>
    public static bool Send(string windowTitle, string text)
    {
        var hwnd = FindWindow(null, windowTitle);
        if (hwnd == IntPtr.Zero)
        {
            return false;
        }
        var data = Marshal.StringToHGlobalUni(text);
        try
        {
            var copyData = new CopyDataStruct
            {
                dwData = IntPtr.Zero,
                cbData = (text.Length + 1) * 2,
                lpData = data
            };
            SendMessage(hwnd, WmCopyData, IntPtr.Zero, ref copyData);
            return true;
        }
        finally
        {
            Marshal.FreeHGlobal(data);
        }
    }

    public static bool WindowExists(string windowTitle)
    {
        return FindWindow(null, windowTitle) != IntPtr.Zero;
    }

    private void OnCopyData(string text)
    {
        Log.Information("WndMessageService received: {Text}", text);
        MessageReceived?.Invoke(text);
    }

    private sealed class MessageWindow : NativeWindow
    {
        private readonly WndMessageService _owner;

        public MessageWindow(WndMessageService owner)
        {
            _owner = owner;
            CreateHandle(new CreateParams { Caption = Common.Constants.WallpaperWndMessageService });
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WmCopyData)
            {
                var copyData = Marshal.PtrToStructure<CopyDataStruct>(m.LParam);
                var text = Marshal.PtrToStringUni(copyData.lpData, copyData.cbData / 2).TrimEnd('\0');
                _owner.OnCopyData(text);
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct CopyDataStruct
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string? lpClassName, string lpWindowName);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref CopyDataStruct lParam);
}
