namespace PrideNo;

/// <summary>
/// Posted on the event bus once the lifecycle's launch steps have run
/// (<see cref="Lifecycle.AppLifecycleController"/>); the main window then shows the index page and
/// does its post-start work.
/// </summary>
public class LauncherInitFinishedEvent
{
    public enum LauncherInitStatus
    {
        Finished
    }
}
