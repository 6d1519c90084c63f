using Windows.Graphics;
using CommunityToolkit.WinUI.Behaviors;
using PrideNo.Events;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.System;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;
using Microsoft.Extensions.Hosting;
using PrideNo.Gui.Views.Pages.SearchResult;
using WinUIEx.Messaging;
using PrideNo.Gui.Views.Pages;
using PrideNo.Gui.Views.Pages.Web;
using WinRT.Interop;
using Microsoft.UI.Windowing;
using PrideNo.Net.Push;
using PrideNo.Interface;
using Common.Interface;
using Common.Extensions;
using Common.Helpers;
using PrideNo.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.WinUI;
using Common.UI.Events;
using Common.UI.Utils;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Media;
using Sentry;
using CommunityToolkit.Mvvm.Messaging;
using Exception = System.Exception;
using Serilog;
using Common.Rpc.Models;
using Common.Services;
using Common.Utils;
using WinUIEx;
using Common.Models;
using Common;
using PrideNo.Net;

namespace PrideNo.Gui.Views;

/// <summary>
/// A fluent design styled main window with navigation and custom title bar.
/// </summary>
public sealed partial class MainWindow : Window
{
    private void OnActivated(object? sender, WindowActivatedEventArgs args)
    {

        // The push connection is only attempted for logged-in users; the result is not awaited, so
        // activation does not wait for it.
        if (App.GetService<UserViewModel>().IsLogin) {
            App.GetService<PushService>().ConnectCommand.TryExecuteAsync(null);
        }

        UpdateDragRects();
    }

    private void OnSearchTextPreviewKeyDown(object sender, KeyRoutedEventArgs keyRoutedEventArgs)
    {
        // 避免焦点跳动到下一个输入框
        if (keyRoutedEventArgs.Key == VirtualKey.Tab)
        {
            // Marking Tab handled keeps focus from jumping to the next input box.
            keyRoutedEventArgs.Handled = true;
        }
    }

    /// <summary>
    /// 退出应用清理逻辑
    /// </summary>
    private async void OnClosed(object sender, WindowEventArgs args)
    {
        RealClose();
    }


    private void OnNavigating(object sender, NavigatingCancelEventArgs args)
    {
    }


    /// <summary>
    /// 壁纸轮播切换事件，轮播时会收到此事件并执行切换
    /// </summary>
    /// <param name="e"></param>
    public async void OnEvent(CarouselWallpaperChangedEvent e)
    {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        await App.GetService<MainRouterService>().NavigateTo(e.Url);
#endif
        OnCarouselWallpaperChanged(e);
    }

    /// <summary>
    /// 壁纸追加事件，轮播到下一张时会收到此事件并执行追加
    /// </summary>
    /// <param name="e"></param>
    public async void OnEvent(CarouselWallpaperAppendEvent e)
    {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        await App.GetService<MainRouterService>().NavigateTo(e.Url,fromCarousel:true);
#endif
    }

    /// <summary>
    /// Returns true only for an exact, case-sensitive match against the three detail URLs; null
    /// gives false.
    /// </summary>
    private bool IsCouldHidden(string? url)
    {
        if (url == null)
        {
            return false;
        }

        return url.Equals(NavigationUrls.DetailWallpaper) ||
               url.Equals(NavigationUrls.WatchVideo) ||
               url.Equals(NavigationUrls.DetailExtendsWallpaper);
    }

