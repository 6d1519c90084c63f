/*
 * Wraps a WinForms WebView2 control hosted in a given parent control or, if there is none, in its
 * own NoBorderForm. CreateWebView builds the control lazily: it picks a default or proxy
 * environment, injects a script on every document, maps two virtual hosts and hooks navigation,
 * resource-request and message events. Incoming web messages are passed to a
 * WebviewBridgeMsgHandler. Navigation is filtered so virtual-host URLs always proceed, an optional
 * external handler may cancel, and deep links go to MainRouterService. Release either resets the
 * page for reuse or unhooks and disposes everything, depending on CanReuse.
 */
using System.Drawing;
using System.Windows.Forms;
using Common.Extensions;
using Common.Helpers;
using Common.Utils;
using ElbeLix.Helpers;
using ElbeLix.Webview;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace ElbeLix.Services.WebView;

public class WebViewWrapper : IWebviewBridgeMsgHandler
{
    /// <summary>
    /// Changed by the pool manager; selects which path Release takes.
    /// </summary>
    internal bool CanReuse;
    /// <summary>
    /// Set on the first CreateWebView call with reload true, so the devtools check runs at most
    /// once per wrapper.
    /// </summary>
    private bool devtoolOpened;
    /// <summary>
    /// Created only when no parent was given; disposed and cleared by a non-reusable Release.
    /// </summary>
    private NoBorderForm? noBorderForm;
    private readonly Control? parent;
    private readonly string? proxyUrl;
    private readonly string? proxyBypassList;
    /// <summary>
    /// Completed by the first NavigationCompleted and never reset, so later waits on a pooled
    /// wrapper return at once.
    /// </summary>
    private TaskCompletionSource<bool> firstLoadReadySource = new();
    private WebView2? webview;
    private readonly WebviewBridgeMsgHandler msgHandler;
    
    /// <summary>
    /// Returns true to cancel a navigation; cleared by every Release.
    /// </summary>
    private Func<string, bool>? NavigatingHandler;

    /// <summary>
    /// No parent and no proxy, so the control lives in a NoBorderForm with the default environment.
    /// </summary>
    public WebViewWrapper(bool canReuse) : this(canReuse, null, null, null)
    {
    }

    public WebViewWrapper(bool canReuse, Control? parent, string? proxyUrl = null, string? proxyBypassList = null)
    {
        // The handler gets this wrapper through its IWebviewBridgeMsgHandler interface.
        msgHandler = new WebviewBridgeMsgHandler(this);
        CanReuse = canReuse;
        this.parent = parent;
        this.proxyUrl = proxyUrl;
        this.proxyBypassList = proxyBypassList;
    }

    public async Task WaitFirstLoadReady()
    {
        await firstLoadReadySource.Task.WithTimeoutAsync(TimeSpan.FromSeconds(3), false);
    }

    internal async Task<WebView2?> CreateWebView(bool reload = true)
    {
        try
        {
            // Skips creation when a working control exists; if the control exists without
            // CoreWebView2, a fresh control is built and added.
            if (webview is null || webview.CoreWebView2 is null)
            {
                Control ctlParent;
                if (parent is not null)
                {
                    // The parent needs a window handle before it can host the control.
                    if (!parent.IsHandleCreated)
                        parent.CreateControl();
                    ctlParent = parent;
                }
                else
                {
                    noBorderForm ??= new NoBorderForm();
                    // Showing the form creates its handle so the child control can initialize.
                    if (!noBorderForm.IsHandleCreated)
                        noBorderForm.Show();
                    ctlParent = noBorderForm;
                }

                webview = new WebView2
                {
                    Dock = DockStyle.Fill,
                    DefaultBackgroundColor = Color.FromArgb(218, 225, 231)
                };
                ctlParent.Controls.Add(webview);
                
                // Hooked before initialization so the first navigation is seen and can complete
                // firstLoadReadySource.
                webview.NavigationCompleted += OnNavigationCompleted;
                webview.NavigationStarting += OnNavigationStarting;
                // A blank or whitespace proxyUrl uses the default environment; otherwise the proxy
                // environment with the bypass list is used.
                CoreWebView2Environment env = string.IsNullOrWhiteSpace(proxyUrl)
                    ? await WebView2Helper.GetEnviroment()
                    : await WebView2Helper.GetEnviromentWithProxy(proxyUrl, proxyBypassList);
                await webview.EnsureCoreWebView2Async(env);
                if (webview.CoreWebView2 is not null)
                {
                    WebView2Helper.UpdateSettings(webview);
                    // The wildcard filter over all contexts routes every request through
                    // WebResource_Requested.
                    webview.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
                    webview.CoreWebView2.WebResourceRequested += WebResource_Requested;
                    // This folder serves both the injected script and the "resource" virtual host;
                    // outside production another folder is used.
                    var workDictory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/JS/");
                    if(!Common.Utils.RuntimeUtils.IsProduction())
                        workDictory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "サンプル_Resources/JS/");
                    try
                    {
                        var jsFileLocation = System.IO.Path.Combine(workDictory, "wallpaper-inject.js");
                        if (File.Exists(jsFileLocation))
                        {
                            // The script is registered before any later navigation, so it runs in
                            // each new document.
                            var js = File.ReadAllTextAsync(jsFileLocation);
                            await webview.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(await js);
                        }
                        else
                            Serilog.Log.Warning("inject wallpaper sdk js was not found, path: {Path}", jsFileLocation);
                        
                    }
                    catch (Exception e)
                    {
                        Serilog.Log.Error(e, "CreateWebView inject js err");
                    }
                    // Mapping errors are caught separately so the message event below is still
                    // hooked.
                    try
                    {
                        webview.CoreWebView2.SetVirtualHostNameToFolderMapping(
                            "resource",
                            workDictory,
                            CoreWebView2HostResourceAccessKind.Allow);
                        webview.CoreWebView2.SetVirtualHostNameToFolderMapping(
                            "userFile",
                            DirectoryHelper.WriteLocation(WriteLocationType.UserFile),
                            CoreWebView2HostResourceAccessKind.Allow);
                    }
                    catch (Exception e)
                    {
                        Serilog.Log.Error(e, "CreateWebView setVirtualHost err");
                    }
                    webview.WebMessageReceived += WebMessageReceived;
                }
            }

            // Devtools open only outside production and staging; the flag is set even when nothing
            // opens.
            if (!devtoolOpened && reload == true)
            {
                devtoolOpened = true;
                if (!Common.Utils.RuntimeUtils.IsProduction() && !Common.Utils.RuntimeUtils.IsStaging())
                {
                    webview?.CoreWebView2?.OpenDevToolsWindow();
                }
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "CreateWebview catch e:");
        }

