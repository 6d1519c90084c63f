/*
 * Wraps one WebView2 control with its CoreWebView2 setup, navigation filtering, request header
 * rewriting and a bridge that hands page messages to a WebviewBridgeMsgHandler built around this
 * wrapper. GetOrCreateWebView must run before the control is usable: it builds the control, wires
 * the events, injects the landing-page script and maps the virtual hosts to local folders.
 * NavigationCompleted completes a one-shot task that WaitFirstLoadReady awaits. Release either
 * keeps the control for reuse by pointing it at the empty page or detaches its handlers and closes
 * it, depending on CanReuse.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using Common;
using PrideNo.Helpers;
using Common.Helpers;
using Serilog;
using Common.Extensions;
using Windows.Storage;
using Common.Utils;
using PrideNo.Webview;

namespace PrideNo.Services;

public class WebViewWrapper : IWebviewBridgeMsgHandler
{
    /// <summary>
    /// Chooses the path Release takes; the manager clears it before calling Release to make a
    /// reusable wrapper close instead of being kept.
    /// </summary>
    internal bool CanReuse;
    /// <summary>
    /// Set on the first GetOrCreateWebView call with initProject true, so the developer tools
    /// window opens at most once per wrapper.
    /// </summary>
    private bool openDevTool = false;
    /// <summary>
    /// Completed by the first NavigationCompleted and never replaced, so WaitFirstLoadReady only
    /// reflects the first load in this wrapper's lifetime, even after reuse.
    /// </summary>
    private TaskCompletionSource<bool> loadCompleted = new TaskCompletionSource<bool>();
    private WebView2 webview;

    private WebviewBridgeMsgHandler msgHandler;

    /// <summary>
    /// Set by RegisterExtNavigatingHandler and cleared by Release; a true result from it cancels
    /// the navigation.
    /// </summary>
    private Func<string, bool> externalNavigateHandler;

    public WebViewWrapper(bool canReuse)
    {
        msgHandler = new WebviewBridgeMsgHandler(this);
        CanReuse = canReuse;
    }

    public async Task WaitFirstLoadReady()
    {
        // The wait on the first load is given a three-second limit through WithTimeoutAsync.
        await loadCompleted.Task.WithTimeoutAsync(TimeSpan.FromSeconds(3));
    }

    internal async Task<WebView2> GetOrCreateWebView(bool initProject = true)
    {
        try
        {
            // A control is rebuilt when absent or when its core was never initialized, so an
            // earlier failed initialization is tried again on the next call.
            if (webview == null || webview.CoreWebView2 == null)
            {
                webview = new WebView2();
                webview.DefaultBackgroundColor = (Windows.UI.Color)Application.Current.Resources["WebViewBackgroundColor"];
                webview.NavigationCompleted += this.NavigationCompleted;
                webview.NavigationStarting += this.NavigationStarting;
                var enviroment = await WebView2Helper.GetEnviroment();
                await webview.EnsureCoreWebView2Async(enviroment);
                if (webview.CoreWebView2 != null)
                {
                    WebView2Helper.UpdateSettings(webview);
                    // Only requests matching the virtual host filter raise WebResourceRequested,
                    // so the header rewrite applies to that host's content.
                    webview.CoreWebView2.AddWebResourceRequestedFilter(Constants.WebviewVirtualHost, CoreWebView2WebResourceContext.All);
                    webview.CoreWebView2.WebResourceRequested += this.CoreWebView2WebResourceRequested;
                    var directory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    Console.WriteLine("EvsaRia AppBpath: " + directory);
                    string filePath;
                    filePath = directory + "/PrideNo";
                    // Outside production the pages and scripts come from the UniWallpaperUI folder
                    // under the application base instead of PrideNo.
                    if (!RuntimeUtils.IsProduction())
                    {
                        filePath = directory + "/UniWallpaperUI";
                    }
                    var uri = new Uri((filePath + "/Scripts/EvsaRiaLandingPage.js"));
                    var file = await StorageFile.GetFileFromPathAsync((filePath + "/Scripts/EvsaRiaLandingPage.js"));
                    var text = await FileIO.ReadTextAsync(file);
                    // Registered before the host mappings and before any navigation, so the
                    // landing-page script runs on every document this core creates from then on.
                    await webview.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(text);
                    webview.CoreWebView2.SetVirtualHostNameToFolderMapping(Constants.WebviewVirtualHost,
                        filePath, CoreWebView2HostResourceAccessKind.Allow);
                    webview.CoreWebView2.SetVirtualHostNameToFolderMapping(Constants.LocalhostUdwHost,
                        DirectoryHelper.WriteLocation(WriteLocationType.DataLocation), CoreWebView2HostResourceAccessKind.Allow);
                    webview.WebMessageReceived += this.WebView2_WebMessageReceived;
                }
            }
            // Preloading passes initProject false, so a preloaded wrapper opens dev tools later,
            // when GetWebViewWrapper calls this again with the default true.
            if (!openDevTool && initProject)
            {
                openDevTool = true;
                if (RuntimeUtils.IsProduction() == false && RuntimeUtils.IsStaging() == false)
                {
                    webview.CoreWebView2?.OpenDevToolsWindow();
                }
            }
        }
        catch (Exception e)
        {
            // Failures are logged and not rethrown; the caller gets whatever control is in the
            // field, which may be a new control whose core did not initialize.
            Serilog.Log.Error(e, "WebviewManagerService.GetWebviewHandle:");
        }
        return webview;
    }

    private void WebView2_WebMessageReceived(WebView2 sender, CoreWebView2WebMessageReceivedEventArgs args)
    {
        this.msgHandler.NoticeJsMsg(args.WebMessageAsJson);
    }

    public WebView2? GetWebview()
    {
        return webview;
    }

    public WebviewBridgeMsgHandler GetMsgHandler()
    {
        return msgHandler;
    }

    public void Release()
    {
        // Cleared on both paths so a reused control never calls a handler left by its previous
        // owner.
        this.externalNavigateHandler = null;
        // A reusable wrapper keeps its control and event handlers and only navigates to the empty
        // page, so its event hookups stay live for the next user.
        if (CanReuse)
        {
            if (webview != null)
            {
                webview.Source = new Uri(Constants.EmptyPageUrl);
            }
            this.msgHandler.Release();
            return;
        }
        // The closing path detaches each handler it attached before closing, so none of this
        // wrapper's handlers stay on the closed control.
        if (webview != null)
        {
            if (webview.CoreWebView2 != null)
            {
                webview.CoreWebView2.WebResourceRequested -= this.CoreWebView2WebResourceRequested;
            }
            webview.NavigationCompleted -= this.NavigationCompleted;
            webview.NavigationStarting -= this.NavigationStarting;
            webview.WebMessageReceived -= this.WebView2_WebMessageReceived;
            webview.Close();
        }
        this.msgHandler.Release();
    }

    private void CoreWebView2WebResourceRequested(CoreWebView2 sender, CoreWebView2WebResourceRequestedEventArgs args)
    {
        // The request's scheme and host are copied into both Origin and EvsaRia-Origin; an empty
        // result leaves the headers as they were.
        var origin = UriHelper.GetSchemeAndHost(args.Request.Uri);
        if (origin.IsNullOrEmpty() == false)
        {
            args.Request.Headers.SetHeader("Origin", origin);
            args.Request.Headers.SetHeader("EvsaRia-Origin", origin);
        }
    }

    void NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
    {
        Log.Information("WebviewManagerService.NavigationStarting:{url}", args.Uri);
        // Order matters: virtual-host pages are always allowed, then the registered handler may
        // cancel, then deep links are rerouted to MainRouterService and cancelled; anything else
        // proceeds.
        if (UriHelper.IsVirtualHost(args.Uri))
        {
            args.Cancel = false;
            return;
        }
        if (this.externalNavigateHandler != null)
        {
            if (this.externalNavigateHandler(args.Uri))
            {
                args.Cancel = true;
                return;
            }
        }
        if (UriHelper.IsDeeplink(args.Uri))
        {
            App.GetService<MainRouterService>().NavigateTo(args.Uri);
            args.Cancel = true;
        }
    }

    public void RunJavaScript(string msg)
    {
        if (webview != null)
        {
            // The script's result is not awaited, and nothing runs when the control or its core is
            // absent.
            webview.CoreWebView2?.ExecuteScriptAsync(msg);
        }
    }

    private void NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
    {
        Log.Information("WebviewManagerService.NavigationCompleted:{url}", sender.Source);
        // SetResult throws on an already completed task, so later navigations, such as those after
        // reuse, skip it; the navigation's success is not checked.
        if (!this.loadCompleted.Task.IsCompleted)
        {
            loadCompleted.SetResult(true);
        }
    }

    public void RegisterExtNavigatingHandler(Func<string, bool> handler)
    {
        this.externalNavigateHandler = handler;
    }
}
