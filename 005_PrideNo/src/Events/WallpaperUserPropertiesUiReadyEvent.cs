namespace PrideNo.Events;

/// <summary>Posted when the properties panel of a wallpaper window, already open, reports its UI ready.</summary>
public class WallpaperUserPropertiesUiReadyEvent
{
    public string Window { get; set; }
}
