/*
 * Keeps a disk cache of images, each file named by the MD5 of its URL. GetImageFileAsync lets at
 * most eight callers work at once and locks per file name. It returns a cached copy still inside
 * seven days, hands non-network URLs back unchanged, and otherwise downloads the image, retrying
 * on timeout. TryClearFileCache is started by the constructor, waits three minutes, then deletes
 * files past the ten-day interval under the same per-name lock.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Helpers;
using Common.Utils;
using Serilog;

namespace ElbeLix.Services;

public class ImageStorageService
{
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(8);
    private readonly HttpClient httpClient;
    /// <summary>
    /// Keyed lock shared by download and cleanup; both pass the bare file name as key, which is the
    /// MD5 string.
    /// </summary>
    private readonly AsyncDuplicateLock _asyncDuplicateLock = new AsyncDuplicateLock();

    private string cacheFolderPath;
    /// <summary>
    /// A cached copy is reused only while FileUtils.FileExpired says it is within this span;
    /// cleanup uses the longer interval below.
    /// </summary>
    private TimeSpan cacheValidDuration = TimeSpan.FromDays(7);
    private TimeSpan cacheClearInterval = TimeSpan.FromDays(10);

    public ImageStorageService(IHttpClientFactory httpClientFactory)
    {
        cacheFolderPath = DirectoryHelper.WriteLocation(WriteLocationType.WallpaperPreviewCache);

        httpClient = httpClientFactory.CreateClient();
        httpClient.Timeout = TimeSpan.FromSeconds(40);

        // Not awaited: cleanup runs in the background after its delay, so construction returns at
        // once.
        TryClearFileCache();
    }

    public async Task TryClearFileCache()
    {
        await Task.Delay(TimeSpan.FromMinutes(3));
        var directoryInfo = new DirectoryInfo(cacheFolderPath);
        if (directoryInfo.Exists)
        {
            var files = directoryInfo.GetFiles();
            foreach (var file in files)
            {
                try
                {
                    using (await _asyncDuplicateLock.LockAsync(file.Name))
                    {
                        // Checked again under the lock because a download may have deleted or
                        // replaced the file after GetFiles listed it.
                        if (file.Exists)
                        {
                            if (FileUtils.FileExpired(file, cacheClearInterval, false))
                            {
                                file.Delete();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Information(ex, nameof(TryClearFileCache));
                }
            }
        }
    }

    public async Task<string?> GetImageFileAsync(
        string url,
        CancellationToken cancellationToken = default
    )
    {
        var acquired = false;
        try
        {
            // Waiting here is inside the try; Release in finally runs only once a slot was taken.
            await _semaphore.WaitAsync(cancellationToken);
            acquired = true;
            // The same URL always gives the same name, so two requests for one image share one
            // cache file and wait on one lock.
            var md5 = MD5Utils.MD5String(url);

            var filenameKey = md5;
            using var lockModel = await _asyncDuplicateLock.LockAsync(filenameKey, cancellationToken);
            var localFilePath = Path.Combine(cacheFolderPath, md5);
            if (File.Exists(localFilePath) && FileUtils.FileExpired(localFilePath, cacheValidDuration, false) == false)
            {
                try
                {
                    return localFilePath;
                }
                catch (Exception)
                {
                    File.Delete(localFilePath);
                }
            }
            // Runs after the cache lookup, so a local path or other non-network value is returned
            // as given without downloading.
            if (!UriHelper.isNetworkUrl(url))
            {
                return url;
            }
            var retry = 0;
            // Up to four attempts (retry 0 to 3). Only a TaskCanceledException, such as the
            // 40-second timeout, loops; other errors leave through the throw below, get logged,
            // and end in null.
            while (retry <= 3)
            {
                try
                {
                    using var response = await httpClient.GetAsync(url, cancellationToken);
                    response.EnsureSuccessStatusCode();
                    if (File.Exists(localFilePath))
                    {
                        File.Delete(localFilePath);
                    }
                    // CreateNew fails if the file exists, hence the delete just before. The stream
                    // is closed when this try block ends, so the file is complete when checked
                    // below.
                    using var fileStream = new FileStream(localFilePath, FileMode.CreateNew);
                    await response.Content.CopyToAsync(fileStream, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    // download single file timeout
                    File.Delete(localFilePath);
                }
                catch (Exception)
                {
                    File.Delete(localFilePath);
                    throw;
                }
                if (File.Exists(localFilePath))
                {
                    return localFilePath;
                }
                retry++;
            }
        }
        catch (HttpRequestException ex)
        {
            Log.Error(ex, "HttpClient Exception ,url = {0}", url);
        }
        catch (Exception e)
        {
            Log.Error(e, "GetImageFile Exception ,url = {0}", url);
        }
        finally
        {
            if (acquired)
            {
                _semaphore.Release();
            }
        }
        return null;

    }
}
