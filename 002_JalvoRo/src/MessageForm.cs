using System.Runtime.InteropServices;
using Common;
using Serilog;

namespace JalvoRo
{
    /// <summary>
    /// The program's main window. It is never shown: it is a window titled
    /// Constants.NotificationWndMessageService that the server process finds by that name and sends
    /// a notification with WM_COPYDATA. The data is UTF-16 text holding title, subtitle, tag and
    /// image path, one per line. Each notification opens an HNotificationForm, and the word the card
    /// reports ("click", "close" or "setting") goes back the same way to the server's window,
    /// Constants.WallpaperWndMessageService.
    /// </summary>
    public class MessageForm : Form
    {
        private const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        public MessageForm()
        {
            // The art is loaded by paths relative to the working directory; the server starts this
            // program from its own folder, and this keeps that true when it is started from elsewhere.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Text = Constants.NotificationWndMessageService;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(1, 1);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Application.Run shows the window; it is hidden again at once, since only its handle
            // is needed for the server to find and message it.
            BeginInvoke(new Action(Hide));
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_COPYDATA)
            {
                COPYDATASTRUCT data = (COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(COPYDATASTRUCT));
                string text = Marshal.PtrToStringUni(data.lpData, data.cbData / 2);
                string[] fields = text.Split('\n');
                ShowNotification(Field(fields, 0), Field(fields, 1), Field(fields, 2), Field(fields, 3));
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }

        private static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : "";
        }

        private void ShowNotification(string title, string subtitle, string tag, string image)
        {
            Log.Information("notification {title} {subtitle} {tag} {image}", title, subtitle, tag, image);
            var notification = new HNotificationForm(title, subtitle, tag, image);
            notification.Action += (sender, action) => SendAction(action);
            notification.Show();
        }

        private void SendAction(string action)
        {
            Log.Information("notification action {action}", action);
            try
            {
                IntPtr server = FindWindow(null, Constants.WallpaperWndMessageService);
                if (server == IntPtr.Zero)
                {
                    Log.Warning("{window} not found, action {action} not sent", Constants.WallpaperWndMessageService, action);
                    return;
                }

                IntPtr text = Marshal.StringToHGlobalUni(action);
                try
                {
                    var data = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = action.Length * 2, lpData = text };
                    SendMessage(server, WM_COPYDATA, Handle, ref data);
                }
                finally
                {
                    Marshal.FreeHGlobal(text);
                }
            }
            catch (DllNotFoundException ex)
            {
                // No Win32 window manager (Mono on Linux): there is no server window to reach.
                Log.Warning("action {action} not sent: {message}", action, ex.Message);
            }
        }
    }
}
