using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrideNo.Gui.Views.Pages;
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Common.Services;
using Common.UI.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;
using PrideNo.Interface;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media.Animation;
using Serilog;
using Windows.Foundation;
using Windows.Graphics;
using WinUIEx.Messaging;
using Common.UI;
using Common.UI.Events;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;
using IndexPage = PrideNo.Gui.Views.Pages.IndexPage;
using NavigationViewItem = Microsoft.UI.Xaml.Controls.NavigationViewItem;
using Windows.UI;
using WindowsVisibility = Microsoft.UI.Xaml.Visibility;

namespace PrideNo.Gui.Views;

public sealed partial class MainWindow : Window
{
    private async Task NavigateToPage(Type srcType, object args)
    {
        // A singleton page type already on screen is never navigated to again, whatever the
        // arguments.
        if (srcType == _currentPageType && _singletonPageTypes.Contains(srcType))
        {
            Console.WriteLine("页面已打开, 忽略重复跳转");
            return;
        }

        if (srcType == _currentPageType && args == _currentPageParameter)
        {
            Console.WriteLine("页面已打开, 忽略重复跳转");
            return;
        }

        try
        {
            // Falls back to comparing serialized arguments so equal but distinct objects still
            // count as a repeat; a serialization failure is logged and navigation continues.
            if (srcType == _currentPageType && args.JsonStringify() == _currentPageParameter.JsonStringify())
            {
                Console.WriteLine("页面参数相同, 忽略重复跳转");
                return;
            }
        }
        catch (Exception ex)
        {
            Log.Error("检查登录状态时发生错误 {Ex}", ex.ToString());
        }

        // Every guard below may await, so the page shown can change before Navigate runs.
        if (!await CloseForceConfirm())
        {
            return;
        }


        // Login-required pages take precedence: a type implementing both interfaces only goes
        // through the account login check.
        if (srcType.GetInterface(nameof(ILoginRequired)) != null)
        {
            Log.Information($"跳转到需要登录的界面, {srcType}");
            var isLogin = await LoginHelper.CheckAndTriggerLoginAsync(string.Empty);
            if (isLogin == false)
            {
                return;
            }
        }
        else if (srcType.GetInterface(nameof(IVisitorRequired)) != null)
        {
            Log.Information($"跳转到需要游客登录的界面, {srcType}");
            var isVisitorLogin = await LoginHelper.CheckAndTriggerVisitorLoginAsync();
            // A failed visitor check is not final; a signed-in account also grants access to
            // visitor pages.
            if (!isVisitorLogin)
            {
                // 游客检查失败，尝试检查账号登录
                var isAccountLogin = await LoginHelper.CheckAndTriggerLoginAsync(string.Empty);
                if (isAccountLogin == false)
                {
                    return;
                }
            }
        }

        Log.Information($"跳转到{srcType}");
        // Navigation only happens after all checks pass, and the back-button counter restarts on
        // each successful navigation.
        AbkframeNav.Navigate(srcType, args);
        _backRequestCount = 0;
    }

    /// <summary>
    /// A login or logout (the event bus calls this on the UI thread): the title bar offers the button
    /// that fits the state, and the window follows it.
    /// </summary>
    public void OnEvent(TokenInfoChangedEvent e)
    {
        ShowLoginButtons();
        OnLoginStateChanged();
    }

    /// <summary>Sign in while signed out, sign out while signed in; the drag region follows the buttons shown.</summary>
    private void ShowLoginButtons()
    {
        var signedIn = LoginHelper.IsLogin();
        LoginButtonHost.Visibility = signedIn ? WindowsVisibility.Collapsed : WindowsVisibility.Visible;
        LoginButton2Host.Visibility = signedIn ? WindowsVisibility.Visible : WindowsVisibility.Collapsed;
        DelayRefreshWindowLayout();
    }

    public async void OnLoginStateChanged()
    {
        if (LoginHelper.IsLogin() == false)
        {
            // Copied to a list first because removing from BackStack while enumerating the query
            // would modify the collection being read.
            var backStackItems = AbkframeNav.BackStack.Where(x => x.SourcePageType == typeof(MinePage)).ToList();
            if (!backStackItems.IsNullOrEmpty())
            {
                foreach (var backStackItem in backStackItems)
                {
                    AbkframeNav.BackStack.Remove(backStackItem);
                }
            }

            // Only pages that need a login or visitor state are left on logout; other pages stay
            // where they are.
            if (AbkframeNav.Content is ILoginRequired || AbkframeNav.Content is IVisitorRequired)
            {
                Log.Information("登出时返回并关闭我的页面");
                // Short wait before leaving the page after logout.
                await Task.Delay(300);
                NavigateToPage(typeof(IndexPage), null);
            }

            App.GetService<VisitedPageViewModel>().MinePageTabIndex = 0;
        }

        // Runs on every login state change, not just logout, so sub-windows are closed on login as
        // well.
        PrideNo.Utils.ThreadPoolUtils.RunInUiThreadIdle(() =>
        {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            _subWindowA?.Close();
            _subWindowB?.Close();
            _subWindowC?.Close();
            _subWindowD?.Close();
#endif
        });
    }

