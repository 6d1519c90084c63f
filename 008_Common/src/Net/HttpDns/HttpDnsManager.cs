using Common.Net.HttpDns;
using Serilog;
using 授权运行;
using 日志系统;
using 验证授权;

namespace Common.Net.HttpDns
{
    /// <summary>
    /// HTTPDNS 管理器
    /// </summary>
    public static class HttpDnsManager
    {
        private static HttpDnsResolver? _resolver;
        private static volatile bool _isOpen;
        private static int _initialized;

        /// <summary>DNS 拦截是否已开启</summary>
        public static bool IsOpen => _isOpen;

        /// <summary>
        /// 初始化管理器（幂等，多次调用无副作用）
        /// 后台任务负责更新服务器列表
        /// </summary>
        public static void Init()
        {
            // Only the first caller swaps 0 to 1 and builds the resolver; later or concurrent
            // callers return at once, so Init can run from several threads without creating a
            // second resolver.
            if (Interlocked.CompareExchange(ref _initialized, 1, 0) != 0)
                return;

            _resolver = new HttpDnsResolver();
            _isOpen = true;
            // 后台任务：更新服务器列表
            _ = Task.Run(async () =>
            {
                // The server list update runs in the background and is not awaited, so early
                // lookups can run before it finishes; a failure is only logged and leaves the
                // override open.
                try { await _resolver.UpdateDnsServersAsync(); }
                catch (Exception ex)
                {
                    Log.Error(ex, Name.腾讯.IH());
                }
            });
            Log.Information(Name.腾讯.cB());
        }

        /// <summary>
        /// 设置 DNS 拦截状态
        /// </summary>
        /// <param name="open">true 开启 / false 关闭</param>
        public static void SetOpen(bool open)
        {
            _isOpen = open;
            Log.Information(Name.腾讯.cb(), open);
        }

        /// <summary>
        /// 解析域名，返回候选 IP 列表
        /// 若拦截未开启或解析器未初始化，返回 null（不拦截）
        /// </summary>
        /// <param name="domain">待解析域名</param>
        /// <param name="ct">取消令牌</param>
        /// <returns>IP 列表；null = 不拦截</returns>
        public static async Task<string[]?> ResolveAsync(string domain, CancellationToken ct = default)
        {
            // Null means the system resolver should be used, not that the host failed to resolve.
            if (!_isOpen || _resolver is null) return null;
            return await _resolver.LookupHostAsync(domain, ct);
        }

        /// <summary>
        /// 从解析结果中随机取一个 IP（前 3 个中选）
        /// </summary>
        public static string? PickRandomIp(string[]? ips)
        {
            if (ips is null || ips.Length == 0) return null;
            // The pick is limited to the first three addresses; with five returned, Next(3) yields
            // index 0, 1 or 2.
            var count = Math.Min(ips.Length, 3);
            return ips[Random.Shared.Next(count)];
        }
    }
}
