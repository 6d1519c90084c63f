// Stand-in for the "Downloader" package (not served by NuGet here): only the members the client calls.
using System;
using System.Net;

namespace Downloader
{
    /// <summary>
    /// Settings of a <see cref="DownloadService"/>. The stand-in downloads in one stream: the chunk
    /// and parallel settings are kept but have no effect (the callers chunk only at 100 MB and more).
    /// </summary>
    public class DownloadConfiguration
    {
        /// <summary>Bytes read from the stream at a time.</summary>
        public int BufferBlockSize { get; set; } = 1024;
        public int ChunkCount { get; set; } = 1;
        /// <summary>Further tries after a failed one.</summary>
        public int MaxTryAgainOnFailover { get; set; } = 0;
        public long MaximumMemoryBufferBytes { get; set; }
        public bool ParallelDownload { get; set; }
        public int ParallelCount { get; set; }
        /// <summary>Milliseconds one read (or the response headers) may take.</summary>
        public int Timeout { get; set; } = 1000;
        /// <summary>With true only the bytes RangeLow..RangeHigh are asked for.</summary>
        public bool RangeDownload { get; set; }
        public long RangeLow { get; set; }
        public long RangeHigh { get; set; }
        /// <summary>With true the file is deleted when the download fails.</summary>
        public bool ClearPackageOnCompletionWithFailure { get; set; }
        public long MinimumSizeOfChunking { get; set; }
        public RequestConfiguration RequestConfiguration { get; set; } = new RequestConfiguration();
    }

    /// <summary>
    /// What every request of a download carries.
    /// </summary>
    public class RequestConfiguration
    {
        public string Accept { get; set; } = "*/*";
        public bool KeepAlive { get; set; }
        public Version ProtocolVersion { get; set; } = HttpVersion.Version11;
        public bool UseDefaultCredentials { get; set; }
        public string UserAgent { get; set; }
        public WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();
    }
}
