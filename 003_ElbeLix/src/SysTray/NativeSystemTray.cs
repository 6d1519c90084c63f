using System.Windows.Forms;
using Serilog;

namespace win32render;

/// <summary>
/// The server process's tray icon and its menu (open the window, wallpapers, share, settings, mute,
/// widget, desktop icons, game login, exit). The icon lives on its own STA thread with its own
/// message loop; each menu click raises its event on that thread. Menu texts come from the hidden
/// table (placeholders here); the icon is the process's own.
/// </summary>
public sealed class NativeSystemTray : IDisposable
{
    private Thread? _thread;

    private NotifyIcon? _icon;

    private ApplicationContext? _context;

    private ToolStripMenuItem? _muteItem;

    private bool _silent;

    /// <summary>
    /// The check mark of the mute entry: whether all wallpapers are muted.
    /// </summary>
    public bool Silent
    {
        get => _silent;
        set
        {
            _silent = value;
            var item = _muteItem;
            if (item?.Owner != null && item.Owner.IsHandleCreated)
            {
                item.Owner.BeginInvoke(() => item.Checked = value);
            }
        }
    }

    public event EventHandler? WindowEntry;
    public event EventHandler? WallpaperEntry;
    public event EventHandler? ShareWallpaperEntry;
    public event EventHandler? SettingsEntry;
    public event EventHandler? MuteEntry;
    public event EventHandler? ToggleWidgetEntry;
    public event EventHandler? ToggleDesktopEntry;
    public event EventHandler? ExitEntry;

    /// <summary>
    /// A game of the game-login submenu was clicked; the argument is its account name.
    /// </summary>
    public event Action<string>? GameLoginSubItemClicked;

    /// <summary>
    /// Creates the icon and menu on a background STA thread and runs its message loop there.
    /// </summary>
    public void CreateTryInBackground()
    {
        if (_thread != null)
        {
            return;
        }
        _thread = new Thread(() =>
        {
            try
            {
                var menu = new ContextMenuStrip();
                menu.Items.Add(Text("WindowEntry"), null, (s, e) => WindowEntry?.Invoke(this, EventArgs.Empty));
                menu.Items.Add(Text("WallpaperEntry"), null, (s, e) => WallpaperEntry?.Invoke(this, EventArgs.Empty));
                menu.Items.Add(Text("ShareWallpaperEntry"), null, (s, e) => ShareWallpaperEntry?.Invoke(this, EventArgs.Empty));
                var gameLogin = new ToolStripMenuItem(Text("GameLogin"));
                var account = wr.agv.Gy();
                gameLogin.DropDownItems.Add(account, null, (s, e) => GameLoginSubItemClicked?.Invoke(account));
                menu.Items.Add(gameLogin);
                menu.Items.Add(Text("SettingsEntry"), null, (s, e) => SettingsEntry?.Invoke(this, EventArgs.Empty));
                _muteItem = new ToolStripMenuItem(Text("MuteEntry"), null, (s, e) => MuteEntry?.Invoke(this, EventArgs.Empty)) { Checked = _silent };
                menu.Items.Add(_muteItem);
                // A mute set while the menu was closed (or before it first opened) shows when it opens.
                menu.Opening += (s, e) => _muteItem.Checked = _silent;
                menu.Items.Add(Text("ToggleWidgetEntry"), null, (s, e) => ToggleWidgetEntry?.Invoke(this, EventArgs.Empty));
                menu.Items.Add(Text("ToggleDesktopEntry"), null, (s, e) => ToggleDesktopEntry?.Invoke(this, EventArgs.Empty));
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(Text("ExitEntry"), null, (s, e) => ExitEntry?.Invoke(this, EventArgs.Empty));

                _icon = new NotifyIcon
                {
                    Icon = System.Drawing.Icon.ExtractAssociatedIcon(Environment.ProcessPath ?? Application.ExecutablePath),
                    Text = Common.Constants.ServerProcessName,
                    ContextMenuStrip = menu,
                    Visible = true
                };
                _icon.MouseClick += (s, e) =>
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        WindowEntry?.Invoke(this, EventArgs.Empty);
                    }
                };
                _context = new ApplicationContext();
                Application.Run(_context);
            }
            catch (Exception e)
            {
                Log.Error(e, "Tray icon failed");
            }
        }) { IsBackground = true, Name = nameof(NativeSystemTray) };
        _thread.SetApartmentState(ApartmentState.STA);
        _thread.Start();
    }

    /// <summary>
    /// A menu text: hidden, so a placeholder made from the entry's name.
    /// </summary>
    private static string Text(string entry) => "NativeSystemTray." + entry;

    public void Dispose()
    {
        var icon = _icon;
        if (icon == null)
        {
            return;
        }
        try
        {
            icon.ContextMenuStrip?.BeginInvoke(() =>
            {
                icon.Visible = false;
                icon.Dispose();
                _context?.ExitThread();
            });
        }
        catch (Exception e)
        {
            Log.Warning(e, "Tray icon dispose failed");
        }
        _icon = null;
    }
}
