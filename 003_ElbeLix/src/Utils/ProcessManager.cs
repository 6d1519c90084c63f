/*
 * Keeps the UI executable running alongside this process. It finds UI processes by name and treats
 * the UI as absent when none exist or the UI single-instance key reports no instance. It kills
 * processes whose status is not Alive and starts a fresh UI from the app directory when needed.
 * LaunchUIProcess first runs CheckUIStatus, which reuses IsUIProcessAlive and, when no live UI is
 * found and the stored restart count is above zero, asks the upgrade service for a forced upgrade.
 * Launched processes are kept in a list, and a shared cancellation source lets ExitProcess stop a
 * pending launch wait and kill both tracked and name-matched UI processes.
 */
using static Common.Constants;
using Common.Helpers;
using Common.Models;
using Common.UI.SingleInstance;
using ElbeLix.Services;
using Serilog;
using System.Diagnostics;
using System.IO;

namespace ElbeLix.Utils
{
    /// <summary>
    /// 进程管理:负责应用进程管理，cef主进程在，启动UI进程，否则cef进程退出；cef进程退出，UI进程也一起退出
    /// </summary>
    public class ProcessManager
    {
        /// <summary>
        /// 检查UI进程是否存活
        /// </summary>
        public async Task<bool> CheckUIProcessAlive(AppArgs appArgs = null)
        {
            var processes = Process.GetProcessesByName(AppConst.App_UI);
            // The UI counts as present only when both hold: a process with the UI name exists and
            // the single-instance key is claimed. If either is missing, it goes straight to a
            // launch with appArgs converted to command-line text.
            if (processes.Length == 0 || SingleInstance.CheckExistInstance(AppConst.SingleInstanceKeyUi) == false)
            {
                Log.Information(WallpaperAppLogConst.ProcessIsNotAlive);
                return await LaunchUIProcess(AppArgs.ToCommandLineArgs(appArgs));
            }

            try
            {
                bool isAlive = false;
                // Stops at the first Alive process; processes before it that are not Alive are
                // killed, while those after it are not examined. Example: statuses [hung, Alive,
                // hung] kill only the first.
                foreach (var process in processes)
                {
                    if (process.GetProcessStatus() == ProcessHelper.ProcessStatus.Alive)
                    {
                        isAlive = true;
                        break;
                    }

                    try
                    {
                        //杀死卡死进程
                        process.Kill();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, WallpaperAppLogConst.ProcessKillFailedOnUnResponse);
                    }
                }

                // isAlive is false here only when every process was not Alive, so each one had a
                // kill attempted before a new UI is launched.
                if (isAlive)
                    return isAlive;

                //杀死卡死进程，启动UI
                return await LaunchUIProcess(AppArgs.ToCommandLineArgs(appArgs));
            }
            catch (Exception e)
            {
                Log.Error(e, WallpaperAppLogConst.CheckUIProcessAliveFailed);
            }

            // A failure during the check is treated as alive, so no launch is attempted.
            return true;
        }

