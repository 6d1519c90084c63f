/*
 * Downloads a file by working through a URL's domain ring one attempt at a time, and records which
 * domain and attempt succeeded for report_back statistics. Each attempt asks the
 * CdnFailoverRegistry for advice (URL, domain, ring index, HTTPDNS flag), removes any leftover
 * destination file, downloads, then reports success or failure back to the registry so its
 * counters can move the ring. DownloadAsync uses a downloader object and forwards its progress
 * through ProgressChanged. DownloadFileAsync calls a one-shot helper and raises no progress. Both
 * write the shared last-success fields that the parameterless BuildReportFields reads.
 */
using Common.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Net
{
    /// <summary>
    /// CDN 故障转移下载辅助：多域名轮询 + <c>report_back</c> 统计字段。
    /// </summary>
    public class CdnFailoverDownloadHelper
    {
        /// <summary>
        /// Source of the attempt budget and per-attempt advice, and the sink for every success or
        /// failure report.
        /// </summary>
        private readonly CdnFailoverRegistry _failoverManager;
        /// <summary>最后一次成功命中的故障转移建议（含实际 Domain）。</summary>
        private FailoverAdvice _lastSuccessfulAdvice;
        /// <summary>
        /// Zero-based attempt index of the last success, so a first-try success is recorded as 0,
        /// not 1.
        /// </summary>
        private int _lastSuccessfulRetryCount;

        /// <summary>
        /// Raised with total bytes if known, bytes so far, and percentage if known; only
        /// DownloadAsync feeds it, through OnProgressChanged.
        /// </summary>
        public event Action<long?, long, double?> ProgressChanged;

        public CdnFailoverDownloadHelper(CdnFailoverRegistry failoverManager)
        {
            _failoverManager = failoverManager;
        }

        /// <summary>
        /// Any download on this instance may overwrite these fields; before any success it reports
        /// a miss, a count of 0 and an empty domain.
        /// </summary>
        public Dictionary<string, object> BuildReportFields()
        {
            return BuildReportFields(_lastSuccessfulAdvice, _lastSuccessfulRetryCount);
        }

        /// <summary>
        ///     按指定的一次下载结果构建 report_back 字段。可选传入 <paramref name="advice"/>，规避多线程下「最后一次成功」串台。
        ///     未命中 CDN 规则（<c>DomainIndex</c> 小于 0 或无建议）时记为未命中。
        /// </summary>
        public static Dictionary<string, object> BuildReportFields(FailoverAdvice advice, int retryCount)
        {
            // Index -1 stands for the primary or an unregistered host, so only a success on a
            // backup domain counts as matched. Example: advice with DomainIndex 1 and retryCount 4
            // gives matched, count 4 and that backup's name.
            bool hit = advice != null && advice.DomainIndex >= 0;
            bool useHttpDns = advice?.UseHttpDns ?? false;
            return new Dictionary<string, object>
            {
                [ReportFieldsCdnFailover.KeyIsCdnFailover] = hit
                    ? ReportFieldsCdnFailover.RuleMatched
                    : ReportFieldsCdnFailover.RuleMissed,
                [ReportFieldsCdnFailover.KeyCdnCnt] = retryCount,
                [ReportFieldsCdnFailover.KeyCdnDomain] = advice?.Domain ?? string.Empty,
                [ReportFieldsCdnFailover.KeyCdnHttpdns] = useHttpDns,
            };
        }

        /// <summary>
        ///     异步多域名轮询下载。使用单线程简化下载器，并转发其进度事件。
        /// </summary>
        public async Task<string> DownloadAsync(string downloadUrl, string destFilePath, CancellationToken ct)
        {
            // The registry returns at least 3, or domains × 3 for a registered ring; for example,
            // a primary plus two backups gives 9 attempts.
            int maxRetries = _failoverManager.GetMaxRetries(downloadUrl);
            Exception lastError = null;

            for (int attempt = 0; attempt < maxRetries; attempt++)
            {
                // Checked before any advice is taken, so a cancelled token ends the rotation
                // without reporting a failure.
                if (ct.IsCancellationRequested)
                    throw new TaskCanceledException();

                // With isCdn true, a registered host advances one domain every three attempts from
                // the current one, and the third try on each domain may ask for HTTPDNS.
                var advice = _failoverManager.GetAdvice(downloadUrl, true, attempt);
                Serilog.Log.Information(
                    PortalDownloadDiagnosticsCommon.CdnFailoverAttemptLogTemplate,
                    attempt, advice.Domain, advice.UseHttpDns);

                // A custom handler is built only when the advice asks for HTTPDNS; null leaves the
                // downloader on its default resolution.
                SocketsHttpHandler handler = advice.UseHttpDns ? HttpDnsHook.CreateHandler() : null;

                try
                {
                    // Clears a partial file from an earlier attempt so the next domain starts from
                    // zero; any error here is swallowed and the attempt goes ahead.
                    File.Delete(destFilePath);
                }
                catch { }

                try
                {
                    using (var downloader = SimpleDownloadHelper.CreateSimpleDownloader(
                        advice.Url, destFilePath, ct, handler))
                    {
                        // Subscribed per downloader, which the using block disposes at the end of
                        // this attempt.
                        downloader.ProgressChanged += OnProgressChanged;

                        await downloader.StartDownload();

                        var result = downloader.DestinationFilePath;
                        // An empty path is a domain failure without an exception: lastError is
                        // left as it was, and if no attempt ever throws, the method ends by
                        // returning null.
                        if (!string.IsNullOrEmpty(result))
                        {
                            // Recorded before returning so the parameterless BuildReportFields
                            // reflects this download.
                            _lastSuccessfulAdvice = advice;
                            _lastSuccessfulRetryCount = attempt;
                            // Lets the ring clear this domain's failure count and count toward
                            // switching back to the primary.
                            _failoverManager.ReportSuccess(advice);
                            return result;
                        }

                        _failoverManager.ReportFailure(advice);
                    }
                }
                catch (IOException ioEx)
                    when (ioEx.Message.Contains("because it is being used by another process",
                              StringComparison.OrdinalIgnoreCase))
                {
                    // 不要继续覆写已被其它进程打开的文件；结束本次尝试。
                    Serilog.Log.Error(ioEx, PortalDownloadDiagnosticsCommon.SimpleDownloadDestinationFileLockedLog);
                    // Rethrowing leaves the loop, so no further domains are tried and nothing is
                    // reported to the registry.
                    throw;
                }
                catch (UnauthorizedAccessException uaEx)
                {
                    // 不要继续覆写受保护目录；结束本次尝试。
                    Serilog.Log.Error(uaEx, PortalDownloadDiagnosticsCommon.SimpleDownloadDestinationAccessDeniedLog);
                    throw;
                }
                catch (Exception ex) when (!(ex is OperationCanceledException && ct.IsCancellationRequested))
                {
                    // Cancellation of ct is excluded by the filter and propagates; any other
                    // exception, including an OperationCanceledException while ct is not
                    // cancelled, counts against this domain and the loop moves on.
                    lastError = ex;
                    _failoverManager.ReportFailure(advice);
                    Serilog.Log.Error(ex, ThreadDownloadHelper.CdnDownloadFailedLogTemplate,
                        attempt, advice.Domain);
                }
            }

            // Reached only after every attempt has failed.
            Serilog.Log.Warning(ThreadDownloadHelper.CdnAllRetriesFailedLogTemplate,
                maxRetries, lastError?.Message);

            // Only the last exception is rethrown; earlier ones survive only in the log.
            if (lastError != null)
                throw lastError;

            return null;
        }

        /// <summary>
        ///     异步多域名轮询下载。备选方案，通过 <c>SimpleDownloadHelper.DownloadFile</c> 下载。
        /// </summary>
        public async Task<string> DownloadFileAsync(string downloadUrl, string destFilePath, CancellationToken ct)
        {
            int maxRetries = _failoverManager.GetMaxRetries(downloadUrl);
            Exception lastError = null;

            for (int attempt = 0; attempt < maxRetries; attempt++)
            {
                if (ct.IsCancellationRequested)
                    throw new TaskCanceledException();

                var advice = _failoverManager.GetAdvice(downloadUrl, true, attempt);
                Serilog.Log.Information(
                    PortalDownloadDiagnosticsCommon.CdnFailoverAttemptLogTemplate,
                    attempt, advice.Domain, advice.UseHttpDns);

                SocketsHttpHandler handler = advice.UseHttpDns ? HttpDnsHook.CreateHandler() : null;

                try
                {
                    File.Delete(destFilePath);
                }
                catch { }

                try
                {
                    // One-shot download with no progress events; a non-empty path is success, as
                    // in DownloadAsync.
                    var result = await SimpleDownloadHelper.DownloadFile(
                        advice.Url, ct, destFilePath, handler);

                    if (!string.IsNullOrEmpty(result))
                    {
                        _lastSuccessfulAdvice = advice;
                        _lastSuccessfulRetryCount = attempt;
                        _failoverManager.ReportSuccess(advice);
                        return result;
                    }

                    // DownloadFile returns null on cancellation too, which is no domain failure.
                    if (ct.IsCancellationRequested)
                        throw new TaskCanceledException();

                    // Reached only for an empty result while the token is not cancelled.
                    _failoverManager.ReportFailure(advice);
                }
                catch (IOException ioEx) when (ioEx.Message.Contains("because it is being used by another process", StringComparison.OrdinalIgnoreCase))
                {
                    // 不要继续覆写已被其它进程打开的文件；结束本次尝试。
                    Serilog.Log.Error(ioEx, PortalDownloadDiagnosticsCommon.SimpleDownloadDestinationFileLockedLog);
                    throw;
                }
                catch (UnauthorizedAccessException uaEx)
                {
                    // 不要继续覆写受保护目录；结束本次尝试。
                    Serilog.Log.Error(uaEx, PortalDownloadDiagnosticsCommon.SimpleDownloadDestinationAccessDeniedLog);
                    throw;
                }
                catch (Exception ex) when (!(ex is OperationCanceledException && ct.IsCancellationRequested))
                {
                    lastError = ex;
                    _failoverManager.ReportFailure(advice);
                    Serilog.Log.Error(ex, ThreadDownloadHelper.CdnDownloadFailedLogTemplate,
                        attempt, advice.Domain);
                }
            }

            Serilog.Log.Warning(ThreadDownloadHelper.CdnAllRetriesFailedLogTemplate,
                maxRetries, lastError?.Message);

            if (lastError != null)
                throw lastError;

            return null;
        }

        /// <summary>
        /// Relays each downloader's progress to this helper's subscribers; the call is dropped when
        /// there are none.
        /// </summary>
        private void OnProgressChanged(long? totalBytes, long bytesDownloaded, double? progressPercentage)
        {
            ProgressChanged?.Invoke(totalBytes, bytesDownloaded, progressPercentage);
        }
    }
}
