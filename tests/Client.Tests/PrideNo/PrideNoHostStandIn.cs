using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using global::Common.Display;
using global::Common.Interface;
using global::Common.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Client.Tests.PrideNo;

/// <summary>
/// Stands in for 010's Windows-only display reader (DisplayService reads the displays through
/// WinForms, which this test process does not load) in App's container: EngineClient asks for the
/// primary display's size when it is built. Added while App's host is being built, through the
/// generic host's "HostBuilding" diagnostic event; production code is unchanged.
/// </summary>
internal static class PrideNoHostStandIn
{
    [ModuleInitializer]
    internal static void ListenForHostBuilding()
    {
        DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
        {
            if (listener.Name == "Microsoft.Extensions.Hosting")
            {
                listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "HostBuilding" && e.Value is IHostBuilder builder)
                    {
                        builder.ConfigureServices(services =>
                        {
                            // Only App's host (the one that registers EngineClient).
                            if (services.Any(d => d.ServiceType == typeof(global::PrideNo.Net.EngineClient)))
                            {
                                services.AddSingleton<IDisplayService, OneDisplay>();
                            }
                        });
                    }
                }));
            }
        }));
    }

    private sealed class Observer<T>(Action<T> onNext) : IObserver<T>
    {
        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    /// <summary>One primary 1920x1080 display, no changes.</summary>
    private sealed class OneDisplay : IDisplayService
    {
        public List<IDisplayMonitor> DisplayMonitors { get; } = new()
        {
            new DisplayMonitor("DISPLAY1") { IsPrimary = true, Bounds = new Rectangle(0, 0, 1920, 1080) },
        };
        public IDisplayMonitor PrimaryDisplayMonitor => DisplayMonitors[0];
        public Rectangle VirtualScreenBounds => DisplayMonitors[0].Bounds;
#pragma warning disable CS0067
        public event EventHandler<DisplayChangedArgs> DisplayUpdated;
        public event EventHandler TaskbarUpdated;
#pragma warning restore CS0067
        public bool IsMultiScreen() => false;
        public IDisplayMonitor GetDisplayMonitorFromPoint(Point point) => PrimaryDisplayMonitor;
        public int GetWindowWidth() => 1920;
        public int GetWindowHeight() => 1080;
    }
}
