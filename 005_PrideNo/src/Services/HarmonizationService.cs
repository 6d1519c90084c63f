using Common.Extensions;
using PrideNo.Helpers;
using PrideNo.Net.Push;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// The wallpaper harmonization service App registers and resolves at start
/// (AppLifeCycle.StartServices), so that it takes the results of EngineClient's Harmonization*
/// requests, which come as HarmonizationPushData on the event bus.
/// </summary>
public class HarmonizationService
{
    public HarmonizationService(EventBusService eventBus)
    {
        eventBus.Register(this);
    }

    /// <summary>A harmonization result: a failed one shows its error.</summary>
    public void OnEvent(HarmonizationPushData e)
    {
        Log.Information("Harmonization of {Id}: {Status}", e.WallpaperId, e.Status);
        if (!e.Error.IsNullOrEmpty())
        {
            ToastsHelper.ShowMainError(e.Error);
        }
    }
}
