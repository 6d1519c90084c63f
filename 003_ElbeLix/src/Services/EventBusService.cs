using Common.UI.Services;

namespace ElbeLix.Services;

/// <summary>
/// The server process's event bus: handlers (public OnEvent methods of registered objects) run on
/// the UI thread.
/// </summary>
public class EventBusService : BaseEventBusService
{
    protected override void PostEventInternal(object e)
    {
        App.Current.RunInUIThread(() => base.PostEventInternal(e));
    }
}
