using System;
using System.Diagnostics;
using System.Linq;
using PrideNo.Rpc;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// Watches the wallpaper process: once it is found, its exit is logged and the wallpaper service
/// client reconnects (which starts the process again when it is gone). Watching the same process
/// twice is avoided.
/// </summary>
public class ProcessMonitorService
{
    private Process? _wallpaperProcess;

    public void InitWallpaperProcess()
    {
        try
        {
            var process = Process.GetProcessesByName(Common.Rpc.Constants.EngineProcessName).FirstOrDefault();
            if (process == null)
            {
                Log.Information("[ProcessMonitor] wallpaper process not running");
                return;
            }
            if (_wallpaperProcess != null && !_wallpaperProcess.HasExited && _wallpaperProcess.Id == process.Id)
                return;

            _wallpaperProcess = process;
            process.EnableRaisingEvents = true;
            process.Exited += OnWallpaperProcessExited;
            Log.Information("[ProcessMonitor] watching wallpaper process {0}", process.Id);
        }
        catch (Exception e)
        {
            Log.Error(e, "[ProcessMonitor] watch wallpaper process failed");
        }
    }

    private void OnWallpaperProcessExited(object? sender, EventArgs e)
    {
        Log.Warning("[ProcessMonitor] wallpaper process exited");
        _wallpaperProcess = null;
        _ = App.GetService<WallpaperServiceClient>().StartConnect();
    }
}