    private async void CloseSubWindows()
    {
        // Set before closing the sub-windows and unregistering from the event bus, so close
        // handlers can tell this is a teardown.
        _isClosing = true;
        App.GetService<EventBusService>().Unregister(this);
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        _subWindowA?.Close();
        _subWindowB?.Close();
        _subWindowC?.Close();
        _subWindowD?.Close();
#endif
    }

    public void OnEvent(LauncherInitFinishedEvent.LauncherInitStatus status)
    {

        ThreadPoolUtils.RunInUiThreadIdle(1, async () =>
        {
            // Completes the launcher-init task; SetResult throws if the task was already
            // completed, so this handler must run only once.
            _launcherInitTcs.SetResult(true);
            NavigateToPage(typeof(IndexPage), null);
            ShowMainContent();

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            if (_isServerChanged)
            {
                _isServerChanged = false;
            }
#endif

            // Display and window-message hooks are attached only after launcher init, so they
            // never fire before the index page and main content exist.
            App.GetService<IDisplayService>().DisplayUpdated += XTitleOnDisplayChanged;

            new WindowMessageMonitor(this).WindowMessageReceived += OnMessageReceived;

            if (!DeviceUtils.HasAvailableGpu())
            {
                Log.Information("检测到没有可用显卡, 展示启动失败弹窗");
                // Not awaited: the GPU warning dialog does not block the remaining startup steps.
                App.GetService<MainWindow>().ShowMessageDialogAsync(
                    "显卡检测失败",
                    "未检测到可用的显卡, 壁纸可能无法正常播放",
                    true,
                    null,
                    false,
                    null,
                    string.Empty,
                    480
                );
            }

            WebView2Helper.CheckWebView2Runtime();

            try
            {
                // 监听全局 KeyDown 事件，处理快捷键
                if (Content is FrameworkElement rootElement)
                {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
                    rootElement.KeyDown += OnRootKeyDown;
#endif
                }
            }
            catch (Exception)
            {
                Log.Error("注册全局快捷键监听失败");
            }

            // The main window is activated before the deep link is handled, so the routed page
            // opens in a visible window.
            await ActivateMainWindow();

            // The deep link is read from the process command line, so only a link passed at launch
            // is handled here.
            var deepLinkUri = AppArgs.FromCmgArgs(CmdArgs.Parse(Environment.GetCommandLineArgs())).DeepLink;
            if (UriHelper.IsDeeplink(deepLinkUri))
            {
                Log.Information("处理启动参数中的深度链接");
                App.GetService<MainRouterService>().NavigateTo(deepLinkUri);
            }

            // Post-launch tasks run last, after the deep link has been routed.
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
            RunPostLaunchTasks();
#endif
        });
    }

