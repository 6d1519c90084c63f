/*
 * Turns image paths into sized URLs via FixImageUrl and loads them through the shared ImageCache.
 * It either warms the cache without waiting or awaits the resulting BitmapImage.
 */
using System;
using System.Threading.Tasks;
using Common.Extensions;
using PrideNo.Gui.UserControls;
using PrideNo.Helpers.Cache;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Media.Imaging;

namespace PrideNo.Helpers;

public static class TransitionImageHelper
{
    public static void CacheImage(string path, int width, int height)
    {
        if (path.IsNullOrEmpty()) return;
        var url = path.FixImageUrl(width, height);
        // The returned task is not awaited, so the call returns at once and any load failure goes
        // unobserved here.
        ImageCache.Instance.GetFromCacheAsync(new Uri(url));
    }

    public static string GetGifCover(string gifSource)
    {
        // GIF covers are sized to the flyout item's image dimensions.
        return gifSource.FixImageUrl(FlyoutWallpaperItem.ImageWidth(), FlyoutWallpaperItem.ImageHeight());
    }

    public static async Task<BitmapImage> GetImage(string path, int width, int height)
    {
        // The path goes straight to FixImageUrl, and a URL that Uri cannot parse throws
        // UriFormatException.
        var url = path.FixImageUrl(width, height);
        return await ImageCache.Instance.GetFromCacheAsync(new Uri(url));
    }
}
