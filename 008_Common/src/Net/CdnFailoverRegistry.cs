/*
 * Maps each registered primary host, ignoring case, to its own CdnFailoverManager and routes
 * download calls to it by the URL's host. GetMaxRetries sizes a caller's attempt loop, GetAdvice
 * picks the domain for each attempt, and ReportSuccess and ReportFailure feed outcomes back to the
 * owning ring. Hosts with no ring get a three-attempt budget and advice that leaves the URL
 * unchanged, and reports for domains found in no ring are ignored.
 */
using Common.Net.HttpDns;
using System;
using System.Collections.Concurrent;

namespace Common.Net
{
    /// <summary>
    ///     多域名（含 CDN 主域与兜底 HTTP 直连）故障转移注册表。
    ///     业务层根据下载 URL 所属的"域"查找对应管理器，取下一个可用域（可选再经 <c>HttpDnsManager</c> 换 A 记录）。
    /// </summary>
    public class CdnFailoverRegistry
    {
        /// <summary>
        /// Keys are primary domains only; backups are found by scanning, in FindManager.
        /// </summary>
        private readonly ConcurrentDictionary<string, CdnFailoverManager> _managers =
            new ConcurrentDictionary<string, CdnFailoverManager>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 注册一个域名环。key 为主域名（通常从 URL 提取）。
        /// </summary>
        /// <param name="primaryDomain">主域名</param>
        /// <param name="backupDomains">按优先级排序的兜底域名</param>
        public void Register(string primaryDomain, string[] backupDomains)
        {
            // An empty primary cannot key a ring, so the call is ignored.
            if (string.IsNullOrEmpty(primaryDomain))
                return;

            // Reuses the manager for an existing primary, and SetDomainRing then resets it to the
            // primary with zeroed counts, so registering again discards failover state.
            var manager = _managers.GetOrAdd(primaryDomain, _ => new CdnFailoverManager());
            manager.SetDomainRing(primaryDomain, backupDomains);

            Serilog.Log.Information("CdnFailoverRegistry: 注册域名环 {Primary} → 兜底 {Backups}",
                primaryDomain, string.Join(", ", backupDomains ?? Array.Empty<string>()));
        }

        /// <summary>
        ///     查找指定 URL 对应的故障转移建议。自动提取 URL 中的域名匹配注册表。
        ///     <para>
        ///     当未命中任何已注册 CDN 域时（<paramref name="isCdn"/> 为 false 或注册表中无对应条目），
        ///     仅在全局 dnspod 已启用且为每轮第三次重试（retryCount % 3 == 2）时，
        ///     把 <see cref="FailoverAdvice.UseHttpDns"/> 设为 true。
        ///     </para>
        /// </summary>
        public FailoverAdvice GetAdvice(string rawUrl, bool isCdn, int retryCount)
        {
            string host = ExtractHost(rawUrl);
            // Only primary keys are searched, so a URL already pointing at a backup host takes the
            // unregistered path below.
            if (isCdn && _managers.TryGetValue(host, out var manager))
                return manager.GetAdvice(rawUrl, retryCount);

            // Same rule as the manager uses: HTTPDNS only on attempts 2, 5, 8 and so on, while
            // HTTPDNS is open.
            bool useHttpDns = HttpDnsManager.IsOpen && (retryCount % 3) >= 2;
            return new FailoverAdvice(rawUrl, host, -1, useHttpDns);
        }

        /// <summary>
        /// 根据 URL 获取域名数量（用于计算重试次数）。
        /// </summary>
        public int GetDomainCount(string rawUrl)
        {
            string host = ExtractHost(rawUrl);
            // An unregistered host counts as a single domain.
            return _managers.TryGetValue(host, out var manager) ? manager.DomainCount : 1;
        }

        /// <summary>
        /// 根据 URL 获取总重试次数 = 域名数 × 每域名重试次数。
        /// 如果没有注册，返回默认重试次数 3。
        /// </summary>
        public int GetMaxRetries(string rawUrl)
        {
            string host = ExtractHost(rawUrl);
            const int DefaultRetryPerDomain = 3;

            if (_managers.TryGetValue(host, out var manager))
            {
                int domainCnt = manager.DomainCount;
                // DomainCount is at least 1, so this is domains × 3; for example, 3 domains give
                // 9.
                int max = domainCnt > 0 ? domainCnt * DefaultRetryPerDomain : DefaultRetryPerDomain;
                Serilog.Log.Information("CdnFailoverRegistry: {Host} 注册域名 {Cnt}, 总重试 {Max}",
                    host, domainCnt, max);
                return max;
            }

            Serilog.Log.Information("CdnFailoverRegistry: {Host} 未注册, 默认重试 {Max}", host, DefaultRetryPerDomain);
            return DefaultRetryPerDomain;
        }

        public void ReportFailure(FailoverAdvice advice)
        {
            // Looked up by the domain actually used, so outcomes on backups still reach the ring
            // that owns them.
            var manager = FindManager(advice.Domain);
            manager?.ReportFailure(advice);
        }

        public void ReportSuccess(FailoverAdvice advice)
        {
            var manager = FindManager(advice.Domain);
            manager?.ReportSuccess(advice);
        }

        private CdnFailoverManager FindManager(string domain)
        {
            if (_managers.TryGetValue(domain, out var m))
                return m;

            // Linear scan for a ring listing the domain as primary or backup; if several do, the
            // first one enumerated wins.
            foreach (var kv in _managers)
            {
                if (kv.Value.ContainsDomain(domain))
                    return kv.Value;
            }

            return null;
        }

        private static string ExtractHost(string url)
        {
            // Input that is not an absolute URL is returned whole and used as the host.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri parsed))
                return parsed.Host;

            return url;
        }
    }
}
