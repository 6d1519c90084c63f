/*
 * Builds and caches WebView2 browser environments: one shared default environment, plus one for
 * each distinct proxy setup, and also applies settings to a WebView2 control.
 * GetEnviromentWithProxy falls back to GetEnviroment when no proxy URL is given. Otherwise it
 * hashes the proxy settings into a key and checks a locked dictionary. On a miss it builds the
 * command-line arguments, creates an environment in a data folder named after the key, and stores
 * it. UpdateSettings reads webview.CoreWebView2, so it needs a control whose core has already been
 * initialized.
 */
using Common.Extensions;
using Common.Utils;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Win32;
using System.Text;
using System.Threading.Tasks;
using wr;
using Serilog;
using System.IO;
using System.Collections.Generic;
using static Common.Constants;
using System;

namespace ElbeLix.Helpers
{
    public static class WebView2Helper
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE whose presence is treated as the sign that the
        /// WebView2 runtime is installed.
        /// </summary>
        private const string EdgeWebView2ClientKey = @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        /// <summary>
        /// Arguments every environment starts with; proxy environments append their proxy switches
        /// after these.
        /// </summary>
        private const string DefaultBrowserArguments = "--autoplay-policy=no-user-gesture-required --disable-web-security";

        /// <summary>
        /// 检查WebView2运行时
        /// </summary>
        public static void CheckWebView2Runtime()
        {
            // Failures opening the key are logged rather than thrown, and the method returns
            // nothing, so callers only learn the result from the log.
            try
            {
                //读取注册表HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5} 
                //如果没有则记录警告
                using (var key = Registry.LocalMachine.OpenSubKey(EdgeWebView2ClientKey))
                {
                    if (key == null)
                    {
                        Log.Warning("[WebView2Helper] 未安装WebView2运行时");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "检查WebView2运行时失败");
            }
        }


        /// <summary>
        /// Stays null until a creation succeeds, so a failed CreateAsync is retried on the next
        /// call; this field is not guarded by the proxy lock.
        /// </summary>
        private static CoreWebView2Environment _defaultEnvironment;
        public static async Task<CoreWebView2Environment> GetEnviroment()
        {
            if (_defaultEnvironment != null)
            {
                return _defaultEnvironment;
            }

            var properties = new CoreWebView2EnvironmentOptions()
            {
                AdditionalBrowserArguments = DefaultBrowserArguments
            };
            // 使用WebView2临时数据目录
            var webView2Enviroment = await CoreWebView2Environment.CreateAsync(
                null,
                CommonPaths.TempWebView2Dir,
                properties);
            _defaultEnvironment = webView2Enviroment;
            return webView2Enviroment;
        }


        /// <summary>
        /// 获取带代理配置的CoreWebView2Environment环境
        /// </summary>
        /// <param name="proxyUrl">代理URL，例如：http://127.0.0.1:10808 或 socks5://127.0.0.1:1080</param>
        /// <param name="proxyBypassList">跳过代理的地址列表，逗号分隔，例如："localhost,127.0.0.1"</param>
        /// <returns>配置了代理的WebView2环境</returns>
        public static async Task<CoreWebView2Environment> GetEnviromentWithProxy(string proxyUrl, string proxyBypassList = null)
        {
            // 如果没有配置代理，返回普通环境
            if (proxyUrl.IsNullOrEmpty() || string.IsNullOrWhiteSpace(proxyUrl))
            {
                // Null, empty and whitespace-only URLs all share the default environment and its
                // data directory.
                return await GetEnviroment();
            }
            
            // 根据代理URL和旁路列表生成唯一键（使用简化的哈希）
            var cacheKey = GenerateProxyCacheKey(proxyUrl, proxyBypassList);
            
            // 检查是否已经缓存了该代理的环境
            lock (_proxyEnvironmentsLock)
            {
                // This first check returns a cached environment without awaiting anything; the
                // lock is released before the await below, since a lock cannot span an await.
                if (_proxyEnvironments.TryGetValue(cacheKey, out var cachedEnv))
                {
                    return cachedEnv;
                }
            }

            var sb = new StringBuilder(DefaultBrowserArguments);
            sb.Append(' ').Append("--proxy-server=").Append(QuoteIfNeeded(proxyUrl));

             // A null or empty bypass list adds no switch, and both give the same cache key
             // because the key uses bypass ?? empty.
             if (!proxyBypassList.IsNullOrEmpty())
             {
                 sb.Append(' ').Append("--proxy-bypass-list=").Append(QuoteIfNeeded(proxyBypassList));
             }

            var properties = new CoreWebView2EnvironmentOptions()
            {
                AdditionalBrowserArguments = sb.ToString()
            };

            // 通过子目录隔离不同代理的WebView2数据
            var proxyDataFolder = Path.Combine(CommonPaths.TempWebView2Dir, "proxy_" + cacheKey);
            
            // 确保目录存在
            try
            {
                // Each key gets its own subfolder, so different proxy setups keep their browser
                // data apart.
                Directory.CreateDirectory(proxyDataFolder);
            }
            catch (Exception dirEx)
            {
                // A directory failure is only logged; creation still goes ahead with the same
                // path.
                Log.Warning(dirEx, "创建代理WebView2数据目录失败 {DataFolder}", proxyDataFolder);
            }
            
            Log.Information("创建带代理的WebView2环境 - URL: {ProxyUrl}, Bypass: {Bypass}, DataFolder: {DataFolder}", 
                proxyUrl, proxyBypassList ?? "无", proxyDataFolder);
            
            // Creation runs outside the lock, so two callers with the same key may both reach this
            // point.
            var webView2Environment = await CoreWebView2Environment.CreateAsync(
                null,
                proxyDataFolder,
                properties);
            
            // 缓存环境
            lock (_proxyEnvironmentsLock)
            {
                // If a concurrent call stored an environment first, that one is returned and this
                // one is dropped, so every caller for a key ends up with one shared instance.
                if (_proxyEnvironments.TryGetValue(cacheKey, out var existingEnv))
                {
                    return existingEnv;
                }
                _proxyEnvironments[cacheKey] = webView2Environment;
            }
            
            return webView2Environment;
        }

        public static void UpdateSettings(WebView2 webview)
        {
            // Only production builds lose dev tools, default context menus and browser accelerator
            // keys; zoom control is disabled in every build.
            if (RuntimeUtils.IsProduction())
            {
                webview.CoreWebView2.Settings.AreDevToolsEnabled = false;
                webview.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                webview.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
            }

            webview.CoreWebView2.Settings.IsZoomControlEnabled = false;
            // Appends to the current user agent, so calling this twice on the same control appends
            // the suffix twice.
            webview.CoreWebView2.Settings.UserAgent = webview.CoreWebView2.Settings.UserAgent + wr.agv.DF() + PackageUtils.GetUserAgent();
        }


        // 用于缓存不同代理的WebView2环境实例
        private static readonly Dictionary<string, CoreWebView2Environment> _proxyEnvironments = new Dictionary<string, CoreWebView2Environment>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards every read and write of _proxyEnvironments; the dictionary compares keys
        /// case-insensitively.
        /// </summary>
        private static readonly object _proxyEnvironmentsLock = new object();

        /// <summary>
        /// 生成代理环境缓存的键，使用简化的哈希以避免Windows路径长度限制和特殊字符问题
        /// </summary>
        private static string GenerateProxyCacheKey(string proxyUrl, string bypass)
        {
            // The key is a SHA-1 hash of the UTF-8 bytes of the proxy URL, the result of
            // wr.agv.ka() and the bypass list, in that order; each byte is formatted with
            // wr.agv.kB().
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
            {
                var inputBytes = Encoding.UTF8.GetBytes(proxyUrl + wr.agv.ka() + (bypass ?? string.Empty));
                var hashBytes = sha1.ComputeHash(inputBytes);
                // 只使用前8个字节（64位），转换为十六进制字符串（16个字符）
                var sb = new StringBuilder(16);
                // SHA-1 yields 20 bytes, so the loop always stops after the first 8.
                for (int i = 0; i < 8 && i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString(wr.agv.kB()));
                }
                return sb.ToString();
            }
        }
        
        /// <summary>
        /// 为包含空格的参数值添加双引号
        /// 这样可以让双引号进入WebView2的Settings.json(有反斜杠转义),同时也是命令行标准做法
        /// </summary>
        /// <param name="value">参数值</param>
        /// <returns>添加引号后的值，如果没有空格则返回原值（避免不必要引号）</returns>
        private static string QuoteIfNeeded(string value)
        {
            // 只有包含空格时才添加引号，避免不必要的引号
            if (value.IndexOf(' ') < 0)
            {
                // Values without a space are returned unchanged. Values with a space are wrapped
                // by the wr.agv.dm() result, and each inner occurrence of it is replaced by the
                // wr.agv.kb() result.
                return value;
            }
            
            // 对值中已有的双引号进行转义
            return wr.agv.dm() + value.Replace(wr.agv.dm(), wr.agv.kb()) + wr.agv.dm();
        }
    }
}