        return webview;
    }

    private void WebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        try
        {
            // The raw JSON text is handed on unparsed.
            msgHandler.NoticeJsMsg(e.WebMessageAsJson);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "WebView2 receive message failed.");
        }
    }

    public WebView2? GetWebview()
    {
        return webview;
    }

    public WebviewBridgeMsgHandler GetMsgHandler()
    {
        return msgHandler;
    }

    /// <summary>
    /// The reusable path keeps the control, form and event hooks so the pool can hand the same
    /// instance out again.
    /// </summary>
    public void Release()
    {
        NavigatingHandler = null;
        if (CanReuse)
        {
            if (webview is not null)
            {
                try
                {
                    // Setting Source starts a navigation to the empty page.
                    webview.Source = new Uri(Common.Constants.EmptyPageUrl);
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "webviewWrapper release set emptypage catch e:");
                }
            }

            msgHandler.Release();
            return;
        }

        if (webview is not null)
        {
            try
            {
                if (webview.CoreWebView2 is not null)
                {
                    webview.CoreWebView2.WebResourceRequested -= WebResource_Requested;
                }
                webview.NavigationCompleted -= OnNavigationCompleted;
                webview.NavigationStarting -= OnNavigationStarting;
                webview.WebMessageReceived -= WebMessageReceived;
                webview.Dispose();
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "webview release catch e:");
            }

            // Cleared so a later CreateWebView would build a new control.
            webview = null;
        }

        if (noBorderForm is not null)
        {
            try
            {
                noBorderForm.Hide();
                noBorderForm.Dispose();
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "noBorderForm release catch e:");
            }

            noBorderForm = null;
        }

        msgHandler.Release();
    }

    private void WebResource_Requested(object? sender, CoreWebView2WebResourceRequestedEventArgs e)
    {
        // The request's own scheme and host become its origin headers; requests yielding no origin
        // are left as is.
        string origin = Common.Helpers.UriHelper.GetSchemeAndHost(e.Request.Uri);
        if (!origin.IsNullOrEmpty())
        {
            e.Request.Headers.SetHeader("x-origin-scheme-and-host", origin);
            e.Request.Headers.SetHeader("origin", origin);
        }
    }

    private void OnNavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
    {
        Serilog.Log.Information("WallpaperWebView start navigating : {URL}", e.Uri);
        // Order matters: virtual-host URLs are allowed before the external handler is asked, and
        // the handler is asked before deep links are routed.
        if (Common.Helpers.UriHelper.IsVirtualHost(e.Uri))
        {
            e.Cancel = false;
            return;
        }
        if (NavigatingHandler is not null && NavigatingHandler(e.Uri))
        {
            e.Cancel = true;
            return;
        }
        
        if (Common.Helpers.UriHelper.IsDeeplink(e.Uri))
        {
            // The deep link is routed inside the app and the web view stays on its page.
            App.GetService<MainRouterService>().NavigateTo(e.Uri);
            e.Cancel = true;
            return;
        }
    }

    public void RunJavaScript(string msg)
    {
        if (webview is not null)
        {
            // Fire-and-forget: the script result is ignored, and nothing runs while CoreWebView2
            // is null.
            _ = webview.CoreWebView2?.ExecuteScriptAsync(msg);
        }
    }

    private void OnNavigationCompleted(object? sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        var url = (sender as WebView2)?.Source?.ToString() ?? "unknow";
        Serilog.Log.Information("WallpaperWebView navigation completed: {URL}", url);
        // Guarded because SetResult throws on an already completed source.
        if (!firstLoadReadySource.Task.IsCompleted)
            firstLoadReadySource.SetResult(true);
    }

    public void RegisterExtNavigatingHandler(Func<string, bool> handler)
    {
        // Replaces any earlier handler; Release clears it.
        this.NavigatingHandler = handler;
    }

    internal NoBorderForm? GetNoBorderForm()
    {
        // Null when a parent was given or after a non-reusable Release.
        return noBorderForm;
    }
    
}
