/*
 * Keeps a small pool of reusable WebViewWrapper instances. PreloadWebViewWrapper warms one up on
 * the empty page and parks it in the idle list. GetWebViewWrapper hands out an idle one, builds a
 * new pooled one, or builds an untracked standalone one. RecycleWebView returns a reusable wrapper
 * to the idle list only while idle plus in-use wrappers stay under MAX_WEBVIEW_COUNT; otherwise it
 * fully releases it.
 */
using Common.Extensions;

namespace ElbeLix.Services.WebView;

public class WebViewManagerService
{
    /// <summary>
    /// Idle wrappers whose control already exists, ready to hand out; filled by preloading and
    /// recycling.
    /// </summary>
    private readonly List<WebViewWrapper> list = new();

    /// <summary>
    /// Reusable wrappers currently handed out; they count toward the cap when a recycled wrapper
    /// asks to rejoin the idle list.
    /// </summary>
    private readonly List<WebViewWrapper> tmpWebViewWrapper = new();

    private const int MAX_WEBVIEW_COUNT = 2;

    public async Task PreloadWebViewWrapper()
    {
        Serilog.Log.Information("PreloadWebviewWrapper: start list count:{ListCount} tmp count:{TmpCount}",
            list.Count, tmpWebViewWrapper.Count);
        // Made reusable so it can enter the idle list.
        var wrapper = new WebViewWrapper(true);
        try
        {
            // Passing false skips the devtools step, so devtools can still open on the first later
            // CreateWebView call with the default argument.
            await wrapper.CreateWebView(false);
            var webview = wrapper.GetWebview();
            if (webview is not null)
            {
                webview.Source = new Uri(Common.Constants.EmptyPageUrl);
                // Waits for the first completed navigation, bounded by a three-second timeout.
                await wrapper.WaitFirstLoadReady();
                list.Add(wrapper);
            }
            else
            {
                Serilog.Log.Error("PreloadWebviewWrapper: webview is null");
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "PreloadWebviewWrapper catch e:");
        }

        Serilog.Log.Information("PreloadWebviewWrapper: end list count:{ListCount} tmp count:{TmpCount}",
            list.Count, tmpWebViewWrapper.Count);
    }

    /// <summary>
    /// Standalone wrappers are not reusable and are not tracked, so recycling them always disposes
    /// them.
    /// </summary>
    public async Task<WebViewWrapper?> GetWebViewWrapper(bool standalone = false)
    {
        Serilog.Log.Information("webviewManager list count:{ListCount} tmp count:{TmpCount}",
            list.Count, tmpWebViewWrapper.Count);
        WebViewWrapper? wrapper;
        if (standalone)
        {
            Serilog.Log.Information("get webviewWrapper standalone");
            // 如果是独立的webview就新建一个
            wrapper = new WebViewWrapper(false);
        }
        else if (!list.IsNullOrEmpty())
        {
            // 已经过了预热阶段
            wrapper = list[0];
            list.RemoveAt(0);
            // Tracked so RecycleWebView can count it and later remove it.
            tmpWebViewWrapper.Add(wrapper);
        }
        else
        {
            // No idle wrapper exists, so a new reusable one is built and tracked as in use.
            wrapper = new WebViewWrapper(true);
            tmpWebViewWrapper.Add(wrapper);
        }

        // An idle wrapper with a live CoreWebView2 skips creation here; new wrappers build their
        // control and environment.
        await wrapper.CreateWebView();
        Serilog.Log.Information("webviewManager done list count:{ListCount} tmp count:{TmpCount}",
            list.Count, tmpWebViewWrapper.Count);
        return wrapper;
    }

    // 回收时池子和临时区的webview总数最多保留两个, 多余的直接释放
    public void RecycleWebView(WebViewWrapper? wrapper)
    {
        Serilog.Log.Information("recycleWebView start");
        if (wrapper == null)
        {
            Serilog.Log.Information("recycleWebView null wrapper");
            return;
        }

        try
        {
            if (wrapper.CanReuse)
            {
                Serilog.Log.Information(
                    "recycleWebView can reuse before release list:{ListCount} tmplist:{TmpCount}",
                    list.Count, tmpWebViewWrapper.Count);
                tmpWebViewWrapper.Remove(wrapper);
                // Counted after this wrapper left the in-use list. Example: idle 0, in use A and
                // B; recycling A gives 0 + 1 = 1, under 2, so A is pooled; recycling B then gives
                // 1 + 0 = 1, so B is pooled too.
                if (list.Count + tmpWebViewWrapper.Count >= MAX_WEBVIEW_COUNT)
                {
                    // 如果staticlist已经有足够的数目,就改成不可复用的
                    Serilog.Log.Information("recycleWebView can reuse but not add to list");
                    // Clearing CanReuse makes Release take its dispose path instead of the reset
                    // path.
                    wrapper.CanReuse = false;
                    wrapper.Release();
                }
                else
                {
                    // For a reusable wrapper, Release only loads the empty page and resets the
                    // message handler, keeping the control alive for the idle list.
                    wrapper.Release();
                    list.Add(wrapper);
                }

                Serilog.Log.Information(
                    "recycleWebView can reuse after release list:{ListCount} tmplist:{TmpCount}",
                    list.Count, tmpWebViewWrapper.Count);
            }
            else
            {
                // Non-reusable wrappers are unhooked and disposed, together with any hosting form.
                wrapper.Release();
                return;
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "recycleWebView catch e:");
        }
    }
}
