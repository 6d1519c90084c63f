/*
 * Supplies DownloadService instances that share one static DownloadConfiguration and log through
 * DownloadLogger. The settings allow four parallel connections over two chunks, two retries, a
 * 10-second timeout, a 5,120-byte buffer block and a 104,857,600-byte memory buffer cap. Requests
 * use keep-alive HTTP/1.1 with the app's user agent, range download stays off, and partial files
 * are left in place after a failure.
 */
using Common.Utils;
using Downloader;
using App.Interop;
using Strings;
using System.Net;
using System.Net.NetworkInformation;

namespace VelraNo
{
    /// <summary>
    /// 默认的下载设置
    /// </summary>
    public static class DefaultDownloadService
    {
        public static DownloadService CreateDownloader()
        {
            // Every downloader gets the same configuration object, so its settings, including the
            // user agent read once at type initialization, are shared.
            var downloader = new DownloadService(DownloaderConfig);
            // Attaching the logger routes the library's messages to Serilog.
            downloader.AddLogger(new DownloadLogger());
            return downloader;
        }
        /// <summary>
        /// 下载配置
        /// </summary>
        private static readonly DownloadConfiguration DownloaderConfig = new DownloadConfiguration()
        {
            // 用于下载文件的 packet 大小（以字节为单位）。
            BufferBlockSize = 1024 * 5, // 5KB
            // 用于临时存储下载文件chunk的数量
            ChunkCount = 2,
            // 文件下载失败时重试次数
            MaxTryAgainOnFailover = 2,
            // 下载过程中静态保存最多 packet 的内存消息。
            MaximumMemoryBufferBytes = 1024 * 1024 * 100, // 100MB
            //下载文件过程中是否应使用多个协程，此选项优化文件下载速度和资源使用率。
            ParallelDownload = true,
            //应使用多少个协程下载文件
            ParallelCount = 4,
            // 毫秒可下载文件的超时时间
            Timeout = 10000,
            // 传输streams的范围，如果你只想下载wen文件的特定部分，指定true;(比如获取翻页数据)
            RangeDownload = false,
            // 指定传输streams范围的左值
            RangeLow = 0,
            // 指定传输streams范围的右值
            RangeHigh = 0,
            // 设置为true时，如果文件下载失败，文件将被清理。默认false
            ClearPackageOnCompletionWithFailure = false,

            MinimumSizeOfChunking = 1024 * 1024 * 100,

            RequestConfiguration =
            {
                // 请求中Accept的消息头部分
               Accept = StringTable.GetString38(),
                // 获取或设置keepalive key消息头的值
                KeepAlive = true,
                //获取或设置HTTP协议版本。
                ProtocolVersion = HttpVersion.Version11,
                // 获取或设置默认凭据。
                UseDefaultCredentials = false,
                // 获取或设置host主机的请求"User-Agent"值。
               UserAgent = PackageUtils.GetUserAgent(),
                // 持有HTTP请求的头信息。
                Headers = new WebHeaderCollection(),
            }
        };
    }
}
