/*
 * Resolves host names to IP lists by querying HTTP endpoints on a set of DNS servers, and caches
 * each answer per domain with a soft refresh time and a hard expiry. LookupHostAsync returns fresh
 * cache hits directly. For a stale but still live entry it returns the old IPs and renews them in
 * the background; otherwise it waits on a per-domain semaphore before resolving.
 * RequestAndCacheAsync rechecks the cache under that semaphore, ResolveDomainAsync tries each
 * server in turn, and UpdateCache stores the first good answer. UpdateDnsServersAsync swaps in a
 * new server list, from a plain download first and otherwise from a request sent to an IP this
 * resolver looked up itself.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Security;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Net.HttpDns;

public class HttpDnsResolver
{
    /// <summary>
    /// Shared by every server query and by FetchDnsListAsyncGitHub; its 5-second timeout limits
    /// each single request, not a whole lookup across several servers.
    /// </summary>
    private readonly HttpClient httpClient;
    /// <summary>
    /// Keyed by domain name; UpdateCache replaces an entry as a whole, and an entry is removed only
    /// when a read finds it past its hard expiry.
    /// </summary>
    private readonly ConcurrentDictionary<string, DnsCacheEntry> dnsCache = new();
    /// <summary>
    /// One single-slot semaphore per domain, created on first use, so only one resolution runs for
    /// a given domain while other domains proceed in parallel.
    /// </summary>
    private readonly ConcurrentDictionary<string, SemaphoreSlim> updateLocks = new();
    /// <summary>
    /// Replaced as a whole rather than mutated, and volatile so a list set by UpdateDnsServersAsync
    /// is seen by other threads on their next read.
    /// </summary>
    private volatile DnsServerList dnsServerList;

    public HttpDnsResolver()
    {
        // Lookups use this built-in server set until UpdateDnsServersAsync succeeds.
        dnsServerList = new DnsServerList { Mainland = Env.DefaultPublicName };
        HttpMessageHandler hcHandler = new SocketsHttpHandler
        {
            PooledConnectionIdleTimeout = TimeSpan.FromSeconds(30),
            MaxConnectionsPerServer = 5,
        };
        httpClient = new HttpClient(hcHandler) { Timeout = TimeSpan.FromSeconds(5) };
    }

    public async Task<string[]?> LookupHostAsync(string domain, CancellationToken ct = default)
    {
        (string[]? ips, bool found, bool expired) = TryGetCachedIps(domain);
        if (found && !expired) return ips;

        // Read once into a local so the whole lookup uses one list even if it is swapped midway.
        DnsServerList? servers = dnsServerList;
        if (servers?.Mainland == null) return null;

        string[]? servedIps = servers.Mainland;
        if (servedIps == null || servedIps.Length == 0) return null;

        SemaphoreSlim updateLock = GetOrCreateUpdateLock(domain);

        // A found entry here is past RefreshAt but before ExpiresAt, so the caller gets the old
        // IPs at once and a fire-and-forget task renews them.
        if (found)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    // Wait(0) does not block; if a foreground resolve or another refresh already
                    // holds the lock, this refresh is skipped because that work updates the cache
                    // anyway.
                    if (!updateLock.Wait(0))
                    {
                        Serilog.Log.Information(LaResources.Ih(), domain);
                        return;
                    }
                    try
                    {
                        // CancellationToken.None, because the caller's token must not stop a
                        // refresh the caller is not waiting for.
                        await RequestAndCacheAsync(domain, servedIps, CancellationToken.None);
                        Serilog.Log.Information(LaResources.II(), domain);
                    }
                    finally { updateLock.Release(); }
                }
                catch (Exception ex) { Serilog.Log.Error(ex, LaResources.Ii(), domain); }
            });
        }
        else
        {
            // There is no usable entry, so this waits up to 6 seconds for any resolution already
            // running for this domain; once inside, RequestAndCacheAsync can reuse what that run
            // cached.
            bool lockAcquired = await updateLock.WaitAsync(TimeSpan.FromSeconds(6), ct);
            if (!lockAcquired)
            {
                if (ct.IsCancellationRequested) return null;
                Serilog.Log.Warning(LaResources.hm(), domain);
                return null;
            }

            try { return await RequestAndCacheAsync(domain, servedIps, ct); }
            finally { updateLock.Release(); }
        }

        // Reached only on the background-refresh path, and returns the stale IPs.
        return ips;
    }

    /// <summary>
    /// 更新 DNS 服务器列表
    /// </summary>
    public async Task UpdateDnsServersAsync()
    {
        // A fetch error or a rejected list falls through to the second source; if both fail, the
        // server list stays unchanged.
        try
        {
            DnsServerList? list = await FetchDnsListAsyncS3();

            if (list != null)
            {
                dnsServerList = list;
                Serilog.Log.Information(LaResources.hu(), list.Mainland);
                return;
            }
        }
        catch (Exception ex) { Serilog.Log.Warning(ex, LaResources.hV()); }

        try
        {
            // This source resolves the list host through LookupHostAsync, so it relies on the
            // current server list still answering.
            DnsServerList? list = await FetchDnsListAsyncGitHub();

            if (list != null)
            {
                dnsServerList = list;
                Serilog.Log.Information(LaResources.hv(), list.Mainland);
            }
        }
        catch (Exception ex) { Serilog.Log.Error(ex, LaResources.hW()); }
    }

    private (string[]? ips, bool found, bool expired) TryGetCachedIps(string domain)
    {
        if (dnsCache.TryGetValue(domain, out DnsCacheEntry? entry))
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            // Example: an answer with a TTL of 60 s stored at time t has RefreshAt at t+45 s and
            // ExpiresAt at t+60 s; a read at t+50 gets found and expired, and a read at t+60 drops
            // the entry.
            bool isExpired = now >= entry.RefreshAt;
            bool isDead = now >= entry.ExpiresAt;

            if (!isDead) return (entry.IPs, true, isExpired);

            Serilog.Log.Information(LaResources.cC(), domain, entry.ExpiresAt);

            // The dead entry is deleted, so the caller takes the blocking path.
            _ = dnsCache.TryRemove(domain, out _);
        }

        return (null, false, true);
    }

    private void UpdateCache(string domain, string[] ips, int ttlSeconds)
    {
        TimeSpan ttl = TimeSpan.FromSeconds(ttlSeconds);
        // A ttlSeconds of 0 sets both times to now, so the next read already treats the entry as
        // dead.
        TimeSpan refreshInterval = TimeSpan.FromSeconds(ttlSeconds * 0.75);
        DateTimeOffset now = DateTimeOffset.UtcNow;

        dnsCache[domain] = new DnsCacheEntry
        {
            IPs = ips,
            ExpiresAt = now + ttl,
            RefreshAt = now + refreshInterval,
        };

        Serilog.Log.Information(LaResources.cc(), domain, ips, ttlSeconds, refreshInterval.TotalSeconds);
    }

    private async Task<string[]?> RequestAndCacheAsync(string domain, string[] servedIps, CancellationToken ct)
    {
        (string[]? cachedIps, bool found, bool expired) = TryGetCachedIps(domain);
        // Checked again after the lock is taken, so a caller that waited behind another resolution
        // returns its result instead of querying again.
        if (found && !expired)
        {
            Serilog.Log.Information(LaResources.hN(), domain);
            return cachedIps;
        }

        (string[]? ips, int ttl) lr = await ResolveDomainAsync(domain, servedIps, ct);

        // An empty or failed answer leaves any existing entry untouched.
        if (lr.ips != null && lr.ips.Length > 0)
        {
            UpdateCache(domain, lr.ips, lr.ttl);
            return lr.ips;
        }

        return null;
    }

    private async Task<(string[]? ips, int ttl)> ResolveDomainAsync(string domain, string[] servedIps, CancellationToken ct)
    {
        Serilog.Log.Information(LaResources.hn(), domain, servedIps);

        Exception? last = null;
        // Servers are tried in list order and the first valid answer wins; a later server is
        // contacted only after an error, a non-200 status, null JSON or a non-matching answer.
        foreach (string serverIp in servedIps)
        {
            try
            {
                ct.ThrowIfCancellationRequested();

                string requestUrl = $"{LaResources.ac()}{serverIp}{LaResources.hO()}{domain}";

                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, requestUrl);

                // The two credential headers are sent only when both values are non-empty.
                if (!string.IsNullOrEmpty(Env.secretId) && !string.IsNullOrEmpty(Env.secretKey))
                {
                    // 使用 TryAddWithoutValidation 避免自动编码
                    _ = request.Headers.TryAddWithoutValidation(LaResources.ho(), Env.secretId);
                    _ = request.Headers.TryAddWithoutValidation(LaResources.hP(), Env.secretKey);
                }

                using HttpResponseMessage response = await httpClient.SendAsync(request, ct);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    string err = $"{LaResources.hp()}{serverIp}{LaResources.hQ()}{(int)response.StatusCode}";
                    Serilog.Log.Error(LaResources.hq(), err);
                    last = new HttpRequestException(err);
                    continue;
                }

                string json = await response.Content.ReadAsStringAsync(ct);
                RecordResult? httpDns = JsonSerializer.Deserialize<RecordResult>(json);

                if (httpDns == null)
                {
                    Serilog.Log.Error(LaResources.hR(), serverIp, json);
                    last = new JsonException(LaResources.hr());
                    continue;
                }

                // The answer is accepted only if it names the exact requested domain and carries
                // at least one address.
                if (httpDns.Domain == domain && httpDns.Addrs != null && httpDns.Addrs.Length > 0)
                {
                    Serilog.Log.Information(LaResources.hS(), serverIp, domain, httpDns.Addrs, httpDns.Ttl);
                    return (httpDns.Addrs, httpDns.Ttl);
                }

                Serilog.Log.Error(LaResources.hs(), httpDns.Status, httpDns.Desc, serverIp, domain, httpDns.Domain, json);
                last = new Exception(LaResources.hT() + serverIp);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // An HttpClient timeout is also an OperationCanceledException, but with ct not
                // cancelled it reaches the general catch below and the next server is tried.
                return (null, 0);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, LaResources.ht(), serverIp);
                last = ex;
            }
        }

        if (ct.IsCancellationRequested) return (null, 0);

        // last holds only the most recent failure; errors from earlier servers appear only in
        // their own log lines.
        Serilog.Log.Error(LaResources.hU(), domain, last?.Message);
        return (null, 0);
    }

    /// <summary>
    /// 获取 HttpDNS 云端 IP 列表：优先 S3，失败则走 GitHub
    /// </summary>
    private static async Task<DnsServerList?> FetchDnsListAsyncS3()
    {
        string url = Env.HttpDnsListUrl;

        using HttpClient client = new HttpClient();
        // Uses its own short-lived client; any exception propagates to UpdateDnsServersAsync.
        client.Timeout = TimeSpan.FromSeconds(5);

        string raw = await client.GetStringAsync(url);

        return Base64ToDnsServerList(raw);
    }

    /// <summary>
    /// 取获取 HttpDNS 云端 IP 列表：S3 失败则走 GitHub
    /// </summary>
    private async Task<DnsServerList?> FetchDnsListAsyncGitHub()
    {
        Uri parsed = new Uri(Env.HttpDnsListUrl);
        string host = parsed.Host;

        string[]? heIps = await LookupHostAsync(host, CancellationToken.None);

        if (heIps == null || heIps.Length == 0)
        {
            Serilog.Log.Error(LaResources.hl(), host);
            return null;
        }

        // Only the first returned address is used.
        string ip = heIps[0];

        // The IP replaces the host name in the URL, and the Host header set next carries the
        // original name so the server still sees it.
        string url = $"{parsed.Scheme}{LaResources.hM()}{ip}{parsed.PathAndQuery}";

        using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
        request.Headers.Host = host;

        using HttpResponseMessage response = await httpClient.SendAsync(request);
        // A non-success status throws, and UpdateDnsServersAsync catches and logs it.
        response.EnsureSuccessStatusCode();

        string raw = await response.Content.ReadAsStringAsync();

        return Base64ToDnsServerList(raw);
    }

    internal static DnsServerList? Base64ToDnsServerList(string base64)
    {
        // The payload is base64-encoded UTF-8 JSON.
        if (string.IsNullOrWhiteSpace(base64)) return null;

        byte[] bytes;
        try { bytes = Convert.FromBase64String(base64.Trim()); }
        catch (FormatException ex)
        {
            Serilog.Log.Error(ex, LaResources.cD());
            return null;
        }

        string jsonString = System.Text.Encoding.UTF8.GetString(bytes);
        // Malformed JSON throws JsonException here instead of returning null;
        // UpdateDnsServersAsync catches it.
        DnsServerList? list = JsonSerializer.Deserialize<DnsServerList>(jsonString);

        // 熔断保护：如果下发的 mainland 为空，拒接这份脏名单
        if (list == null || list.Mainland == null || list.Mainland.Length == 0)
        {
            Serilog.Log.Error(LaResources.cd(), jsonString);
            return null;
        }

        return list;
    }

    /// <summary>
    /// Under contention GetOrAdd can run the factory more than once, but only one semaphore is
    /// stored and returned per domain.
    /// </summary>
    private SemaphoreSlim GetOrCreateUpdateLock(string domain) => updateLocks.GetOrAdd(domain, _ => new SemaphoreSlim(1, 1));
}
