/*
 * Holds one domain ring, a primary plus ordered backups, and decides for each attempt which domain
 * a download uses and whether HTTPDNS is asked for. GetAdvice maps an attempt number onto the
 * ring, starting at the current domain and spending three attempts per domain. ReportFailure and
 * ReportSuccess keep per-domain failure counts and a shared success count: 10 failures on the
 * current domain move it one step along the ring, and 20 successes while on a backup move it back
 * to the primary. The ring arrays are read under a lock, while the current index and counters
 * change through Interlocked. With no backups, every advice picks the primary and both reports do
 * nothing.
 */
using Common.Net.HttpDns;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Common.Net
{
    /// <summary>
    /// CDN 故障转移管理器：管理多个 CDN 域名之间的切换逻辑。
    /// 线程安全，支持失败阈值触发、成功自动重置、反向切换。
    /// </summary>
    public class CdnFailoverManager
    {
        /// <summary>
        /// 每个域名累计失败达到该次数后切换到下一个域名。
        /// </summary>
        const int FailureThresholdPerDomain = 10;
        /// <summary>
        /// 故障转移后连续成功达到该次数后切回主域名。
        /// </summary>
        const int SwitchBackAfterPrimarySuccess = 20;
        /// <summary>
        /// HTTPDNS 轮换阈值。
        /// </summary>
        const int HttpDnsRotateThreshold = 2;
        /// <summary>
        /// Attempts spent on one domain before GetAdvice moves on; sub-try 2, the third, is the one
        /// that may use HTTPDNS.
        /// </summary>
        const int RetryPerDomain = 3;

        string _primaryDomain = string.Empty;
        string[] _backupDomains = System.Array.Empty<string>();
        /// <summary>
        /// Guards the primary and backup fields so GetAdvice takes both from the same SetDomainRing
        /// call.
        /// </summary>
        readonly object _domainLock = new object();

        /// <summary>
        /// 当前域名索引。-1 表示使用原始 domain，0..N-1 对应 backupDomains 下标。
        /// </summary>
        int _currentDomainIndex = -1;
        /// <summary>
        /// 连续成功次数（达到 <see cref="SwitchBackAfterPrimarySuccess"/> 时触发反向切换）。
        /// </summary>
        int _consecutiveSuccessCount;

        /// <summary>
        /// Failure counts keyed by exact, case-sensitive domain name; SetDomainRing replaces the
        /// whole dictionary.
        /// </summary>
        ConcurrentDictionary<string, DomainState> _domainStates = new ConcurrentDictionary<string, DomainState>();

        /// <summary> 域名总数 = backupDomains.Length + 1（含原始 domain）。 </summary>
        public int DomainCount
        {
            get
            {
                // Both branches give backups + 1, so the count is at least 1.
                if (_backupDomains.Length == 0) return 1;
                return _backupDomains.Length + 1;
            }
        }

        /// <summary>
        /// 设置域名环：主域名 + 有序备用域名列表。
        /// </summary>
        public void SetDomainRing(string primaryDomain, string[] backupDomains)
        {
            lock (_domainLock)
            {
                // A null primary becomes empty, and GetAdvice then names the URL's own host
                // instead.
                _primaryDomain = primaryDomain ?? string.Empty;
                // Cloned so later changes to the caller's array cannot alter the ring; snapshots
                // already taken elsewhere keep the old array.
                _backupDomains = (backupDomains != null && backupDomains.Length > 0)
                    ? (string[])backupDomains.Clone()
                    : System.Array.Empty<string>();
            }

            // A new ring starts on the primary with zeroed counters; these resets run after the
            // lock is released.
            Interlocked.Exchange(ref _currentDomainIndex, -1);
            Interlocked.Exchange(ref _consecutiveSuccessCount, 0);
            // Discards every per-domain failure count, including those of domains kept in the new
            // ring.
            _domainStates = new ConcurrentDictionary<string, DomainState>();
        }

        /// <summary>
        ///     获取当前应使用的下载 URL 和故障转移建议。
        ///     <para>
        ///     HTTPDNS 开关跟随 <see cref="HttpDnsManager.IsOpen"/>（全局 dnspod 启用状态）：
        ///     dnspod 可用时，仅在每个域名的第三次重试（retryCount % 3 == 2）开启 dnspod A 记录优选；
        ///     dnspod 不可用则全程纯 DNS 直连。
        ///     </para>
        /// </summary>
        public FailoverAdvice GetAdvice(string rawUrl, int retryCount)
        {
            string primary;
            string[] backup;
            lock (_domainLock)
            {
                backup = _backupDomains;
                primary = _primaryDomain;
            }

            string rawHost = ExtractHost(rawUrl);
            int totalDomains = backup.Length + 1;
            // Splits the attempt into a domain step and a sub-try; for example, retryCount 7 gives
            // step 2 and sub-try 1.
            int currentApiRetryCnt = retryCount / RetryPerDomain;
            int currentSubRetryCnt = retryCount % RetryPerDomain;

            // True only for sub-try 2, i.e. attempts 2, 5, 8 and so on, and only while HTTPDNS is
            // open.
            bool useHttpDns = HttpDnsManager.IsOpen && currentSubRetryCnt >= RetryPerDomain - 1;

            int startDomainIndex = System.Threading.Volatile.Read(ref _currentDomainIndex);
            int offset;
            int selectedDomainIndex;
            if (backup.Length == 0)
            {
                offset = 0;
                selectedDomainIndex = -1;
            }
            else
            {
                // Ring positions: 0 is the primary and k is backup k-1; rot is the current
                // domain's position, so attempt 0 starts there.
                int rot = startDomainIndex < 0 ? 0 : startDomainIndex + 1;
                // Example: backups [a, b] with current index 0 (a) give rot 1; attempts 0-2 land
                // on offset 1 (a), 3-5 on offset 2 (b), 6-8 on offset 0 (primary), and then the
                // ring wraps.
                offset = totalDomains == 0 ? 0 : (rot + currentApiRetryCnt) % totalDomains;
                selectedDomainIndex = offset == 0 ? -1 : (offset - 1) % backup.Length;
            }

            if (selectedDomainIndex == -1)
            {
                // On the primary the URL is passed on unrewritten; the domain is the configured
                // primary, or the URL's host when none is set.
                string domain = string.IsNullOrEmpty(primary) ? rawHost : primary;
                return new FailoverAdvice(rawUrl, domain, -1, useHttpDns);
            }

            string domainName = backup[selectedDomainIndex % backup.Length];
            // If the URL cannot be rebuilt, ReplaceHost returns it unchanged while Domain still
            // names the backup.
            string apiUrl = ReplaceHost(rawUrl, domainName);
            return new FailoverAdvice(apiUrl, domainName, selectedDomainIndex, useHttpDns);
        }

        /// <summary>
        ///     报告下载失败。
        ///     当前域名累计失败达到阈值时，自动切换到下一个域名。HTTP_DNS 开关随
        ///     <see cref="HttpDnsManager.IsOpen"/> 全局决策，本方法只维护域名层状态机。
        /// </summary>
        public void ReportFailure(FailoverAdvice advice)
        {
            string[] backup;
            lock (_domainLock)
            {
                backup = _backupDomains;
            }

            // With no backups there is nowhere to switch, so no state is kept.
            if (backup.Length == 0)
                return;

            DomainState state = GetOrCreateState(advice.Domain);
            // Counted for the advice's domain even when the check below returns early; only a
            // success on that domain, its becoming current or SetDomainRing clears the count.
            int curFailCnt = Interlocked.Increment(ref state.FailCount);
            int curIdx = System.Threading.Volatile.Read(ref _currentDomainIndex);

            // Only failures on the current domain can switch; advice that rotated onto another
            // domain, or came before another thread switched, only adds to counts.
            if (advice.DomainIndex != curIdx)
                return;

            if (curFailCnt >= FailureThresholdPerDomain)
            {
                // One step along the ring: primary (-1) goes to backup 0, backup i to i+1, and the
                // last backup back to the primary.
                int startDomain = curIdx + 1;
                if (startDomain >= backup.Length)
                    startDomain = -1;

                string failed = advice.Domain;
                string newDomain = startDomain == -1 ? _primaryDomain : backup[startDomain];

                // Clears the new domain's count, not the failed one's, and zeroes the success
                // counter.
                ResetDomainState(startDomain, backup);
                Serilog.Log.Warning(
                    PortalDownloadDiagnosticsCommon.CdnDomainSwitchedDueToFailuresLogTemplate,
                    failed, newDomain, curFailCnt);
            }
        }

        /// <summary>
        /// 报告下载成功。重置失败计数；处于备用域名时连续成功累计到 20 次后切回主域名。
        /// </summary>
        public void ReportSuccess(FailoverAdvice advice)
        {
            string[] backup;
            lock (_domainLock)
            {
                backup = _backupDomains;
            }

            if (backup.Length == 0)
                return;

            DomainState state = GetOrCreateState(advice.Domain);
            Interlocked.Exchange(ref state.FailCount, 0);

            // Shared by all domains and cleared only by ResetDomainState or SetDomainRing, so
            // failures between successes do not reset it, and successes on the primary add to it
            // too.
            int curSucCnt = Interlocked.Increment(ref _consecutiveSuccessCount);
            // Example: after a switch to a backup, the 20th success counted since that switch
            // returns the ring to the primary.
            if (System.Threading.Volatile.Read(ref _currentDomainIndex) != -1 &&
                curSucCnt >= SwitchBackAfterPrimarySuccess)
            {
                ResetDomainState(-1, backup);
                Serilog.Log.Information(
                    PortalDownloadDiagnosticsCommon.CdnDomainSwitchBackToPrimaryLogTemplate,
                    curSucCnt, advice.Domain);
            }
        }

        /// <summary>
        /// 替换 URL 中的域名部分，保留路径和查询参数。
        /// </summary>
        public static string ReplaceHost(string rawUrl, string newHost)
        {
            // Empty input, an unparseable URL or a builder error all give back rawUrl unchanged.
            if (string.IsNullOrEmpty(rawUrl) || string.IsNullOrEmpty(newHost))
                return rawUrl;

            if (!System.Uri.TryCreate(rawUrl, System.UriKind.Absolute, out System.Uri uri))
            {
                Serilog.Log.Warning(PortalDownloadDiagnosticsCommon.CdnReplaceHostUriParseFailedLogTemplate, rawUrl);
                return rawUrl;
            }

            try
            {
                // UriBuilder keeps scheme, port, path, query and fragment and changes only the
                // host; an invalid host throws UriFormatException.
                var builder = new System.UriBuilder(uri);
                builder.Host = newHost;
                return builder.Uri.AbsoluteUri;
            }
            catch (System.UriFormatException fmtEx)
            {
                Serilog.Log.Warning(fmtEx, PortalDownloadDiagnosticsCommon.CdnReplaceHostUriBuilderFailedLogTemplate, rawUrl);
                return rawUrl;
            }
        }

        // ---- 内部方法 ----

        void ResetDomainState(int newDomainIndex, string[] backup)
        {
            // An out-of-range index falls back to the primary (-1).
            if (newDomainIndex < -1 || newDomainIndex >= backup.Length)
                newDomainIndex = -1;

            string domain;
            if (newDomainIndex == -1)
                domain = _primaryDomain;
            else
                domain = backup[newDomainIndex];

            // The count reset is skipped when the chosen name is null or empty.
            if (!string.IsNullOrEmpty(domain))
            {
                DomainState state = GetOrCreateState(domain);
                Interlocked.Exchange(ref state.FailCount, 0);
            }

            // Index and success count are written as two separate steps, not one atomic update.
            Interlocked.Exchange(ref _currentDomainIndex, newDomainIndex);
            Interlocked.Exchange(ref _consecutiveSuccessCount, 0);
        }

        DomainState GetOrCreateState(string domain)
        {
            // One state object per name; all callers share whichever instance the dictionary
            // stores.
            return _domainStates.GetOrAdd(domain, _ => new DomainState());
        }

        /// <summary>
        /// Case-insensitive match against the whole ring, read without _domainLock; the registry
        /// uses it to find the ring that owns a backup domain.
        /// </summary>
        internal bool ContainsDomain(string domain)
        {
            if (string.Equals(_primaryDomain, domain, StringComparison.OrdinalIgnoreCase))
                return true;
            foreach (string b in _backupDomains)
            {
                if (string.Equals(b, domain, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        static string ExtractHost(string url)
        {
            // Input that is not an absolute URL is returned whole and used as the host.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri parsed))
                return parsed.Host;

            return url;
        }

        class DomainState
        {
            /// <summary>
            /// A field, not a property, so Interlocked can take it by ref.
            /// </summary>
            public int FailCount;
        }
    }

    /// <summary>
    /// 单次下载的故障转移建议。
    /// </summary>
    public class FailoverAdvice
    {
        /// <summary>
        /// 实际下载 URL（可能已替换域名）。
        /// </summary>
        public string Url;
        /// <summary>
        /// The host actually used; the registry looks up the owning ring by this name when reports
        /// come in.
        /// </summary>
        public string Domain;
        /// <summary>
        /// -1 for the primary or an unregistered host; otherwise an index into the backup array of
        /// the ring in effect when the advice was made.
        /// </summary>
        public int DomainIndex;
        public bool UseHttpDns;

        public FailoverAdvice(string url, string domain, int domainIndex, bool useHttpDns)
        {
            Url = url;
            Domain = domain;
            DomainIndex = domainIndex;
            UseHttpDns = useHttpDns;
        }
    }
}
