using System.Diagnostics;
using Serilog;

namespace Common.Helpers;

public static class ProcessHelper
{
    public enum ProcessStatus
    {
        Exited,
        NotResponding,
        /// <summary>
        /// Running, with no main window whose responsiveness could be checked.
        /// </summary>
        Running,
        /// <summary>
        /// Running, and its main window responds.
        /// </summary>
        Alive,
    }

    public static ProcessStatus GetProcessStatus(this Process process)
    {
        try
        {
            process.Refresh();
            if (process.HasExited)
            {
                return ProcessStatus.Exited;
            }
            if (process.MainWindowHandle == IntPtr.Zero)
            {
                return ProcessStatus.Running;
            }
            return process.Responding ? ProcessStatus.Alive : ProcessStatus.NotResponding;
        }
        catch (Exception)
        {
            // Gone or not readable.
            return ProcessStatus.Exited;
        }
    }

    /// <summary>
    /// Kills every process with the given name (".exe" optional); failures are logged.
    /// </summary>
    public static void CloseProcess(string processName)
    {
        foreach (var process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName)))
        {
            try
            {
                process.Kill();
            }
            catch (Exception e)
            {
                Log.Warning(e, "CloseProcess {Name} failed", processName);
            }
            finally
            {
                process.Dispose();
            }
        }
    }

    /// <summary>
    /// Whether a process with the given name (".exe" optional) is running.
    /// </summary>
    public static bool ProcessExists(string processName)
    {
        var processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName));
        foreach (var process in processes)
        {
            process.Dispose();
        }
        return processes.Length > 0;
    }

    /// <summary>
    /// Whether Tencent's desktop (DeskGo) is running: it holds Constants.TencentDesktopCheckMutex.
    /// </summary>
    public static bool ChecKTencentDesktopGo()
    {
        if (!Mutex.TryOpenExisting(Constants.TencentDesktopCheckMutex, out var mutex))
        {
            return false;
        }
        mutex.Dispose();
        return true;
    }

    /// <summary>
    /// Starts the program with the arguments in its own folder; the new process id, or -1 when it
    /// could not be started.
    /// </summary>
    public static int LaunchProcess(string path, string args)
    {
        try
        {
            using var process = Process.Start(new ProcessStartInfo(path, args ?? string.Empty)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(path) ?? string.Empty,
            });
            return process?.Id ?? -1;
        }
        catch (Exception e)
        {
            Log.Error(e, "LaunchProcess {Path} failed", path);
            return -1;
        }
    }
}
