namespace Common.Rpc.Models;

/// <summary>
/// A carousel event (its name and arguments) forwarded from the server process to the UI.
/// </summary>
public class NotifyWallpaperCarouselEvent
{
    public string Event { get; set; }

    public Dictionary<string, object> EventArgs { get; set; }
}
