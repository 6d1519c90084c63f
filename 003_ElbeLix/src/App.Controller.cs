using Common.Models;
using ElbeLix.Services.DisplayDriver;

namespace ElbeLix;

/// <summary>
/// The App's link to the BackgroundController: one controller per process, started with Initialize
/// then Launch, given later launches through HandleSecondLaunch, and shut down with Shutdown then
/// FinishShutdown.
/// </summary>
public partial class App
{
    private BackgroundController? _controller;

    partial void StartController(ServerArgs args)
    {
        _controller = new BackgroundController(_startTimestamp);
        _controller.Initialize(args);
        // A duplicate instance has already exited inside Initialize.
        if (IsTerminating)
        {
            return;
        }
        _controller.Launch(args);
        GetService<DisplayDriverWatchService>().Start();
    }

    partial void OnSecondLaunch(ServerArgs args)
    {
        _controller?.HandleSecondLaunch(args);
    }

    partial void RunShutdownSteps()
    {
        _controller?.Shutdown();
        _controller?.FinishShutdown();
    }
}