    private async void OnTitleBarLayoutChanged(object? sender, EventArgs e)
    {
        try
        {
            // Before the root has a XamlRoot, no scale or coordinates can be computed, so the
            // update is skipped.
            if (AbkRootGrid?.XamlRoot == null) return;
            // 获取DPI缩放比例
            double scaling = AbkRootGrid.XamlRoot.RasterizationScale;

            // A zero scale would make the inset divisions below produce infinity.
            if (scaling == 0) scaling = 1;

            // 更新标题栏布局
            RightPaddingColumn.Width = new GridLength(AppWindow.TitleBar.RightInset / scaling);
            // Insets are in physical pixels; dividing by the scale gives XAML units, e.g. a right
            // inset of 138 px at scale 1.5 gives a 92-unit column.
            LeftPaddingColumn.Width = new GridLength(AppWindow.TitleBar.LeftInset / scaling);

            // With the detail title bar hidden, only the visible buttons become passthrough so the
            // rest of the bar still drags the window.
            if (TitleBarInDetailGrid.Visibility == WindowsVisibility.Collapsed)
            {
                // 计算各区域矩形，并转换为物理像素坐标
                var logicalRect1 = ((FrameworkElement)AbkBackBtn).TransformToVisual(null).TransformBounds(new Rect(0, 0, AbkBackBtn.ActualWidth, AbkBackBtn.ActualHeight));
                RectInt32 backRect = InitRectInt32(logicalRect1, scaling);
                var logicalRect2 = ((FrameworkElement)MyDownloadsButton).TransformToVisual(null).TransformBounds(new Rect(0, 0, MyDownloadsButton.ActualWidth, MyDownloadsButton.ActualHeight));
                RectInt32 downloadRect = InitRectInt32(logicalRect2, scaling);
                var logicalRect5 = ((FrameworkElement)LoginButton).TransformToVisual(null).TransformBounds(new Rect(0, 0, LoginButton.ActualWidth, LoginButton.ActualHeight));
                RectInt32 loginRect = InitRectInt32(logicalRect5, scaling);
                var logicalRect6 = ((FrameworkElement)LoginButton2).TransformToVisual(null).TransformBounds(new Rect(0, 0, LoginButton2.ActualWidth, LoginButton2.ActualHeight));
                RectInt32 loginRect2 = InitRectInt32(logicalRect6, scaling);

                // 将矩形添加到列表中，只添加可见的区域
                var rectList = new List<RectInt32>();
                if (AbkBackBtn.Visibility == WindowsVisibility.Visible)
                {
                    rectList.Add(backRect);
                }
                if (MyDownloadsButton.Visibility == WindowsVisibility.Visible)
                {
                    rectList.Add(downloadRect);
                }
                // Visibility is checked on the host elements while bounds come from the buttons
                // inside them.
                if (LoginButtonHost.Visibility == WindowsVisibility.Visible)
                {
                    rectList.Add(loginRect);
                    Log.Warning("LoginBtn在标题栏内边界非客户端区: {Rect}", loginRect.ToString());
                }
                if (LoginButton2Host.Visibility == WindowsVisibility.Visible)
                {
                    rectList.Add(loginRect2);
                    Log.Warning("LoginBtn2在标题栏Reveal区内边界非客户端区: {Rect}", loginRect2.ToString());
                }
                // 设置窗体的非客户端区域矩形
                InputNonClientPointerSource nonClientInputSrc = InputNonClientPointerSource.GetForWindowId(AppWindow.Id);
                // Each call replaces the whole passthrough set, so a button that became hidden
                // stops receiving clicks here.
                nonClientInputSrc.SetRegionRects(NonClientRegionKind.Passthrough, rectList.ToArray());
            }
            else
            {
                // In detail mode everything except the rightmost 48 units is passthrough, e.g. a
                // root 1000 units wide gives a 952-unit rect before scaling.
                var logicalRect = new Rect(0, 0, AbkRootGrid.ActualWidth - 48, AbkRootGrid.ActualHeight);
                RectInt32 titleBarRect = InitRectInt32(logicalRect, scaling);
                RectInt32[] nonclientRegionArray = { titleBarRect };
                InputNonClientPointerSource nonClientInputSrc = InputNonClientPointerSource.GetForWindowId(AppWindow.Id);
                nonClientInputSrc.SetRegionRects(NonClientRegionKind.Passthrough, nonclientRegionArray);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "更新标题栏布局失败");
        }
    }

    public async void ShowMainContent()
    {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
        _trayIcon.setHidden(false);
#endif
        ShowLoginButtons();
        MainContentGrid.Visibility = WindowsVisibility.Visible;
        mainContentView.Visibility = Visibility.Visible;
        loadingView.Visibility = Visibility.Collapsed;
        // Hides any quick notification left over from the loading phase once the main content is
        // visible.
        ToggleQuickNotification(false);
    }

    private async void ShowPluginUpgradeSuccess()
    {
        var upgradeInfo = App.GetService<MainUpgradeViewModel>().PluginVersionInfo;
        var upgradeViewModel = App.GetService<PluginUpgradeViewModel>();
        upgradeViewModel.PluginInfo = upgradeInfo.PluginInfo;
        upgradeViewModel.ShowNormal = false;
        upgradeViewModel.ShowFailed = false;
        upgradeViewModel.ShowSuccess = true;
        upgradeViewModel.ShowTips = true;
        upgradeViewModel.VersionDescription = upgradeInfo.VersionDescription;
        // Requires the plugin info to have a latest version; the success text names that version.
        upgradeViewModel.SuccessText = "插件已更新至 " + upgradeInfo.PluginInfo.LatestVersion().VersionInfo.VersionName + " 版本";
        App.GetService<SensorsReporter>().Track("PluginUpgradeSuccessShow", "source", (object)"main_window");
        await this.ShowPageDialogAsync(new PluginUpgradePage(), 640, 480);
        App.GetService<SensorsReporter>().Track("PluginUpgradeSuccessClose", "source", (object)"main_window");
    }

    public async Task RepairPluginAsync(PluginInformation plugin)
    {
        // A running plugin is not reinstalled, since its files may still be in use.
        if (ProcessHelper.ProcessExists(plugin.PluginLauncherProcessName))
        {
            ToastsHelper.ShowMainSuccess("插件「" + plugin.PluginDisplayName + "」正在运行中");
            return;
        }

        ToastsHelper.ShowMainInfo(plugin.PluginDisplayName + " 正在重新安装");
        // All installed versions are deleted before relaunching, so the launch has to install the
        // plugin afresh.
        App.GetService<PluginsManageService>().DeletePluginAllVersions(plugin.PluginName);
        TryLaunchPlugin(plugin, false, string.Empty, false);
    }

    public async void OnCarouselWallpaperChanged(CarouselWallpaperChangedEvent response)
    {
        // Only additions with non-empty toast text show a toast; removals stay silent.
        if (response.Add && !response.Toast.IsNullOrEmpty())
        {
            ToastsHelper.ShowMainSuccess(response.Toast);
        }
    }
}