    private void OnPageNavigated(object sender, NavigationEventArgs navigationEventArgs)
    {
        this._currentPageType = navigationEventArgs.SourcePageType;
        this._currentPageParameter = navigationEventArgs.Parameter;

        // Pages listed here show the push card and floating window; a WebViewPage shows them only
        // when its parameter is one of the detail or video URLs accepted by IsCouldHidden, and
        // every other page hides them.
        if (navigationEventArgs.SourcePageType == typeof(IndexPage) ||
            navigationEventArgs.SourcePageType == typeof(MinePage) ||
            navigationEventArgs.SourcePageType == typeof(SearchResultPage1) ||
            navigationEventArgs.SourcePageType == typeof(GuestsPage))
        {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            PushCard.setHidden(false);
#endif
            this.AbkfloatWindow.Visibility = Visibility.Visible;
        }
        //页面是活动页，显示挂件
        else if (navigationEventArgs.SourcePageType == typeof(WebViewPage) && IsCouldHidden(navigationEventArgs.Parameter as string))
        {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            PushCard.setHidden(false);
#endif
            this.AbkfloatWindow.Visibility = Visibility.Visible;
        }
        else
        {
            //隐藏挂件
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            PushCard.setHidden(true);
#endif
            this.AbkfloatWindow.Visibility = Visibility.Collapsed;
        }

        // pageselect marks pages owned by a top-level nav item; it suppresses the back button
        // below unless the page is single-instance.
        var pageselect = false;
        //选中页面按钮
        var isHomePage = false;
        if (navigationEventArgs.SourcePageType == typeof(IndexPage))
        {
            WPBSearchKindItem.IsSelected = true;
            WPBFeatureKindItem.IsSelected = false;
            WPBProductionsKindItem.IsSelected = false;
            WPBSettingKindItem.IsSelected = false;
            WPBFeedbackKindItem.IsSelected = false;
            pageselect = true;
            isHomePage = true;
            //页面停留
            App.GetService<SensorsReporter>().Track(SensorsEvents.EnterHomepage);
        }
        //我的作品
        if (navigationEventArgs.SourcePageType == typeof(ProductionPage) )
        {
            WPBSearchKindItem.IsSelected = false;
            WPBFeatureKindItem.IsSelected = false;
            WPBProductionsKindItem.IsSelected = true;
            WPBSettingKindItem.IsSelected = false;
            WPBFeedbackKindItem.IsSelected = false;
            pageselect = true;
            
            
            //页面停留
            App.GetService<SensorsReporter>().Track(SensorsEvents.EnterProductMyPage);
        }
        //个人中心页面
        if (navigationEventArgs.SourcePageType == typeof(MinePage)) {
            WPBSearchKindItem.IsSelected = false;
            WPBFeatureKindItem.IsSelected = true;
            WPBProductionsKindItem.IsSelected = false;
            WPBSettingKindItem.IsSelected = false;
            WPBFeedbackKindItem.IsSelected = false;
            pageselect = true;
            

            //页面停留
            App.GetService<SensorsReporter>().Track(SensorsEvents.EnterSelf);
        }

        if (navigationEventArgs.SourcePageType == typeof(AppSettingsPage))
        {
            WPBSearchKindItem.IsSelected = false;
            WPBFeatureKindItem.IsSelected = false;
            WPBProductionsKindItem.IsSelected = false;
            WPBSettingKindItem.IsSelected = true;
            WPBFeedbackKindItem.IsSelected = false;
            pageselect = true;
        }

        //意见反馈和更新日志
        if (navigationEventArgs.SourcePageType == typeof(FeedbackPage)) {
            WPBSearchKindItem.IsSelected = false;
            WPBFeatureKindItem.IsSelected = false;
            WPBProductionsKindItem.IsSelected = false;
            WPBSettingKindItem.IsSelected = false;
            WPBFeedbackKindItem.IsSelected = true;
            pageselect = true;
        }
        if (navigationEventArgs.SourcePageType == typeof(WebViewPage))
        {
            WPBSearchKindItem.IsSelected = false;
            WPBProductionsKindItem.IsSelected = false;
            WPBFeatureKindItem.IsSelected = false;
            WPBSettingKindItem.IsSelected = false;
            WPBFeedbackKindItem.IsSelected = false;
            pageselect = false;
        }

        // The wallet page highlights the same nav item as the personal page but leaves pageselect
        // false, so the back button can still appear.
        if (navigationEventArgs.SourcePageType == typeof(WalletPage))
        {
            WPBSearchKindItem.IsSelected = false;
            WPBFeatureKindItem.IsSelected = true;
            WPBProductionsKindItem.IsSelected = false;
            WPBSettingKindItem.IsSelected = false;
            WPBFeedbackKindItem.IsSelected = false;
            pageselect = false;
        }

        //切换页面的情况前端做处理
        if (this.AbkframeNav.Content is IPopupHandler handler)
        {
            //结算页面->切换页面自动关闭界面
            handler.PopupHandler = () =>
            {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
                this.CloseWindowAction();
#endif
            };
        }

        //暂时这样实现
        if (this.AbkframeNav.Content is WebViewPage webViewPage)
        {
            // The handler is attached on every navigation that lands on a WebViewPage; with a
            // cached page instance the same handler could be attached more than once.
            webViewPage.CloseHandler += WebViewPage_CloseHandler;
        }

        //主页点左侧无反应就是已经在主页，那么清空所有堆栈，回到主页
        if (isHomePage)
        {
            // Clearing both stacks on the home page means Back never returns past the home page
            // and Forward is empty after returning to it.
            this.AbkframeNav.BackStack.Clear();
            this.AbkframeNav.ForwardStack.Clear();
        }

        //单实例页面，移除回退栈中与当前页面同类型的记录
        if (this.AbkframeNav.Content is ISingleInstancePage)
        {
            // Only the first earlier entry of the same page type is removed, so at most one older
            // instance leaves the back stack on each navigation.
            if (this.AbkframeNav.BackStack is var _backStack)
            {
                int idx = -1;
                foreach (var (pageStackEntry, index) in _backStack.WithIndex())
                {
                    if (pageStackEntry.SourcePageType == this._currentPageType)
                    {
                        idx = index;
                        break;
                    }
                }

                if (idx != -1)
                {
                    _backStack.RemoveAt(idx);
                }
            }
        }

        //当前不是搜索结果页
        if (this.AbkframeNav.Content is not SearchResultPage1)
        {
            //如果回退栈中也不存在搜索结果页，清空搜索框
            if (this.AbkframeNav.BackStack.Any(a => a.SourcePageType == typeof(SearchResultPage1)) == false)
            {
                //清除内容
                this.TopSearchTextInput.Text = null;
                this.SearchResultTextInput.Text = null;
            }
        }
        if (this.AbkframeNav.Content is MinePage) 
        {
            //如果登录了，且当前页面是我的页面，每次进来刷新用户信息
            if (LoginHelper.IsLogin()) {
                App.GetService<UserViewModel>().RefreshMeInfoCommand.ExecuteAsync(null);
            }
        }

        // && binds tighter than ||, so a page implementing ISingleInstancePage always shows the
        // back button, even when no back entry exists; other pages show it only when no nav item
        // was selected and the frame can go back.
        var showBackBtn = !pageselect && this.AbkframeNav.CanGoBack || this.AbkframeNav.CurrentSourcePageType.GetInterface(nameof(ISingleInstancePage)) != null;
        //当前页面也是详情页的情况下允许多次跳转，且能够触发返回
        ShowBackBtn(showBackBtn);
    }


