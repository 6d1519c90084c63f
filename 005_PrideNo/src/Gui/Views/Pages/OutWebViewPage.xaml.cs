/*
 * Hosts a WebView2 that shows a URL taken from the navigation parameter or from SetWebUrl, falling
 * back to CommonConstants.WebFirstpage when none is set. The URL is applied on Loaded, after the
 * core is initialized, and Back navigation follows the WebView's own history.
 */
using System;
using PrideNo.Helpers;
using PrideNo.Interface;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;

namespace PrideNo.Gui.Views.Pages
{
    public sealed partial class OutWebViewPage : Page, IPageBack
    {
        private String url;
        public OutWebViewPage()
        {
            this.InitializeComponent();
            this.Loaded += OutWebViewPage_Loaded;
            this.Unloaded += OutWebViewPage_Unloaded;
        }

        public void SetWebUrl(string url) {
            this.url = url;
            // Before the page loads this only stores the URL, and the Loaded handler navigates to
            // it later.
            if(this.IsLoaded) WebView.Source = new(this.url ?? CommonConstants.WebFirstpage);
        }

        private async void OutWebViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            var env = await WebView2Helper.GetEnviroment();
            // Source is set only after the core starts with the shared environment and settings
            // are applied, so the first page loads under them.
            await this.WebView.EnsureCoreWebView2Async(env);
            WebView2Helper.UpdateSettings(this.WebView);
            WebView.Source = new(this.url ?? CommonConstants.WebFirstpage);

        }
        private void OutWebViewPage_Unloaded(object sender, RoutedEventArgs e)
        {
            WebView.Close();
        }
        /// <summary>
        /// 在导航到此页面时调用。
        /// </summary>
        /// <param name="e">描述如何访问此页面的事件数据。 Parameter
        /// 属性通常用于配置页面。</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // A non-string parameter gives null, which loads the first page.
            url = e.Parameter as string;
            base.OnNavigatedTo(e);
        }

        private void WebView_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
        }
        private void WebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
        {
        }

        public bool CanGoBack()
        {
            return WebView.CanGoBack;
        }
        public void GoBack()
        {
            WebView.GoBack();
        }
    }
}
