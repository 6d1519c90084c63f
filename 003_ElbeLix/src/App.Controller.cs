using Common.Models;
using ElbeLix.Services.DisplayDriver;

namespace ElbeLix;

/// <summary>
/// The App's link to the background controller a.ax: one controller per process, started with A
/// then a, given later launches through B, and shut down with h then j.
/// </summary>
public partial class App
{
    private a.ax? _controller;

    partial void StartController(ServerArgs args)
    {
        _controller = new a.ax(_startTimestamp);
        _controller.A(args);
        // A duplicate instance has already exited inside A.
        if (IsTerminating)
        {
            return;
        }
        _controller.a(args);
        GetService<DisplayDriverWatchService>().Start();
    }

    partial void OnSecondLaunch(ServerArgs args)
    {
        _controller?.B(args);
    }

    partial void RunShutdownSteps()
    {
        _controller?.h();
        _controller?.j();
    }
}
