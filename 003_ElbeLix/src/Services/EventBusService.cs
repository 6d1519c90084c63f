using System.Reflection;
using Common.UI.Services;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// The process's event bus: listeners registered by their OnEvent(X) methods; an event is
/// delivered on the UI thread to each listener of its exact type.
/// </summary>
public class EventBusService : BaseEventBusService
{
    protected override void PostEventInternal(object e)
    {
        var listenersToCall = new List<(object Instance, MethodInfo Method)>();
        lock (this)
        {
            foreach (var listenersMap in listeners)
            {
                if (listenersMap.Value != null && listenersMap.Value.TryGetValue(e.GetType(), out var method))
                {
                    listenersToCall.Add((listenersMap.Key, method));
                }
            }
        }

        Action deliver = () =>
        {
            foreach (var (instance, method) in listenersToCall)
            {
                try
                {
                    method.Invoke(instance, [e]);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "[EventBus] handler failed");
                }
            }
        };
        // Without an App (no UI loop yet) the listeners run on the posting thread.
        if (App.Current != null)
        {
            App.Current.RunInUIThread(deliver);
        }
        else
        {
            deliver();
        }
    }
}
