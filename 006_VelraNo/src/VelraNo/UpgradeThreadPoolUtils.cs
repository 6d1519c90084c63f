using System;
using Microsoft.UI.Dispatching;

namespace VelraNo;

/// <summary>
/// Runs view-model updates on the UI thread of the upgrade window. Before Init (no UI, as in
/// tests) the action runs on the calling thread.
/// </summary>
public static class UpgradeThreadPoolUtils
{
    private static DispatcherQueue _dispatcher;

    public static void Init(DispatcherQueue dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public static void RunInUiThread(Action action)
    {
        if (_dispatcher == null || _dispatcher.HasThreadAccess) action();
        else _dispatcher.TryEnqueue(() => action());
    }
}
