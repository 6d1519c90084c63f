/*
 * Wraps a LocalWallpaperInfo as an event object; the constructor stores the given instance.
 */
using PrideNo.Models;

namespace PrideNo.Events;

public class LocalWallpaperImportedEvent
{
    public LocalWallpaperInfo Info { get; set; }

    public LocalWallpaperImportedEvent(LocalWallpaperInfo info)
    {
        Info = info;
    }
}