    private async void UpdateDragRects()
    {
        var scale = Content.XamlRoot.RasterizationScale;
        var sizeScaled = new Size(SearchBarHolder.ActualSize.X * scale,
            SearchBarHolder.ActualSize.Y * scale);
        // TransformToVisual yields logical pixels, so the search bar size is multiplied by
        // RasterizationScale first; the resulting point mixes a scaled size with an unscaled
        // origin.
        var transform =
            SearchBarHolder.TransformToVisual(null); // 这个是返回逻辑像素无法直接用于Win系统API，需要自己乘以scale
        var test1 = transform.TransformPoint(new Point(0, 0));
        var test2 = transform.TransformPoint(new Point(sizeScaled.Width, sizeScaled.Height));

        // The width runs from the right edge of the search bar to 558 pixels short of its left
        // edge; when the bar sits further right than that, the width goes negative. Height is
        // fixed at 40 physical pixels from the top of the window.
        var dragRegion = new RectInt32((int)(test2.X), 0, (int)(test1.X) - 558, 40);
        // The short delay lets the current layout pass finish before the drag region is applied.
        await Task.Delay(5);
        SetDragRegion([dragRegion]);
    }


    private RectInt32 ToRectInt32(Rect rect, double scale)
    {
        return new RectInt32((int)Math.Round(rect.X * scale),
            (int)Math.Round(rect.Y * scale),
            (int)Math.Round(rect.Width * scale),
            (int)Math.Round(rect.Height * scale));
    }

