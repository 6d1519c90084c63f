using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Common.Utils;
using Downloader;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// 直接使用程序自带下载
/// </summary>
public class DefaultDownloadService
{
    /// <summary>
    /// One configuration object is shared by every downloader this service creates, so a change
    /// here affects all later downloads.
    /// </summary>
    private readonly DownloadConfiguration _downloadConfiguration = new DownloadConfiguration
    {
        BufferBlockSize = 5120, // 下载文件的缓冲区大小
        ChunkCount = 2, // 分块下载的文件数量，设置4意味着文件将被分为4个部分进行下载
        MaxTryAgainOnFailover = 2, // 下载失败的情况下能够重试的次数
        MaximumMemoryBufferBytes = 1024L * 1024L * 100L, // 设置内存BufferBytes缓存大小的最大值，这里设置100MB
        ParallelDownload = true, // 是否并行下载，默认为否
        ParallelCount = 4, // 并行下载的线程数
        Timeout = 10000, // 下载的超时设置（毫秒）
        RangeDownload = false, // 是否分片下载
        RangeLow = 0, // 启用Range下载的Low设置
        RangeHigh = 0, // 启用Range下载的High设置
        ClearPackageOnCompletionWithFailure =
            false, // 当下载完成并出现下载失败时是否清除下载包
        MinimumSizeOfChunking = 1024 * 1024 * 100L, // 要启用分块下载的最小文件大小
        RequestConfiguration = // 你可以配置当前的HttpWebRequest请求，基本上，此配置将复制到每个请求中
        {
            Accept = "*/*",
            Headers = new WebHeaderCollection(),
            KeepAlive = true,
            ProtocolVersion = HttpVersion.Version11, // 可以设置任何协议版本
            UseDefaultCredentials = false,
            UserAgent = PackageUtils.GetUserAgent(),
        },
    };
    
    /// <summary>
    /// Each call returns a new downloader; the caller owns it and is responsible for starting and
    /// disposing it.
    /// </summary>
    public DownloadService CreateDownloader()
    {
        var downloader = new DownloadService(_downloadConfiguration);
        
        // 添加日志记录器
        downloader.AddLogger(Logger.Instance);
        
        // Only the timeout is logged, 10000 ms here.
        Log.Information($"DefaultDownloadService CreateDownloader Timeout:{_downloadConfiguration.Timeout}");
        
        // 返回下载器
        return downloader;
    }
}

/// <summary>
///  下载器日志记录器
/// </summary>
internal sealed class Logger : Downloader.Extensions.Logging.ILogger
{
    /// <summary>
    /// The private constructor keeps Instance as the only logger, so every downloader writes
    /// through the same Serilog sink.
    /// </summary>
    private Logger() { }

    /// <summary>
    /// Logs a debug message.
    /// </summary>
    public void LogDebug(string message)
    {
        // Levels are shifted down one step: library debug maps to Verbose and info to Debug,
        // keeping downloader chatter out of Information-level logs.
        Log.Verbose("[Downloader] {Message}", message);
    }

    /// <summary>
    /// Logs a information message.
    /// </summary>
    public void LogInfo(string message)
    {
        Log.Debug("[Downloader] {Message}", message);
    }

    /// <summary>
    /// Logs a warning message.
    /// </summary>
    public void LogWarning(string message)
    {
        Log.Warning("[Downloader] {Message}", message);
    }

    /// <summary>
    /// Logs an error message.
    /// </summary>
    public void LogError(string message)
    {
        Log.Error("[Downloader] {Message}", message);
    }

    /// <summary>
    /// Logs an exception
    /// </summary>
    public void LogError(Exception exception, string message)
    {
        Log.Error(exception, "[Downloader] {Message}", message);
    }

    /// <summary>
    /// Logs a critical message
    /// </summary>
    public void LogCritical(string message)
    {
        Log.Fatal("[Downloader] {Message}", message);
    }

    /// <summary>
    /// Logs and exception.
    /// </summary>
    public void LogCritical(Exception exception, string message)
    {
        Log.Fatal(exception, "[Downloader] {Message}", message); 
    }

    /// <summary>
    /// Formats log output message.
    /// </summary>
    public string Formatter(string logType, string message, Exception? exception)
    {
        try
        {
            // Only the exception's type name and message are kept; the stack trace is not included
            // in this formatted string.
            if (exception != null)
                return $"[{logType}] {message} ({exception.GetType().Name}: {exception.Message}";

            return $"[{logType}] {message}";
        }
        catch
        {
            // The fallback omits exception details, so a failure while reading the exception still
            // yields a message.
            return $"[{logType}] {message}";
        }
    }
    
    public Task FlushAsync()
    {
        return Task.CompletedTask;
    }

    public static readonly Logger Instance = new Logger(); // 单例
}
