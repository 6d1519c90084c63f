/*
 * Loads images for display from URLs and keeps them in a disk cache named by each URL's MD5, plus
 * an in-memory cache keyed by MD5, width and height. Both load methods share one limit of eight
 * concurrent loads and a lock taken on the MD5 key. Each first tries a fresh local file, then
 * downloads network URLs to disk with retries, and lets BitmapImage load any other URL by itself.
 * A background pass started at construction deletes old files from the same folder under the same
 * lock.
 */
using Common.Helpers;
using Common.Utils;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Media.Imaging;
using Serilog;
using System.IO;
using System.Net.Http;
using Windows.Storage;
using Windows.Storage.Streams;

namespace PrideNo.Services
{
    public class ImageStorageService
    {
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Caps concurrent loads at eight across both load methods, so a long list of images cannot
        /// start unlimited downloads at once.
        /// </summary>
        readonly SemaphoreSlim _loadSemaphore = new(8);
        /// <summary>
        /// Locked with the MD5 of a URL, which is also the cache file's name, so a load and the
        /// cleanup pass do not touch the same file at the same time.
        /// </summary>
        readonly AsyncDuplicateLock asyncDuplicateLock = new();
        LRUCache<string, BitmapImage> memoryCache = new(1);
        string imageDirectory;
        /// <summary>
        /// A file older than this is ignored and downloaded again, while cleanup only deletes files
        /// older than cleanMaxAge, so a file aged between 7 and 10 days is replaced in place rather
        /// than deleted.
        /// </summary>
        TimeSpan fileMaxAge = TimeSpan.FromDays(7);
        TimeSpan cleanMaxAge = TimeSpan.FromDays(10);
        private const string Tag = "ImageStorageService";
        public ImageStorageService(IHttpClientFactory httpClientFactory)
        {
            imageDirectory = DirectoryHelper.WriteLocation(Common.Helpers.WriteLocationType.Local);
            this._httpClient = httpClientFactory.CreateClient();
            // When this timeout fires, HttpClient raises TaskCanceledException, which the download
            // loops catch and retry.
            this._httpClient.Timeout = TimeSpan.FromSeconds(40);


            // Not awaited, so construction returns at once and cleanup runs in the background.
            TryClearFileCache();
        }
        public async Task TryClearFileCache()
        {
            // The three-minute delay keeps the sweep away from app startup.
            await Task.Delay(TimeSpan.FromMinutes(3));
            DirectoryInfo directoryInfo = new DirectoryInfo(imageDirectory);
            if (directoryInfo.Exists)
            {
                FileInfo[] files = directoryInfo.GetFiles();
                foreach (FileInfo file in files)
                {
                    try
                    {
                        //获取文件锁
                        using var @lock = await asyncDuplicateLock.LockAsync(file.Name);
                        // The FileInfo list was taken before the lock, so the file may already be
                        // gone.
                        if (file.Exists)
                        {
                            if (FileUtils.FileExpired(file, cleanMaxAge, false))
                            {
                                file.Delete();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Information(e, Tag);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the in-memory images; files on disk stay.
        /// </summary>
        public void ClearCache()
        {
            memoryCache.Clear();
        }
        /// <summary>
        /// 提前缓存切换图片
        /// </summary>
        public async Task PreloadTransitionImageAsync(string url, int width, int height)
        {
            await _loadSemaphore.WaitAsync();
            try
            {
                var md5 = StringPool.GetOrAdd(MD5Utils.MD5String(url));
                // The file is keyed by URL alone but the memory entry by size too, so one file
                // serves every size; for example, a URL hashing to "abc" loaded at 200x100 gives
                // key "abc_200_100" and file path imageDirectory/abc.
                var target = StringPool.GetOrAdd($"{md5}_{width}_{height}");
                var bitmapImage = memoryCache.Get(target);
                //内存中存在，不用再预加载了
                if (bitmapImage != null)
                    return;
                //获取文件锁
                using var @lock = await asyncDuplicateLock.LockAsync(md5);
                var localPath = Path.Combine(imageDirectory, md5);
                if (File.Exists(localPath))
                {
                    if (!FileUtils.FileExpired(localPath, fileMaxAge, false))
                    {
                        try
                        {
                            bitmapImage = new BitmapImage();
                            var sf = await StorageFile.GetFileFromPathAsync(localPath);
                            using var imageStream = await sf.OpenReadAsync();
                            await bitmapImage.SetSourceAsync(imageStream);
                            memoryCache.Set(target, bitmapImage);
                            return;
                        }
                        catch (Exception)
                        {
                            // An unreadable file is deleted so the download below replaces it.
                            File.Delete(localPath);
                        }
                    }
                }

                if (UriHelper.isNetworkUrl(url))
                {
                    // Runs at most four attempts (i from 0 to 3); only TaskCanceledException leads
                    // to another attempt, since any other exception is rethrown.
                    for (int i = 0; i <= 3; i++)
                    {
                        try
                        {
                            using var res = await _httpClient.GetAsync(url);
                            // Clears the file first because FileMode.CreateNew throws if the path
                            // already exists.
                            if (File.Exists(localPath))
                            {
                                File.Delete(localPath);
                            }
                            using (FileStream fs = new FileStream(localPath, FileMode.CreateNew))
                            {
                                await res.Content.CopyToAsync(fs);
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            // Removes the partial file so the File.Exists check below fails and
                            // the loop tries again.
                            File.Delete(localPath);
                        }
                        catch (Exception)
                        {
                            File.Delete(localPath);
                            throw;
                        }
                        // Reached only after a complete copy, because every failure path deletes
                        // the file.
                        if (File.Exists(localPath))
                        {
                            bitmapImage = new BitmapImage();
                            var sf = await StorageFile.GetFileFromPathAsync(localPath);
                            using var imageStream = await sf.OpenReadAsync();
                            await bitmapImage.SetSourceAsync(imageStream);
                            memoryCache.Set(target, bitmapImage);
                            break;
                        }
                    }
                }
                else
                {
                    // For a non-network URL, BitmapImage loads the source by itself and nothing is
                    // written to disk.
                    bitmapImage = new BitmapImage(new Uri(url));
                    memoryCache.Set(target, bitmapImage);
                }
            }
            catch (HttpRequestException)
            {

            }
            catch (Exception e)
            {
                // HttpRequestException ends a preload without a log entry; other failures are
                // logged with the URL.
                Log.Error(e, Tag, url);
            }
            finally
            {
                // Released in finally, so every exit, including the early return on a memory hit,
                // gives back its slot.
                _loadSemaphore.Release();
            }
        }


        /// <summary>
        /// Returns a loaded image, or null when downloads fail or time out. It does not read or
        /// fill the in-memory cache; only PreloadTransitionImageAsync does that.
        /// </summary>
        public async Task<BitmapImage?> GetBitmapImageAsync(string url, int width, int height, CancellationToken cancellationToken = default)
        {
            await _loadSemaphore.WaitAsync(cancellationToken);
            try
            {
                var md5 = StringPool.GetOrAdd(MD5Utils.MD5String(url));
                var target = StringPool.GetOrAdd($"{md5}_{width}_{height}");
                BitmapImage? bitmapImage = null;
                // Unlike the preload path, waits on both the semaphore and the MD5 lock can be
                // cancelled through cancellationToken.
                using var @lock = await asyncDuplicateLock.LockAsync(md5, cancellationToken);
                var localPath = Path.Combine(imageDirectory, md5);
                if (File.Exists(localPath))
                {
                    if (!FileUtils.FileExpired(localPath, fileMaxAge, false))
                    {
                        try
                        {
                            bitmapImage = new BitmapImage();
                            var sf = await StorageFile.GetFileFromPathAsync(localPath);
                            using var imageStream = await sf.OpenReadAsync();
                            await bitmapImage.SetSourceAsync(imageStream);
                            // A fresh local file is returned at once without any network request.
                            return bitmapImage;
                        }
                        catch (Exception)
                        {
                            File.Delete(localPath);
                        }
                    }
                }
                if (UriHelper.isNetworkUrl(url))
                {
                    for (int i = 0; i <= 3; i++)
                    {
                        try
                        {
                            using var res = await _httpClient.GetAsync(url, cancellationToken);
                            if (File.Exists(localPath))
                            {
                                File.Delete(localPath);
                            }
                            using (FileStream fs = new FileStream(localPath, FileMode.CreateNew))
                            {
                                await res.Content.CopyToAsync(fs, cancellationToken);
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            File.Delete(localPath);
                        }
                        catch (Exception)
                        {
                            File.Delete(localPath);
                            throw;
                        }
                        if (File.Exists(localPath))
                        {
                            bitmapImage = new BitmapImage();
                            var sf = await StorageFile.GetFileFromPathAsync(localPath);
                            using var imageStream = await sf.OpenReadAsync();
                            await bitmapImage.SetSourceAsync(imageStream);
                            return bitmapImage;
                        }
                    }
                    // Reached when all four attempts end in TaskCanceledException.
                    return null;
                }
                else
                {
                    // BitmapImage loads a non-network URL by itself and nothing is written to
                    // disk.
                    bitmapImage = new BitmapImage(new Uri(url));
                }
                return bitmapImage;
            }
            catch (HttpRequestException e)
            {
                // Failures are logged and turned into null, so callers check the result for null
                // instead of catching exceptions.
                Log.Error(e, Tag, url);
                return null;
            }
            catch (Exception e)
            {
                Log.Error(e, Tag, url);
                return null;
            }
            finally
            {
                // Always releases the slot taken at entry, including on early returns.
                _loadSemaphore.Release();
            }
        }

    }
}
