using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Media.Imaging;

namespace PrideNo.Helpers.Cache;

/// <summary>
/// Shared images by address: the first request for an address creates its BitmapImage (which loads
/// itself), later requests get the same instance. Called on the UI thread.
/// </summary>
public class ImageCache
{
    public static ImageCache Instance { get; } = new();

    private readonly ConcurrentDictionary<Uri, BitmapImage> _images = new();

    public Task<BitmapImage> GetFromCacheAsync(Uri uri)
    {
        return Task.FromResult(_images.GetOrAdd(uri, u => new BitmapImage(u)));
    }
}