    private void AutoSuggestBoxTextChanged(object sender, SizeChangedEventArgs args)
    {
    }

    private async void PingStatusOnLoaded(object sender, RoutedEventArgs args)
    {
        // While the game center runs, the main window gives up always-on-top so it does not cover
        // it.
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        if(GameCenterApi.IsRunning()) {
            WindowManager.Get(this).IsAlwaysOnTop = false;
        }

        UpdateTime();
        await LoadData();
#endif
        
        Trace.WriteLine("MainWindow Loaded.");

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        if (ShellFileHelper.IsLatestShortcut())
        {
            Trace.WriteLine("Shortcut already install.");
        }
        else
        {
            Trace.WriteLine("Shortcut update starting.");
            // The shortcut update is started without awaiting so loading is not delayed.
            _ = ShellFileHelper.UpdateShortcutByFolderLinks();
        }
#endif
    }

    async Task DoStartUpLogic()
    {
        Log.Information("DoStartUpLogic");

        Log.Information("PingCardOnLoaded DoStartUpLogic done.");

        //清理临时文件
        try
        {
            // Only files starting with "f_" directly in the temp folder are removed; any failure
            // stops the loop and is logged as a warning without aborting startup.
            System.IO.DirectoryInfo source = new System.IO.DirectoryInfo(System.IO.Path.GetTempPath());
            foreach (System.IO.FileInfo info in source.EnumerateFiles("f_*", System.IO.SearchOption.TopDirectoryOnly))
            {
                info.Delete();
            }
        }
        catch(Exception e)
        {
            Log.Warning(e, "删除临时文件失败：{Message}", e.Message);
        }
    }

    private void XTitleOnDisplayChanged(object sender, DisplayChangedArgs args)
    {
        var displaySvc = App.GetService<IDisplayService>();
        var width = displaySvc.PrimaryDisplayMonitor.Bounds.Width;
        var height = displaySvc.PrimaryDisplayMonitor.Bounds.Height;

        // The resolution reported to the engine and the event both use the primary monitor's
        // bounds, not the monitor holding the window.
        App.GetService<EngineClient>().UpdateResolution(string.Format(Strings.Props_Resolution_Format, width, height));
        
        {
            var service = App.GetService<EventBusService>();
            var eventName = $"{width}x{height}";
            service.PostEvent(new DisplayChangedEvent(eventName), false);
        }
    }

    public async Task UiReady()
    {
        // Startup cleanup runs on a thread pool thread to keep file I/O off the UI thread.
        await Task.Run(DoStartUpLogic);

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        ObjectConversion.Broadcast(EventTopics.DisplayChanged, this,
            new DisplayChangedArgs(this.AbkframeNav.ActualWidth, this.AbkframeNav.ActualHeight));
#endif

        //已保存配置
        Trace.WriteLine("already buzhi completed. do not try BuZhi.");
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        var mainPage = App.GetService<IndexPage>();
        if (mainPage != null)
        {
            //NOTE:must be first call
            await mainPage.RestoreSettings(isUiReady: true);
        }
#endif
    }

    void OnMessageReceived(object sender, WindowMessageEventArgs e)
    {
        var windowMessage = e.Message;

        uint uMsg = windowMessage.MessageId;
        IntPtr lParam = windowMessage.LParam;
        IntPtr wParam = windowMessage.WParam;
        
        // WM_ENDSESSION (0x0016) with a nonzero wParam is the end-of-session notification; the
        // window then runs the same cleanup as a normal close.
        if (uMsg == 0x0016 && wParam != IntPtr.Zero)
        {
            Log.Information("System shut down or user signs out.");
            RealClose();
        }
    }

