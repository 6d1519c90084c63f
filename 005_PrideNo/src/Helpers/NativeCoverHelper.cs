/*
 * Produces wallpaper cover images in two ways: decoding the first frame of a video file into a
 * PNG, or asking the renderer process over RPC to capture a frame of the applied wallpaper. Both
 * paths delete the existing covers for the id before writing to the covers directory given by
 * WallpaperDirHelper. The RPC path also stores the new path on the wallpaper record and saves it
 * through DatabaseService, while the video path only returns it. Errors are logged and turned into
 * an empty or null result rather than thrown.
 */
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Utils;
using PrideNo.Models;
using PrideNo.Services;
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Media.Editing;
using Windows.Storage;

namespace PrideNo.Helpers;

public static class NativeCoverHelper
{
    /// <summary>
    /// 生成视频渲染器的封面
    /// </summary>
    public static async Task<string> GenerateVideoFirstFrameAsync(string filePath, string id)
    {
        // Any failure here, such as a missing file or an undecodable stream, is logged below and
        // becomes an empty string.
        try
        {
            var file = await StorageFile.GetFileFromPathAsync(filePath);
            var clip = await MediaClip.CreateFromFileAsync(file);

            var composition = new MediaComposition();
            composition.Clips.Add(clip);

            int width = 0, height = 0;
            // The size lookup has its own try so that a throw here falls back to the default size
            // instead of aborting the cover.
            try
            {
                var videoProps = clip.GetVideoEncodingProperties();
                if (videoProps != null)
                {
                    width = (int)videoProps.Width;
                    height = (int)videoProps.Height;
                }
            }
            catch { }

            // A clip that reports no usable size, for example 0x0, is rendered at 1280x720.
            if (width <= 0 || height <= 0)
            {
                width = 1280;
                height = 720;
            }

            // 获取首帧
            var stream = await composition.GetThumbnailAsync(TimeSpan.Zero, width, height, VideoFramePrecision.NearestFrame);

            // This check runs before the delete, so a null thumbnail leaves any earlier cover in
            // place.
            if (stream == null) return string.Empty;
            // 生成封面路径
            WallpaperDirHelper.DeleteNativeWallpaperCovers(id);
            var coverPath = WallpaperDirHelper.GetNativeWallpaperCoverPath(id);
            // 保存首帧到本地后返回路径
            var coverDir = WallpaperDirHelper.GetNativeWallpaperCoversDir();
            var coverFolder = await StorageFolder.GetFolderFromPathAsync(coverDir);
            // Only the file name of the cover path is used, and the file is created inside the
            // covers directory, so the returned path is always in that directory.
            var outputFile = await coverFolder.CreateFileAsync(Path.GetFileName(coverPath), CreationCollisionOption.ReplaceExisting);

            // 从视频流创建SoftwareBitmap
            var decoder = await BitmapDecoder.CreateAsync(stream);
            var originalBitmap = await decoder.GetSoftwareBitmapAsync();

            // Declared outside the try so the finally block can dispose whichever bitmaps were
            // created, even if conversion or encoding throws.
            SoftwareBitmap? convertedBitmap = null;
            try
            {
                // 转换为编码器支持的格式
                convertedBitmap = SoftwareBitmap.Convert(originalBitmap, BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);

                // 保存为PNG
                using (var fileStream = await outputFile.OpenAsync(FileAccessMode.ReadWrite))
                {
                    var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, fileStream);
                    encoder.SetSoftwareBitmap(convertedBitmap);
                    await encoder.FlushAsync();
                }
            }
            finally
            {
                originalBitmap?.Dispose();
                convertedBitmap?.Dispose();
            }

            return outputFile.Path;
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "视频首帧生成失败 {FilePath}", filePath);
        }
        return string.Empty;
    }
    /// <summary>
    /// Returns null both when a cover file already exists and on every failure, and returns a path
    /// only when a new cover was written and saved.
    /// </summary>
    public static async Task<string?> EnsureCoverAsync(
        LocalWallpaperInfo info, ApplyedInformation applyed)
    {
        try
        {
            if (info == null || applyed == null || string.IsNullOrEmpty(info.Id))
                return null;

            // 对已经有封面的先返回
            if (!string.IsNullOrEmpty(info.Cover) && File.Exists(info.Cover))
                return null;

            // 连接渲染子进程并截图
            var rpc = await App.GetService<RpcClientPool>()
                .ConnectToAsync<IWallpaperRpcService>(AppPaths.Rpc.GetWallpaperServiceChannelName());
            if (rpc == null)
                return null;

            var coverDir = WallpaperDirHelper.GetNativeWallpaperCoversDir();
            string? managedPngInManagedCache = null;
            // Up to three capture attempts, and only the first waits 1.5 s for the renderer to
            // draw a frame, so the worst case is about 1.5 s plus three 10 s timeouts.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                // 首次请求后等待一小段时间，让渲染窗口至少绘制一帧
                if (attempt == 0)
                    await Task.Delay(1500);

                try
                {
                    // The renderer is given the covers directory and returns the path of the PNG
                    // it wrote, and an exception here is logged so the next attempt still runs.
                    managedPngInManagedCache = await rpc
                        .CaptureWallpaperFrame(applyed, coverDir)
                        .WithTimeoutAsync(TimeSpan.FromSeconds(10)); // 10 秒超时
                }
                catch (Exception ex)
                {
                    Serilog.Log.Warning(ex, "向渲染器发起截图请求失败 {WallpaperId}");
                }

                // A returned path counts only if the file really exists on disk.
                if (!string.IsNullOrEmpty(managedPngInManagedCache) &&
                    File.Exists(managedPngInManagedCache))
                {
                    break;
                }
            }

            if (string.IsNullOrEmpty(managedPngInManagedCache) ||
                !File.Exists(managedPngInManagedCache))
            {
                return null;
            }

            // 必要的情况下截图，将managedPng搬运到native/cover里面
            WallpaperDirHelper.DeleteNativeWallpaperCovers(info.Id);
            string? finalCoverPath = WallpaperDirHelper.GetNativeWallpaperCoverPath(info.Id);

            try
            {
                // The source capture is removed after copying, so one file per id remains.
                File.Copy(managedPngInManagedCache, finalCoverPath!, overwrite: true);
                // 删除工作目录的图
                managedPngInManagedCache.SafeDelete();
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "将截图复制到Cover目录失败：{WallpaperId}");

                // If the copy fails, the capture file itself becomes the cover, so the record
                // still points to an existing image.
                finalCoverPath = managedPngInManagedCache;
            }

            info.Cover = finalCoverPath;
            await App.GetService<DatabaseService>().InsertOrUpdateLocalWallpaper(info);

            return finalCoverPath;
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, "生成封面失败：{WallpaperId}");
            return null;
        }
    }
}
