/*
 * Keeps one StreamJsonRpcClient connection to the wallpaper service over a named pipe and passes
 * the service's three events to the UI thread and the event bus. When a connection attempt returns
 * no service, StartEngineProcess clears out or launches the engine process, waits, and calls
 * StartConnect again, so the two methods recurse until _initRetryTimes runs out. The fields
 * _client, _service, _cancellationTokenSource and the retry counter are shared by every method,
 * and GetClient connects on demand before handing out the proxy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.UI.SingleInstance;
using PrideNo.Events;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using PrideNo.Helpers;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Controls;
using Serilog;
using Windows.System;
using CR = Common.Rpc.Constants;
using CS = Common.Strings;
using UIExtensions = PrideNo.Utils.UIExtensions;

namespace PrideNo.Rpc;

public class WallpaperServiceClient
{
    /// <summary>
    /// Counts the connection attempts left that may trigger an engine restart; it goes back to 3
    /// once a connection attempt ends without another retry.
    /// </summary>
    private int _initRetryTimes = 3;

    private StreamJsonRpcClient<IWallpaperRpcService> _client;
    private IWallpaperRpcService _service;
    private CancellationTokenSource _cancellationTokenSource;

    public async Task StartConnect()
    {
        if (_service == null || _client == null || !_client.IsConnected())
        {
            // Cancels any earlier attempt's token and drops the old client before a new one is
            // built.
            Disconnect();
            _cancellationTokenSource = new CancellationTokenSource();
            _client = new StreamJsonRpcClient<IWallpaperRpcService>();
            _service = await _client.ConnectToAsync(CR.WallpaperServiceNamePipeName, _cancellationTokenSource.Token);
            // With no service and retries left, one is used up and StartEngineProcess will call
            // StartConnect again, so a fully failed start makes at most four connection attempts.
            if (_service == null && _initRetryTimes > 0)
            {
                _initRetryTimes--;
                await StartEngineProcess();
            }
            else
            {
                // This branch also runs when the retries are used up and _service is still null;
                // the counter is then reset without subscribing, so a later call gets three fresh
                // retries.
                if (_service != null)
                {
                    _service.WallpaperChanged += WallpaperChangedHandler;
                    _service.WallpaperError += MainWallpaperErrorHandler;
                    _service.EnginePlayerUpgradeProgressChanged += EnginePlayerUpgradeProgressChangeHandler;
                }

                _initRetryTimes = 3;
            }
        }
    }

    private void EnginePlayerUpgradeProgressChangeHandler(object sender, EnginePlayerUpgradeInformation e)
    {
        // Runs on the UI thread because the event comes from the RPC connection and the handler
        // changes view-model state and opens dialogs.
        ThreadPoolUtils.RunInUiThread(async () =>
        {
            var viewModel = App.GetService<EnginePlayerUpgradeViewModel>();
            if (e.UpgradeStatus == EnginePlayerUpgradeInformation.EnginePlayerUpgradeStatus.Upgrading)
            {
                viewModel.ShowFailed = false;
                viewModel.ShowSuccess = false;
                viewModel.ShowFeedback = false;
                viewModel.SuccessText = CS.Dx;
                viewModel.ShowNormal = true;
                // Shows only 80% of the reported value, truncated to an int: 50 gives 40 and 99
                // gives 79; the progress timer starts only when the report reaches 100.
                viewModel.Progress = (int)(e.ProgressPercentage * 0.8);
                if (e.ProgressPercentage >= 100)
                {
                    viewModel.StartProgressTimer();
                }
            }
            else if (e.UpgradeStatus == EnginePlayerUpgradeInformation.EnginePlayerUpgradeStatus.Failed)
            {
                viewModel.ShowNormal = false;
                viewModel.ShowSuccess = false;
                viewModel.FailedText = e.ErrorMsg.IsNullOrEmpty() ? CS.Pb : e.ErrorMsg;
                viewModel.ShowFeedback = false;
                viewModel.ShowFailed = true;
                viewModel.StopProgressTimer();

                //Defender
                if (e.ErrorType == EnginePlayerUpgradeInformation.EnginePlayerUpgradeError.DefenderSandbox)
                {
                    viewModel.ShowTips = false;
                    var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(CS.PG,
                        CS.Pc, true, CS.AE, true, CS.PF, CS.Pd, 480);
                    if (result == ContentDialogResult.Primary)
                    {
                        // Opens the drive root of the failing path, so an error under D:\a\b opens
                        // D:\.
                        Path.GetPathRoot(e.ErrorPath).OpenFolderInExplorer();
                    }
                    else if (result == ContentDialogResult.Secondary)
                    {
                        OpenHelpPage();
                    }
                }
                else if (e.ErrorType == EnginePlayerUpgradeInformation.EnginePlayerUpgradeError.FileSystemWatcherPermissions)
                {
                    viewModel.ShowTips = false;
                    var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(CS.PJ,
                        CS.Pf, true, CS.AE, true, CS.PK, CS.Pg, 480);

                    if (result == ContentDialogResult.Primary)
                    {
                        // Opens the folder that GetExistingPathLevel returns for the failing path.
                        e.ErrorPath.GetExistingPathLevel().OpenFolderInExplorer();
                    }
                    else if (result == ContentDialogResult.Secondary)
                    {
                        OpenHelpPage();
                    }
                }
                else if (e.ErrorType == EnginePlayerUpgradeInformation.EnginePlayerUpgradeError.Unknown)
                {
                    viewModel.ShowTips = false;
                    var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(CS.Ck,
                        CS.AE, true, CS.Ik, false, null, CS.Cl, 480);

                    if (result == ContentDialogResult.Primary)
                    {
                        OpenHelpPage();
                    }
                }
                else if (e.ErrorType != EnginePlayerUpgradeInformation.EnginePlayerUpgradeError.Canceled)
                {
                    viewModel.ShowFeedback = true;
                }
            }
            else if (e.UpgradeStatus == EnginePlayerUpgradeInformation.EnginePlayerUpgradeStatus.Success)
            {
                viewModel.ShowNormal = false;
                viewModel.ShowFailed = false;
                viewModel.ShowFeedback = false;
                viewModel.ShowSuccess = true;
                viewModel.Progress = 100;
                viewModel.StopProgressTimer();


                // When the pending wallpaper is applied, the success state stays visible for 6
                // seconds before Reset; otherwise the view model resets at once.
                if (viewModel.TryContinueSetWallpaper())
                {
                    await Task.Delay(6000);
                }

                viewModel.Reset();
            }
        });
    }

    private void OpenHelpPage()
    {
        _ = Launcher.LaunchUriAsync(new Uri(CS.PE));
    }

    private async Task StartEngineProcess()
    {
        var processes = Process.GetProcessesByName(CR.EngineProcessName);
        // Launches the engine with the kill-group arguments when no engine process exists or the
        // single-instance check fails.
        if (processes.Length == 0 || !SingleInstance.CheckExistInstance(CR.EngineFileExistSingleKey))
        {
            Log.Information(CS.AC);
            await KillEngineProcessGroup();
        }
        else
        {
            try
            {
                bool existElectron = false;
                // Stops at the first process in Running state; any non-running process before it
                // is killed, and a failed kill is only logged.
                foreach (var process in processes)
                {
                    if (ProcessHelper.GetProcessStatus(process) == ProcessHelper.ProcessStatus.Running)
                    {
                        existElectron = true;
                        break;
                    }

                    try
                    {
                        process.Kill();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, CR.EngineProcessKillGroupArgs);
                    }
                }

                // Only when no process was running is the engine launched with the kill-group
                // arguments.
                if (!existElectron)
                {
                    await KillEngineProcessGroup();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, CS.AD);
            }
        }

        // Waits 8 seconds for the engine to start its pipe, then reconnects if still disconnected;
        // this closes the StartConnect recursion.
        await Task.Delay(8000);
        if (_service == null || _client == null || !_client.IsConnected())
        {
            await StartConnect();
        }
    }

    private async Task KillEngineProcessGroup()
    {
        try
        {
            // Builds the path
            // CurrentPath/CS.AB/EngineProcessName/EngineProcessNameWithExtensionName.
            var fileName = Path.Combine(DirectoryHelper.CurrentPath(), CS.AB, CR.EngineProcessName,
                CR.EngineProcessNameWithExtensionName);
            var info = new ProcessStartInfo
            {
                FileName = fileName,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(fileName),
                Arguments = Common.Rpc.Constants.EngineProcessKillGroupArgs,
            };
            var engineProcess = new Process
            {
                EnableRaisingEvents = true,
                StartInfo = info
            };
            engineProcess.Start();
            engineProcess.Refresh();

            // WaitForInputIdle(-1) waits with no timeout; the token check afterwards lets a
            // Disconnect cancel the loop, and the catch block logs and swallows the cancellation
            // along with every other failure.
            while (!engineProcess.WaitForInputIdle(-1))
            {
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }
        }
        catch (Exception e)
        {
            Log.Error(e, CS.AA);
        }
    }

    /// <summary>
    /// Checks only the client, not whether a service proxy was obtained.
    /// </summary>
    public bool IsConnected()
    {
        return _client != null && _client.IsConnected();
    }

    /// <summary>
    /// Can return null when every connection attempt and engine restart failed.
    /// </summary>
    public async Task<IWallpaperRpcService> GetClient()
    {
        if (_service == null || _client == null || !_client.IsConnected())
        {
            await StartConnect();
        }

        return _service;
    }

    /// <summary>
    /// Leaves the fields and event subscriptions in place; StartConnect replaces the client and
    /// token source on the next attempt.
    /// </summary>
    public void Disconnect()
    {
        if (_cancellationTokenSource != null)
        {
            _cancellationTokenSource.Cancel();
        }

        if (_client != null)
        {
            _client.Disconnect();
        }
    }

    private void WallpaperChangedHandler(object d, List<ApplyedInformation> e)
    {
        var eventBus = App.GetService<EventBusService>();
        var wallpaperChangedEvent = new WallpaperChangedEvent();
        // Copying into a HashSet merges entries that compare equal, so each one is sent only once.
        wallpaperChangedEvent.Ids = new HashSet<ApplyedInformation>(e);
        eventBus.PostEvent(wallpaperChangedEvent, false);
    }

    private void MainWallpaperErrorHandler(object sender, ApplyWallpaperError e)
    {
        ThreadPoolUtils.RunInUiThread(() =>
        {
            ToastsHelper.ShowMainError(e.Message);
        });
    }
}
