namespace Common.Rpc.Models;

/// <summary>
/// A failed wallpaper apply, raised to the UI: error code and message, the wallpapers it concerns
/// and the engine player's own error texts.
/// </summary>
public class ApplyWallpaperError
{
    public int Code { get; set; }

    public string Message { get; set; }

    public List<ApplyedInformation> Wallpapers { get; set; }

    public string EnginePlayerError { get; set; }

    public string EnginePlayerError201 { get; set; }
}
