/*
 * Keeps a small pool of reusable WebView wrappers so pages can open without waiting for a fresh
 * WebView2 to initialize. Wrappers move from usableCache to userdCache when handed out and are
 * taken off userdCache when recycled, while standalone wrappers are tracked in neither list.
 * PreloadWebViewWrapper adds a wrapper already showing the empty page to the pool. RecycleWebView
 * closes a returned reusable wrapper instead of pooling it when two or more others are still
 * tracked.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Extensions;

namespace PrideNo.Services
{
    public class WebviewManagerService
    {
        /// <summary>
        /// Idle wrappers ready to hand out; userdCache holds the reusable wrappers currently lent
        /// out.
        /// </summary>
        private List<WebViewWrapper> usableCache = new();
        private List<WebViewWrapper> userdCache = new();

        public async Task PreloadWebViewWrapper()
        {
            Log.Information("WebviewManagerService.PreloadWebViewWrapper: [{usableCache},{userdCache}]", this.usableCache.Count, this.userdCache.Count);
            var webview = new WebViewWrapper(true);
            // The continuation is scheduled on the caller's captured synchronization context, so
            // setting Source and adding to the cache happen on that context.
            await webview.GetOrCreateWebView(false).ContinueWith(async task =>
            {
                if (task.IsCompleted)
                {
                    // Navigating to the empty page raises the first NavigationCompleted, which
                    // WaitFirstLoadReady waits for before the wrapper joins the pool.
                    webview.GetWebview().Source = new Uri(Common.Constants.EmptyPageUrl);
                    await webview.WaitFirstLoadReady();
                    this.usableCache.Add(webview);
                    Log.Information(" PreloadWebViewWrapper Finish: {usableCache},{userdCache}", this.usableCache.Count, this.userdCache.Count);
                }
                else
                {
                    Log.Error("PreloadWebViewWrapper: failed {exception}", task.Exception);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public async Task<WebViewWrapper> GetWebViewWrapper(bool standalone = false)
        {
            Log.Information("WebviewManagerService.GetWebViewWrapper: [{usableCache},{userdCache}]", this.usableCache.Count, this.userdCache.Count);
            WebViewWrapper wrapper = null;
            if (standalone)
            {
                Log.Information($"WebviewManagerService.GetWebViewWrapper: standalone");
                // Standalone wrappers have CanReuse false and are kept in neither list, so
                // recycling one just closes it.
                wrapper = new WebViewWrapper(false);
            }
            else
            {
                if (this.usableCache.IsNullOrEmpty() == false)
                {
                    // Takes the oldest idle wrapper first.
                    wrapper = this.usableCache[0];
                    this.usableCache.RemoveAt(0);
                    this.userdCache.Add(wrapper);
                }
                else
                {
                    wrapper = new WebViewWrapper(true);
                    this.userdCache.Add(wrapper);
                }
            }
            // Runs for pooled wrappers too: it skips rebuilding an initialized control but still
            // opens dev tools once for a wrapper preloaded with initProject false.
            await wrapper.GetOrCreateWebView();
            Log.Information("WebviewManagerService.GetWebViewWrapper: finish [{usableCache},{userdCache}]", this.usableCache.Count, this.userdCache.Count);
            return wrapper;
        }

        public void RecycleWebView(WebViewWrapper webviewWrapper)
        {
            Log.Information("RecycleWebView: enter");
            if (webviewWrapper == null)
            {
                Log.Information("RecycleWebView: null");
                return;
            }

            try
            {
                if (webviewWrapper.CanReuse)
                {
                    Log.Information("RecycleWebView: cache {usableCache},{userdCache}", this.usableCache.Count, this.userdCache.Count);
                    this.userdCache.Remove(webviewWrapper);
                    // Counted after this wrapper is removed; for example usable 1 and in use 2
                    // gives 1 + 1 = 2, so the wrapper is closed, while usable 0 and in use 1 gives
                    // 0, so it is reset and pooled.
                    if (this.usableCache.Count + this.userdCache.Count >= 2)
                    {
                        Log.Information("RecycleWebView: cache enough");
                        // Clearing CanReuse first makes Release take its closing path rather than
                        // only loading the empty page.
                        webviewWrapper.CanReuse = false;
                        webviewWrapper.Release();
                    }
                    else
                    {
                        webviewWrapper.Release();
                        this.usableCache.Add(webviewWrapper);
                    }
                    Log.Information("RecycleWebView: cache result {usableCache},{userdCache}", this.usableCache.Count, this.userdCache.Count);
                }
                else
                {
                    // Non-reusable wrappers, such as standalone ones, are closed by Release.
                    webviewWrapper.Release();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown to the caller.
                Log.Error("WebviewManagerService.RecycleWebView failed:{e}", e.ToString());
            }
        }
    }
}
