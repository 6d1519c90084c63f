/*
 * Two event payloads: an empty append signal, and a wallpaper change whose Toast defaults to a
 * resource text.
 */
using Common.Rpc.Models;

namespace Common.UI.Events;

public class CarouselWallpaperAppendEvent
{
}

public class CarouselWallpaperChangedEvent
{
    public string Id;

    public string Cover;

    public string Toast = ddwpRes.CarouselViewModel_Unknown;

    public bool Add;
}