    #region 点击搜索框搜索按钮

    private async void TopSearchBtn_Click(object sender, RoutedEventArgs e)
    {
        TopSearchBtn.Visibility = Visibility.Collapsed;
        TopSearchTextInput.Visibility = Visibility.Visible;
        // SearchPage fetches the hot keywords the window's list shows too.
        await NavigateToPage(typeof(SearchPage), null);

        this.HotWordList.Visibility = Visibility.Visible;
        this.SearchResultPanel.Visibility = Visibility.Collapsed;
        UpdateDragRects();
    }

    #endregion

    private void WPBOnClick(object sender, System.EventArgs e)
    {
        NavigateToPage(typeof(IndexPage), null);
    }

    private void TopDarkOverlayOnLoaded(object sender, RoutedEventArgs e)
    {
        if (this.ExtendsContentIntoTitleBar)
        {
            UpdateDragRects();
        }
    }

    private void TopDarkOverlayOnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (this.ExtendsContentIntoTitleBar)
        {
            UpdateDragRects();
        }
    }

    /// <summary>
    /// 进入个人中心页
    /// </summary>
    private void BtnOnPersonalHomeTapped(object sender, EventArgs e)
    {
        App.GetService<MainRouterService>().GotoMinePage(null);
    }

    /// <summary>
    /// 导航至我的作品页面
    /// </summary>
    private void GotoProduction(object sender, EventArgs e)
    {
        App.GetService<MainRouterService>().GotoProductionPage(null);
    }

    /// <summary>
    /// 点击退出登录按钮
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private async void LogoutRequest(object sender, EventArgs args)
    {
        try
        {
            // Push shutdown and disconnect run only if Logout succeeds, but the index reload and
            // the login change message are sent in every case.
            LoginHelper.Logout();
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            App.GetService<IPushCommandService>().ClosePushCommandEventAsync();
#endif

            _ = App.GetService<PushService>().DisConnectAsync();
        }
        finally
        {
            //退出登录后回到首页
            ReloadIndex();
            //通知插件的登出状态
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            WeakReferenceMessenger.Default.Send(new UserLoginChangedMessage());
#endif
        }
    }

    private void OnActivityEntranceSettingChanged()
    {
        RefreshActivityEntranceBtn();
    }

    /// <summary>
    /// 根据配置刷新活动入口按钮（标题、图标、跳转链接）
    /// </summary>
    public void RefreshActivityEntranceBtn()
    {
        try
        {
            // The setting must hold at least three separator-delimited fields: title, icon URL and
            // target URL. Extra fields are ignored; fewer or any blank field hides the button.
            var entranceConfig = App.GetService<LogicSettingService>().GetString(SettingKeys.ActivityEntrance, SettingDefaults.ActivityEntrance);
            if (string.IsNullOrEmpty(entranceConfig))
            {
                ActivityEntranceBtn.Visibility = Visibility.Collapsed;
                return;
            }

            var parts = entranceConfig.Split(SettingDefaults.ActivityEntranceSeparator, StringSplitOptions.None);
            if (parts.Length < 3)
            {
                ActivityEntranceBtn.Visibility = Visibility.Collapsed;
                return;
            }

            var title = parts[0].Trim();
            var iconUrl = parts[1].Trim();
            var targetUrl = parts[2].Trim();
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(iconUrl) || string.IsNullOrEmpty(targetUrl))
            {
                ActivityEntranceBtn.Visibility = Visibility.Collapsed;
                return;
            }

            ActivityEntranceBtn.Text = title;
            ActivityEntranceBtn.BigIconImageSource = iconUrl;
            ActivityEntranceBtn.Tag = targetUrl;
            ActivityEntranceBtn.Visibility = Visibility.Visible;
        }
        catch (Exception e)
        {
            Log.Warning(e, "Refresh activity entrance failed");
        }
    }

    private void ActivityEntranceBtnClick(object sender, EventArgs e)
    {
        // The target URL is kept in Tag by RefreshActivityEntranceBtn; when it is missing the
        // click is still tracked but nothing is opened.
        var targetUrl = ActivityEntranceBtn.Tag as string;
        Log.Information("Activity entrance clicked {Url}", targetUrl);
        App.GetService<SensorsReporter>().Track(SensorsEvents.ClickActivityEntrance);
        if (!string.IsNullOrEmpty(targetUrl))
        {
            App.GetService<MainRouterService>().NavigateTo(targetUrl);
        }
    }

    private void SearchResultTextInputSizeChanged(object sender, SizeChangedEventArgs args)
    {
        // The inner search button is only found in the template once the box has been laid out,
        // hence the lookup on SizeChanged.
        if (this.SearchResultTextInput.FindDescendantOrSelf(SearchButtonElementName, StringComparison.Ordinal) is Button searchButton)
        {
            // Unsubscribing before subscribing keeps exactly one Click handler although
            // SizeChanged fires many times.
            searchButton.Click -= ClickSearchBtn;
            searchButton.Click += ClickSearchBtn;
        }
    }

    #region 创意大赛活动

    private async void NavigateToMeishaminItce(object sender,RoutedEventArgs e)
    {
        //刷新，保证拿到最新的
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        await this.model.GetSinglePluginInfoCanThrow(PluginConstants.A3ActivityProduction);
#endif
    }

    #endregion

    private void SlideShowingItemClickAction(object sender, RoutedEventArgs args)
    {
    }

    private void SearchResultTextInputSelectionChanged(object sender, RoutedEventArgs args)
    {
        // The two search boxes mirror each other's selection so switching between them keeps the
        // caret and selection.
        this.TopSearchTextInput.SelectionStart = this.SearchResultTextInput.SelectionStart;
        this.TopSearchTextInput.SelectionLength = this.SearchResultTextInput.SelectionLength;
    }

    private void TopSearchTextInputSizeChanged(object sender, SizeChangedEventArgs args)
    {
        if (this.TopSearchTextInput.FindDescendantOrSelf(SearchButtonElementName, StringComparison.Ordinal) is Button searchButton)
        {
            searchButton.Click -= ClickSearchBtn;
            searchButton.Click += ClickSearchBtn;
        }
    }

    private void ClickSearchBtn(object sender, RoutedEventArgs args)
    {
        if (!this.TopSearchTextInput.Text.IsNullOrEmpty())
        {
            SearchTextFooter(this.TopSearchTextInput.Text, out _);
        }
    }

    private void SlideShowRequest(object sender, RoutedEventArgs? args) {
    }

    private void SearchKeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            //统一入口，关键词+跳转识别逻辑，链接+关键词识别逻辑
            SearchTextFooter(this.TopSearchTextInput.Text, out string? raw);

            //父StackPanel获取事件
            e.Handled = true;
        }
    }

    private void TopSearchTextInputSelectionChanged(object sender, RoutedEventArgs args)
    {
        this.SearchResultTextInput.SelectionStart = this.TopSearchTextInput.SelectionStart;
        this.SearchResultTextInput.SelectionLength = this.TopSearchTextInput.SelectionLength;
    }

    /// <summary>
    /// Order matters: a deeplink wins over a wallpaper detail URL found inside the text, and both
    /// win over a keyword search. Empty or whitespace input does nothing and returns the raw value.
    /// </summary>
    private void SearchTextFooter(string? raw, out string? KeywordToSearch) {
        //增加作品链接检查
        string? KeywordFixed = raw;

        if (!raw.IsNullOrWhiteSpace())
        {
            //1、判断一下搜索框里面的字符串是不是前端指定的导航链接，如果是，调用toPage逻辑进行导航
            string? navigatedUrl = null;
            if (UriHelper.IsDeeplink(raw))
            {
                navigatedUrl = raw;
            }

            if (navigatedUrl == null)
            {
                // Only the first URL found in the text is checked; later URLs are ignored.
                string? findUrl = StringUtils.findUrl(raw)?.FirstOrDefault();
                if (UriHelper.IsWallpaperDetail(findUrl))
                {
                    //跳详情
                    navigatedUrl = findUrl;
                }
            }

            // The input boxes are cleared before navigating so the link text does not linger as a
            // search term.
            if (!(navigatedUrl.IsNullOrEmpty()))
            {
                this.TopSearchTextInput.Text = null;
                this.SearchResultTextInput.Text = null;

                //如果是详情链接，搜完就直接跳到作品详情
                App.GetService<MainRouterService>().NavigateTo(navigatedUrl);
            }
            else
            {
                //如果是关键词，获取【特化关键词】以备搜索，记录到【搜索历史】中，打开搜索结果页
                KeywordFixed = raw;

                if (this.model.HotKeywords is not null)
                {
                    // The first hot word whose shown text contains the input, ignoring case,
                    // replaces the query with its own search keyword; for example typing "cat"
                    // matches a shown keyword "Cute Cat" and searches that item's Keyword instead.
                    if (this.model.HotKeywords.FirstOrDefault(a => a.ShownKeyword.ContainsCaseInsensitive(raw)) is
                        HotKeywordViewModel hotWord)
                    {
                        KeywordFixed = hotWord.Keyword;
                    }
                }


                // History stores what the user typed, not the substituted hot keyword.
                this.model.AddHistoryKeyWord(raw);

                //刷新重新搜索
                if (this.AbkframeNav.Content is SearchResultPage1 searchResultPage1)
                {
                    searchResultPage1.ChangeKeyword(KeywordFixed);
                }
                else
                {
                    this.NavigateToPage(typeof(SearchResultPage1), KeywordFixed);
                }
            }

            this.SearchPopup.Collapse();
            this.SearchResultTextInput.Visibility = Visibility.Visible;
            UpdateDragRects();
        }

        KeywordToSearch = KeywordFixed;
    }

    private void ClearSearchHistoryBtn(object sender, RoutedEventArgs args)
    {
        this.model.ClearHistory();
    }

    private void SearchResultPanelTapped(object sender, TappedRoutedEventArgs args)
    {
        args.Handled = true;

        //显示控件
        this.SearchPopup.Collapse();
        this.SearchResultTextInput.Visibility = Visibility.Visible;
        UpdateDragRects();
    }

    private void ClickSearchIcon(object sender, RoutedEventArgs args)
    {
        if (sender is Button aButton)
        {
            string? aKeyword = aButton.Tag as string;
            this.TopSearchTextInput.Text = aKeyword;
            if (!(this.TopSearchTextInput.Text.IsNullOrEmpty())) {
                this.TopSearchTextInput.SelectionStart = this.TopSearchTextInput.Length();
            }

            string? keywordNew;
            SearchTextFooter(aKeyword, out keywordNew);

            App.GetService<SensorsReporter>().Track(SensorsEvents.HomePopupSearchPopClick, new Dictionary<string, object>() {
                {SensorsEvents.ClickSearchSource, "搜索历史" },
                {SensorsEvents.SearchContent, keywordNew }
            });

        }
    }

    private void HotWordItemClickAction(object sender, TappedRoutedEventArgs args)
    {
        args.Handled = true;
    }
    private void HotWordListItemClickAction(object sender, ItemClickEventArgs args)
    {
        //处理用户点击热搜词的响应
        if (args.ClickedItem is HotKeywordViewModel aViewModel)
        {
            this.TopSearchTextInput.Text = aViewModel.ShownKeyword;

            if (!(this.TopSearchTextInput.Text.IsNullOrEmpty())) {
                this.TopSearchTextInput.SelectionStart = this.TopSearchTextInput.Length();
            }
            
            string? TranslatedKeyword;
            SearchTextFooter(aViewModel.ShownKeyword, out TranslatedKeyword);

            //跟踪用户使用热搜词搜索
            App.GetService<SensorsReporter>().Track(SensorsEvents.HomePopupSearchPopClick, new Dictionary<string, object>() { { SensorsEvents.ClickSearchSource, "热门搜索" }, { SensorsEvents.SearchContent, TranslatedKeyword } });
        }
    }

    private void OnWindowMinimized()
    {
        Log.Information("Main window minimized");
        MusicPlayerLauncher.SendMinimizeConditional();
    }

    private void OnWindowMaximized()
    {
        Log.Information("Main window maximized");
        this.SizeChanged -= OnWindowSizeChanged;
        this.SizeChanged += OnWindowSizeChanged;
    }

    private void OnWindowRestored()
    {
        Log.Information("Main window restored");
        MusicPlayerLauncher.SendRestoreConditional();
        // The width cap is lifted before the next size change recomputes it.
        this.AbkframeNav.MaxWidth = double.PositiveInfinity;
        this.SizeChanged -= OnWindowSizeChanged;
        this.SizeChanged += OnWindowSizeChanged;
        ThreadPoolUtils.RunInUiThreadIdle(RefreshLayoutOnIdle);
    }

    private void OnWindowSizeChanged(object sender, WindowSizeChangedEventArgs args)
    {
        // The handler removes itself, so it handles only the first size change after a maximize or
        // restore re-registers it.
        this.SizeChanged -= OnWindowSizeChanged;
        int width = (int)args.Size.Width;
        int height = (int)args.Size.Height;
        Log.Information("Main window size changed {Width}x{Height}", width, height);
        // Below 1280 pixels the side panel collapses to zero width and a toast explains the window
        // is too narrow; otherwise it is 574 wide.
        if (width < 1280)
        {
            SidePanelColumn.Width = new GridLength(0);
            ToastsHelper.ShowInfo(ToastHost, Strings.Toast_WindowTooNarrow, true);
        }
        else
        {
            SidePanelColumn.Width = new GridLength(574);
        }

        double aspectRatio = args.Size.Width / args.Size.Height;
        Log.Information("Main window aspect ratio {Ratio}", aspectRatio);
        // At an aspect ratio of 2.5 or more, for example 3440x1080 at about 3.19, the frame is
        // capped at 1800 wide to keep content from stretching.
        if (aspectRatio >= 2.5)
        {
            this.AbkframeNav.MaxWidth = 1800;
        }
        else
        {
            this.AbkframeNav.MaxWidth = double.PositiveInfinity;
        }

        UpdateDragRects();
    }

    private void OnLogWindowClosed(object sender, WindowEventArgs args)
    {
        // Detaching the handler and dropping the field lets ShowLogWindow create a new window next
        // time.
        _logWindow.Closed -= OnLogWindowClosed;
        _logWindow = null;
    }

    private void OnApplyWindowClosed(object sender, WindowEventArgs args)
    {
        // The applied wallpaper is read before the field is cleared, since it is only reachable
        // through the closing window.
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        HandleApplyedWallpaper(_applyWindow.ApplyedWallpaper);
#endif
        _applyWindow.Closed -= OnApplyWindowClosed;
        _applyWindow = null;
    }

    private void OnPreviewWindowClosed(object sender, WindowEventArgs args)
    {
        _previewWindow.Closed -= OnPreviewWindowClosed;
        _previewWindow = null;
    }

    private void OnGuideWindowClosed(object sender, WindowEventArgs args)
    {
        _guideWindow.Closed -= OnGuideWindowClosed;
        _guideWindow = null;
        // The main window is reactivated only when the app is not exiting.
        if (!_isExiting)
        {
            this.Activate();
        }
    }

    /// <summary>
    /// 显示日志窗口
    /// </summary>
    public void ShowLogWindow()
    {
        // Only one log window exists at a time; a second request brings the existing one forward.
        if (_logWindow != null)
        {
            _logWindow.Activate();
            return;
        }

        _logWindow = new LogWindow();
        _logWindow.Closed += OnLogWindowClosed;
        _logWindow.SetIsMaximizable(false);
        _logWindow.SetIsMinimizable(false);
        _logWindow.SetIsResizable(false);
        _logWindow.SetWindowSize(1280, 720);
        _logWindow.CenterOnScreen();
        _logWindow.ActivateAndShowForeground();
    }
}
