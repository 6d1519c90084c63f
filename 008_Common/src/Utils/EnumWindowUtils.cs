using System.Runtime.InteropServices;
using System.Text;

namespace Common.Utils;

/// <summary>
/// A top-level window of the engine player.
/// </summary>
public class WallpaperWindow
{
    public IntPtr Handle { get; set; }
    public string Title { get; set; } = string.Empty;
    public int ProcessId { get; set; }
    public long CreateTime { get; set; }
}

/// <summary>
/// Finds the engine player's windows among the top-level windows (user32 EnumWindows).
/// </summary>
public static class EnumWindowUtils
{
    private const string EnginePlayerProcessName = "ElbeLixEnginePlayer";

    private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

    /// <summary>Windows of the engine player process that have a title.</summary>
    public static IEnumerable<WallpaperWindow> FindWallpaperWindows()
    {
        return Enumerate(w => w.Title.Length > 0 && IsEnginePlayer(w.ProcessId));
    }

    /// <summary>Windows of the given class.</summary>
    public static List<WallpaperWindow> FindMirrorWindows(string className)
    {
        return Enumerate(null, className);
    }

    private static List<WallpaperWindow> Enumerate(Func<WallpaperWindow, bool>? filter, string? className = null)
    {
        var list = new List<WallpaperWindow>();
        EnumWindows((hWnd, _) =>
        {
            if (className != null)
            {
                var cls = new StringBuilder(256);
                GetClassName(hWnd, cls, cls.Capacity);
                if (cls.ToString() != className) return true;
            }

            var title = new StringBuilder(512);
            GetWindowText(hWnd, title, title.Capacity);
            GetWindowThreadProcessId(hWnd, out var pid);
            var window = new WallpaperWindow { Handle = hWnd, Title = title.ToString(), ProcessId = pid, CreateTime = StartTime(pid) };
            if (filter == null || filter(window)) list.Add(window);
            return true;
        }, IntPtr.Zero);
        return list;
    }

    private static bool IsEnginePlayer(int pid)
    {
        try
        {
            using var process = System.Diagnostics.Process.GetProcessById(pid);
            return process.ProcessName == EnginePlayerProcessName;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    private static long StartTime(int pid)
    {
        try
        {
            using var process = System.Diagnostics.Process.GetProcessById(pid);
            return process.StartTime.Ticks;
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
