using System.Security.Cryptography;
using System.Text;
using Common.Interface;
using Serilog;
using Windows.Graphics;
using Windows.Graphics.Imaging;
using Windows.Storage;
using static Common.Constants;

namespace WallpaperRender.Services;

/// <summary>
/// Caches wallpaper pictures as PNG files in CommonPaths.ImageCacheDir, one per picture and size.
/// </summary>
public class ConfigService : IConfigService
{
    /// <summary>
    /// Scales the picture to cover the rectangle and crops it from the centre. A missing picture or
    /// an empty rectangle does nothing; a picture that cannot be read is logged and skipped.
    /// </summary>
    public async Task CacheWallpaperThumbnail(string imagePath, RectInt32 rect)
    {
        if (!File.Exists(imagePath) || rect.Width <= 0 || rect.Height <= 0)
            return;
        try
        {
            var source = await StorageFile.GetFileFromPathAsync(imagePath);
            using var input = await source.OpenAsync(FileAccessMode.Read);
            var decoder = await BitmapDecoder.CreateAsync(input);
            double scale = Math.Max((double)rect.Width / decoder.OrientedPixelWidth, (double)rect.Height / decoder.OrientedPixelHeight);
            uint scaledWidth = Math.Max((uint)rect.Width, (uint)Math.Ceiling(decoder.OrientedPixelWidth * scale));
            uint scaledHeight = Math.Max((uint)rect.Height, (uint)Math.Ceiling(decoder.OrientedPixelHeight * scale));
            var transform = new BitmapTransform
            {
                ScaledWidth = scaledWidth,
                ScaledHeight = scaledHeight,
                InterpolationMode = BitmapInterpolationMode.Fant,
                Bounds = new BitmapBounds
                {
                    X = (scaledWidth - (uint)rect.Width) / 2,
                    Y = (scaledHeight - (uint)rect.Height) / 2,
                    Width = (uint)rect.Width,
                    Height = (uint)rect.Height,
                },
            };
            var pixels = await decoder.GetPixelDataAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, transform,
                ExifOrientationMode.RespectExifOrientation, ColorManagementMode.DoNotColorManage);

            var target = GetThumbnailPath(imagePath, rect.Width, rect.Height);
            Directory.CreateDirectory(CommonPaths.ImageCacheDir);
            var folder = await StorageFolder.GetFolderFromPathAsync(CommonPaths.ImageCacheDir);
            var output = await folder.CreateFileAsync(Path.GetFileName(target), CreationCollisionOption.ReplaceExisting);
            using var stream = await output.OpenAsync(FileAccessMode.ReadWrite);
            var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);
            encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied, (uint)rect.Width, (uint)rect.Height,
                96, 96, pixels.DetachPixelData());
            await encoder.FlushAsync();
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "[ConfigService] caching the picture {Path} failed", imagePath);
        }
    }

    /// <summary>
    /// Where the picture's cached copy of this size lives: a hash of its full path plus the size.
    /// </summary>
    internal static string GetThumbnailPath(string imagePath, int width, int height)
    {
        var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(imagePath).ToLowerInvariant())));
        return Path.Combine(CommonPaths.ImageCacheDir, $"{hash}_{width}x{height}.png");
    }
}
