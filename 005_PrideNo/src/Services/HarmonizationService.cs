namespace PrideNo.Services;

/// <summary>
/// The wallpaper harmonization service App registers and resolves at start
/// (AppLifeCycle.StartServices). No member of it is called anywhere; the requests it stands for
/// are EngineClient's Harmonization* calls and its results come as HarmonizationPushData.
/// </summary>
public class HarmonizationService
{
}
