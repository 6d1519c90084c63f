using Common.Extensions;
using Common.Helpers;
using Common.Utils;
using Serilog;
using System.Net.Sockets;

namespace Common.Net;

public static class SimpleDownloadHelper
{
    /// <summary>
    /// 下载停滞超时，每30秒至少需要收到一次数据
    /// </summary>
    private static readonly TimeSpan DownloadProgressTimeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Returns the written path, or null on any failure, including cancellation; errors are logged,
    /// never thrown.
    /// </summary>
    public static async Task<string?> DownloadFile(string fileUrl, CancellationToken token = default, string? outputFilePath = null, HttpMessageHandler? handler = null)
    {
        try
        {
            using var client = handler != null ? new HttpClient(handler) : new HttpClient();
            using var response = await client.GetAsync(fileUrl, HttpCompletionOption.ResponseHeadersRead, token);
            response.EnsureSuccessStatusCode();

            // With no path given, the file name is the MD5 of the URL, so the same URL always maps
            // to the same temp file.
            if (outputFilePath.IsNullOrEmpty())
            {
                var filenameHash = MD5Utils.MD5String(fileUrl);
                outputFilePath = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.TempDownload), filenameHash);
            }

            var existingFile = new FileInfo(outputFilePath);
            // CreateNew throws if the file exists, so an earlier copy is deleted first.
            if (existingFile.Exists)
            {
                existingFile.Delete();
            }

            await using var fileStream =
                new FileStream(outputFilePath, FileMode.CreateNew);
            await response.Content.CopyToAsync(fileStream, token);
            return outputFilePath;
        }
        catch (Exception handleException)
        {
            Log.Error(handleException, "下载那文件出错");
        }

        return default;
    }
    public class SimpleDownloader : IDisposable
    {
        private readonly string _downloadUrl;
        public readonly string DestinationFilePath;
        private CancellationToken cts;
        private readonly HttpMessageHandler? _handler;
        private HttpClient? _httpClient;

        public event ProgressChangedHandler? ProgressChanged;

        public delegate void ProgressChangedHandler(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage);

        /// <summary>
        /// The default path matches DownloadFile's naming, so both write the same temp file for a
        /// given URL.
        /// </summary>
        public SimpleDownloader(string downloadUrl, string? destinationFilePath = null, CancellationToken token = default, HttpMessageHandler? handler = null)
        {
            _downloadUrl = downloadUrl;
            DestinationFilePath = destinationFilePath ?? Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.TempDownload), MD5Utils.MD5String(downloadUrl));
            cts = token;
            _handler = handler;
        }
        public async Task StartDownload()
        {
            // The 200-second timeout covers only GetAsync up to the headers; the body read relies
            // on the per-read stall timeout.
            _httpClient = _handler == null ? new HttpClient() { Timeout = TimeSpan.FromSeconds(200) } : new HttpClient(_handler) { Timeout = TimeSpan.FromSeconds(200) };
            using var res = await _httpClient.GetAsync(_downloadUrl, HttpCompletionOption.ResponseHeadersRead, cts);
            await DownloadFileFromHttpResponseMessage(res);
        }
        private async Task DownloadFileFromHttpResponseMessage(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();

            long? contentLength = response.Content.Headers.ContentLength;
            await using var download = await response.Content.ReadAsStreamAsync();
            await DownloadFileFromHttpResponseMessage(contentLength, download);
        }

        private async Task DownloadFileFromHttpResponseMessage(long? totalFileSize, Stream contentStream)
        {
            long totalBytesDownloaded = 0;
            long updateCount = 0;
            var buffer = new byte[8192];
            var more = true;
            // FileMode.Create truncates any existing file, unlike DownloadFile's
            // delete-then-CreateNew.
            await using Stream fileStream = new FileStream(DestinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);
            while (more)
            {
                var readCount = 0;
                // A new linked source per read restarts the 30-second stall window after every
                // chunk that arrives.
                using var internalTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts);

                bool IsStalled()
                {
                    var externalCancelled = cts.IsCancellationRequested;
                    var internalTimedOut = internalTokenSource.IsCancellationRequested;
                    Log.Warning("[SimpleDownloader] 读取被取消: 外部取消={External}, 内部超时={Internal}", externalCancelled, internalTimedOut);
                    // Only a timeout with no outside cancellation counts as a stall; outside
                    // cancellation passes through as OperationCanceledException.
                    return internalTimedOut && !externalCancelled;
                }

                try
                {
                    internalTokenSource.CancelAfter(DownloadProgressTimeout);
                    readCount = await contentStream.ReadAsync(buffer, 0, buffer.Length, internalTokenSource.Token);
                }
                catch (OperationCanceledException) when (IsStalled())
                {
                    // 10060 is the Windows connection-timed-out socket error, so callers can treat
                    // a stall like a network timeout.
                    throw new IOException($"Download stalled for {DownloadProgressTimeout.TotalSeconds}s", new SocketException(10060));
                }

                // A zero-byte read means end of stream; the final report always fires so listeners
                // see the full total.
                if (readCount == 0)
                {
                    more = false;
                    ReportDownloadProgress(totalFileSize, totalBytesDownloaded);
                    continue;
                }

                await fileStream.WriteAsync(buffer, 0, readCount, cts);

                totalBytesDownloaded += readCount;
                updateCount += 1;

                // Reports every 100 reads, at most about 800 KB apart with 8192-byte reads.
                if (updateCount % 100 == 0)
                {
                    ReportDownloadProgress(totalFileSize, totalBytesDownloaded);
                }
            }
        }

        private void ReportDownloadProgress(long? totalFileSize, long totalBytesDownloaded)
        {
            if (ProgressChanged == null)
                return;

            double? progressPercentage = null;
            // Without Content-Length the percentage stays null. Example: 4096 of 8192 bytes gives
            // 50.
            if (totalFileSize.HasValue)
                progressPercentage = Math.Round(totalBytesDownloaded / (double)totalFileSize.Value * 100, 2);
            
            ProgressChanged(totalFileSize, totalBytesDownloaded, progressPercentage);
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }

    public static SimpleDownloader CreateSimpleDownloader(string downloadUrl, string? destinationFilePath = null,
        CancellationToken token = default, HttpMessageHandler? handler = null)
    {
        return new SimpleDownloader(downloadUrl, destinationFilePath, token, handler);
    }
}
