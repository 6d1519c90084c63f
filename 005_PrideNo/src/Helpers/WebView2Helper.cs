/*
 * Checks at startup that the WebView2 runtime is registered, offers to open the install page when
 * it is not, and otherwise starts the one-time background probe. It also creates a single shared
 * CoreWebView2Environment on first request and keeps it in a static field, so every later caller
 * gets the same instance with the same browser arguments and data folder. UpdateSettings reads
 * webview.CoreWebView2 directly, so it needs the control's core to exist before it is called.
 */
using System;
using System.Threading.Tasks;
using static Common.Constants;
using Common.Utils;
using PrideNo.Gui.Views;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Serilog;
using Windows.System;

namespace PrideNo.Helpers
{
    public static class WebView2Helper
    {
        private const string WebView2RuntimesSubKey =
            "SOFTWARE\\WOW6432Node\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";

        private static CoreWebView2Environment? _environment;

        /// <summary>
        /// Being async void, callers cannot await this or see when the probe finishes.
        /// </summary>
        public static async void CheckWebView2Runtime()
        {
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey(WebView2RuntimesSubKey);
                // Whether this registry key can be opened under HKLM is the only installation test
                // made here.
                if (key == null)
                {
                    var result = await App.GetService<MainWindow>().ShowMessageDialogAsync(
                        "需要 WebView2", "应用需要 WebView 2 才能正常使用", true, null, false, "取消",
                        "前往安装", 540);
                    if (result == ContentDialogResult.Primary)
                        _ = Launcher.LaunchUriAsync(new Uri(RemoteUrls.DownLoadWebView2Url));
                    // A missing runtime skips the probe; if the registry read throws, the error is
                    // logged and the probe still runs.
                    return;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "检查后台更新失败");
            }

            await WebView2ProbeHelper.ProbeAsync();
        }

        public static async Task<CoreWebView2Environment> GetEnviroment()
        {
            // After the first successful creation, the same environment is returned, and later
            // changes to the wallpaper arguments have no effect on it.
            if (_environment != null) return _environment;

            var coreWebView2EnvironmentOptions = new CoreWebView2EnvironmentOptions()
            {
                AdditionalBrowserArguments = PreLoadWallpaper.GetArguments()
            };
            // A null browser folder makes WebView2 use the installed runtime; user data goes to
            // the app's temp WebView2 directory.
            _environment =
                await CoreWebView2Environment.CreateWithOptionsAsync(null, CommonPaths.TempWebView2Dir,
                    coreWebView2EnvironmentOptions);
            return _environment;
        }

        /// <summary>
        /// 根据是否为生产环境，更新 WebView2 设置
        /// </summary>
        public static void UpdateSettings(WebView2 webview)
        {
            // Production builds hide dev tools, the default context menu and browser shortcut
            // keys; zoom is turned off in every build.
            if (RuntimeUtils.IsProduction())
            {
                webview.CoreWebView2.Settings.AreDevToolsEnabled = false;
                webview.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                webview.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
            }

            webview.CoreWebView2.Settings.IsZoomControlEnabled = false;
            // The app token is appended to the existing agent string rather than replacing it.
            webview.CoreWebView2.Settings.UserAgent =
                webview.CoreWebView2.Settings.UserAgent + " EvsaRiaWebView2/" + PackageUtils.GetUserAgent();
        }
    }
}
