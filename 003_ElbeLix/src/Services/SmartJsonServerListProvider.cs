/*
 * Supplies SteamKit with CM server records fetched through the app's EngineClient service.
 * FetchServerListAsync reads the "result" array of that response into CmServerDto objects, maps
 * each one to a ServerRecord and caches the list on the instance. Later calls return that cache. A
 * failure returns an empty sequence and leaves the cache unset, so the next call tries again.
 * TryCreateAsync builds an instance and primes this cache before handing it out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SteamKit2.Discovery;
using Serilog;
using ElbeLix.Net;
using Common;
using Newtonsoft.Json.Linq;


// ReSharper disable RedundantUsingDirective
using Microsoft.Extensions.DependencyInjection;

namespace ElbeLix.Services
{
    public sealed class SmartJsonServerListProvider : IServerListProvider
    {
        /// <summary>
        /// Stays null until a fetch parses successfully; after that it is returned as is and never
        /// refreshed.
        /// </summary>
        private IReadOnlyList<ServerRecord> _cachedEndpoints;

        private SmartJsonServerListProvider() { }

        /// <summary>
        /// 后台轻量初始化版本，避免阻塞 DI 构造函数。
        /// </summary>
        public static async Task<SmartJsonServerListProvider> TryCreateAsync()
        {
            var provider = new SmartJsonServerListProvider();
            // This fetch fills _cachedEndpoints on the new instance, so the returned provider
            // answers later calls from memory.
            var endpoints = (await provider.FetchServerListAsync().ConfigureAwait(false)).ToList();
            if (endpoints.Count == 0)
            {
                Log.Warning("[DoH] 未能拉取 Steam CM 列表，跳过预加载");
                // The caller gets null when the fetch failed or produced zero records.
                return null!;
            }
            Log.Information("[DoH] 预加载完成，节点数={Count}", endpoints.Count);
            return provider;
        }

        /// <summary>
        /// Reports the current time on every read, not the time of the last fetch.
        /// </summary>
        public DateTime LastServerListRefresh => DateTime.UtcNow;

        /// <summary>
        /// SteamKit 首次连接时会调用此方法。
        /// </summary>
        public async Task<IEnumerable<ServerRecord>> FetchServerListAsync()
        {
            // 已有缓存，直接返回
            if (_cachedEndpoints != null)
            {
                Log.Information("[DoH] 已有缓存节点 {Count} 个", _cachedEndpoints.Count);
                return _cachedEndpoints;
            }

            try
            {
                var resp = await App.GetService<EngineClient>().GetSteamCmServersAsync().ConfigureAwait(false);
                if (!resp.IsSuccess || resp.Data == null)
                {
                    Log.Warning("[DoH] 获取 Steam CM 列表失败: {Msg}", resp.ErrMsg);
                    return Enumerable.Empty<ServerRecord>();
                }
                // A missing or non-array "result" makes the cast yield null.
                var result = resp.Data["result"] as JArray;
                if (result == null)
                {
                    Log.Warning("[DoH] 解析列表失败");
                    return Enumerable.Empty<ServerRecord>();
                }
                // An empty array still sets a non-null, empty cache, so later calls return nothing
                // without fetching again.
                var dtos = result.ToObject<List<CmServerDto>>() ?? new();
                _cachedEndpoints = dtos.Select(b =>
                MapToServerRecord(b)).ToList();
                Log.Information("[DoH] 拉取成功，共 {Count} 个节点", _cachedEndpoints.Count);
                Log.Information("服务器列表1 {List}", _cachedEndpoints);
                return _cachedEndpoints;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "[DoH] FetchServerListAsync 异常");
                return Enumerable.Empty<ServerRecord>();
            }
        }

        /// <summary>
        /// Completes at once without storing the given endpoints, so the list comes only from the
        /// fetch.
        /// </summary>
        public Task UpdateServerListAsync(IEnumerable<ServerRecord> endpoints)
            => Task.CompletedTask;

        private static ServerRecord MapToServerRecord(CmServerDto b)
        {
            // The type comparison ignores case; any other type, including the empty default,
            // becomes a DNS socket record.
            return string.Equals(b.Type, ServerType.Websockets.GetStringValue(), StringComparison.OrdinalIgnoreCase)
                ? ServerRecord.CreateWebSocketServer(b.Endpoint)
                : ServerRecord.CreateDnsSocketServer(b.Endpoint);
        }
    }
}