        /// <summary>
        /// 检查UI进程是否存活
        /// </summary>
        public async Task<bool> IsUIProcessAlive()
        {
            var processes = Process.GetProcessesByName(AppConst.App_UI);
            // Same test as CheckUIProcessAlive, but it reports false instead of launching. It
            // still kills non-Alive processes it walks past, so calling it has side effects.
            if (processes.Length == 0 || SingleInstance.CheckExistInstance(AppConst.SingleInstanceKeyUi) == false)
            {
                Log.Information(WallpaperAppLogConst.ProcessIsNotAlive);
                return false;
            }

            try
            {
                bool isAlive = false;
                foreach (var process in processes)
                {
                    if (process.GetProcessStatus() == ProcessHelper.ProcessStatus.Alive)
                    {
                        isAlive = true;
                        break;
                    }

                    try
                    {
                        //杀死卡死进程
                        process.Kill();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, WallpaperAppLogConst.ProcessKillFailedOnUnResponse);
                    }
                }

                return isAlive;
            }
            catch (Exception e)
            {
                Log.Error(e, WallpaperAppLogConst.IsUIProcessAliveFailed);
            }
            // Errors count as alive here too.
            return true;
        }

        public Process GetUIProcess()
        {
            try
            {
                var processes = Process.GetProcessesByName(AppConst.App_UI);
                if (processes.Length == 0)
                {
                    Log.Information(WallpaperAppLogConst.ProcessIsNotAlive);
                    return null;
                }

                // With several UI processes, this returns the first one the system enumerates,
                // with no status check.
                return processes[0];
            }
            catch (Exception e)
            {
                Log.Error(e, WallpaperAppLogConst.CheckProcessStatusFailed);
            }
            return null;
        }

        /// <summary>
        /// Shared by every launch and cancelled by ExitProcess; nothing in this class replaces it,
        /// so once cancelled it stays cancelled.
        /// </summary>
        private CancellationTokenSource _launchUIProcessTaskCancellationToken = new CancellationTokenSource();

        /// <summary>
        /// Holds the processes started by LaunchUIProcess. Entries are only added, never removed,
        /// so ExitProcess may call Kill on ones that have already exited.
        /// </summary>
        private List<Process> _UIProcesses = new List<Process>();

        /// <summary>
        /// 启动UI进程
        /// </summary>
        public async Task<bool> LaunchUIProcess(string args)
        {
            try
            {
                //检查一遍旧的进程
                CheckUIStatus();

                //启动UI进程
                var filePath = Path.Combine(DirectoryHelper.CurrentPath(), AppConst.AppDirectory, AppConst.App_UI, AppConst.App_UI_Exe);
                // UseShellExecute false starts the exe directly with the given Arguments. The
                // working directory is the exe's own folder, so relative paths inside the UI
                // resolve there.
                var startInfo = new ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(filePath),
                    Arguments = args
                };
                var processs = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo = startInfo,
                };
                processs.Start();
                processs.Refresh();

                // WaitForInputIdle with -1 blocks until the UI's message loop is idle. The
                // cancellation check runs between waits, and a cancellation throws into the catch
                // below, so the method returns false.
                while (!processs.WaitForInputIdle(-1))
                {
                    _launchUIProcessTaskCancellationToken.Token.ThrowIfCancellationRequested();
                }

                // Only processes that reached input idle are tracked for ExitProcess.
                _UIProcesses.Add(processs);

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, WallpaperAppLogConst.StartWindowsMainProcessFailed);
            }
            return false;
        }

        /// <summary>
        /// 退出main进程，杀死所有进程
        /// </summary>
        public void ExitProcess()
        {
            try
            {
                // Cancelling first lets a launch still looping on the idle wait stop at its next
                // check.
                _launchUIProcessTaskCancellationToken?.Cancel();
                foreach (Process process in _UIProcesses)
                {
                    process.Kill();
                }

                // The name lookup also catches UI processes this instance did not start. Any Kill
                // that throws ends all remaining kills, and the error is logged once.
                var processes = Process.GetProcessesByName(AppConst.App_UI);
                if (processes.Length != 0)
                {
                    foreach (var process in processes)
                    {
                        process.Kill();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, WallpaperAppLogConst.StartWindowsKillProcessFailed);
            }
        }

        private async Task CheckUIStatus()
        {
            try
            {
                // IsUIProcessAlive also kills hung UI processes, which clears a frozen instance
                // before the new launch.
                if (await IsUIProcessAlive())
                {
                    Log.Information(WallpaperAppLogConst.ProcessStatusIsAlive);
                }
                else
                {
                    Log.Information(WallpaperAppLogConst.NotFoundIpFailed);
                    var settings = App.GetService<LogicSettingService>();

                    // The restart count defaults to 0 when unset; any value above 0, for example
                    // 1, triggers the forced-upgrade check.
                    var restartCount = settings.GetInt(SystemSettingConst.Client_Status.ClientStatusClassName, SystemSettingConst.Client_Status.ProcessRestartCount, 0);
                    if (restartCount > 0)
                    {
                        Log.Information(WallpaperAppLogConst.ErrorProcessRestartCountTooMuch);

                        App.GetService<UpgradeService>().CheckForceUpgrade();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, WallpaperAppLogConst.CheckUIStatusFailed);
            }
        }
    }
}
