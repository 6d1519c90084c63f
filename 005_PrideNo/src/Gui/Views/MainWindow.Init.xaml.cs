using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.WinUI;
using Common;
using Common.Extensions;
using Common.Helpers;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.UI.Events;
using Common.UI.Models;
using CommunityToolkit.WinUI.Behaviors;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages;
using PrideNo.Gui.Views.Pages.SearchResult;
using PrideNo.Helpers;
using PrideNo.Interface;
using PrideNo.Models;
using PrideNo.Rpc;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Media.Animation;
using Serilog;
using WallpaperRender.Interface;
using WinUIEx;
using AppWindow = Microsoft.UI.Windowing.AppWindow;
using ClosingEventArgs = Microsoft.UI.Windowing.AppWindowClosingEventArgs;
using ContentDialogResult = Microsoft.UI.Xaml.Controls.ContentDialogResult;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Composition.SystemBackdrops;
using Windows.System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Windows.Input;
using MicaBackdrop = Microsoft.UI.Xaml.Media.MicaBackdrop;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace PrideNo.Gui.Views;

public sealed partial class MainWindow : Window
{
    private bool _forceClose;

    private bool _isClosed;

    /// <summary>
    /// 剪切板内容监控任务
    /// </summary>
    private Task? _clipboardContentTask;

    /// <summary>
    /// 页面后退按钮
    /// </summary>
    public ICommand LeftNavBack { get; }

    /// <summary>
    /// 清空搜索结果
    /// </summary>
    public ICommand ClearSearchResult { get; }

    public MainWindow()
    {
        InitializeComponent();

        Title = !ApplicationHelper.IsPackaged
            ? $"EvsaRia (Sideload) Beta {App.DevVersion}"
            : "EvsaRia" + (ApplicationHelper.IsBeta ? " Beta" : "");

        InitEvents();
        InitWindow();

        if (LoginHelper.IsLogin()) PluginUpgradeHandle();

        //移除ComoBox系统自带边框
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
        autoSuggestBox.Resources["TextControlBorderThemeThickness"] = 0;
#endif

        //延时检测搜索引擎
        Xaml.Root.Loaded += (_, _) => { CheckEngineStatus(); };

        LeftNavBack = new RelayCommand(async () =>
        {
            // Runs before any navigation, so leaving a page with unsaved changes needs the user's
            // consent; if the dialog is dismissed the page stays where it is.
            if (!await CloseForceConfirm())
                return;

            // A page that implements IPageBack handles its own inner back step first; the frame
            // only goes back when that page reports it cannot.
            if (AbkframeNav.Content is IPageBack pageBack && pageBack.CanGoBack())
                pageBack.GoBack();
            else if (AbkframeNav.CanGoBack)
                AbkframeNav.GoBack();
        }, () => AbkframeNav.Content is Page);

        ClearSearchResult = new RelayCommand(ClearSearch, () => AbkframeNav.Content is SearchPage);
    }

    private void InitWindow()
    {
        AppWindow.SetIcon("Assets/icon.ico");

        // Width and height come from the logic settings file and fall back to 0 when missing; the
        // position is always passed as 0,0.
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
        MoveAndResize((int)App.GetService<ISettings>().GetValue(SettingsFileNames.LogicSettingsJson, "MainWindowWidth", 0d),
                        (int)App.GetService<ISettings>().GetValue(SettingsFileNames.LogicSettingsJson, "MainWindowHeight", 0d),
                        0, 0);
#endif

        // The presenter is only an OverlappedPresenter for normal windows; any other presenter
        // skips the resize and maximize locks.
        var presenter = AppWindow.Presenter as OverlappedPresenter;
        if (presenter != null)
        {
            presenter.IsResizable = false;
            presenter.IsMaximizable = false;
        }
    }

    /// <summary>
    /// The attribute tells the nullable checker that _clipboardContentTask is set once this method
    /// returns, so the constructor needs no null handling for it.
    /// </summary>
    [MemberNotNull(nameof(_clipboardContentTask))]
    private void InitEvents()
    {
        SystemBackdrop = new MicaBackdrop { Kind = MicaKind.BaseAlt };

        //启动剪切板监视
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
        _clipboardContentTask = ClipboardMonitorHelper.MonitorClipboardContentAsync(1000);
#endif

        AppWindow.Closing += AppWindow_Closing;
        App.GetService<EventBusService>().Register(this);

        // Login navigation can be requested from any thread, so the window is shown and navigation
        // is queued on the UI dispatcher.
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
        App.GetService<EventBusService>().SubscribeEvent(this, EventTopics.NavigateToLogin, (_, o) =>
        {
            if (o is not NavigateToLoginEvent loginEvent)
                return;

            Xaml.Dispatcher
                .TryEnqueue(async () =>
                {
                    await UIExtensions.ActivateAndShowForeground(this);

                    // Back navigation is enabled before going to the login page so the user can
                    // return from it.
                    EnsureBackEnabled(AbkframeNav);
                    AbkframeNav.Navigate(typeof(LoginPage), loginEvent.LoginTip);
                });
        });
#endif
    }

    /// <summary>
    /// 导出页面栈
    /// </summary>
    public async Task<PageStack> DumpPageAsync()
    {
        return DumpPage();
    }

    /// <summary>
    /// Both delayed refreshes wait 300 ms so the layout settles before RefreshWindowLayout runs;
    /// being async void, any exception from the refresh is not observed by the caller.
    /// </summary>
    private async void RefreshWindowLayoutLater()
    {
        await Task.Delay(300);
        RefreshWindowLayout();
    }

    private async void DelayRefreshWindowLayout()
    {
        await Task.Delay(300);
        RefreshWindowLayout();
    }

    /// <summary>
    /// 退出登录
    /// </summary>
    private async void Logout_OnClick(object? sender, RoutedEventArgs e)
    {
        var message = "";

        // The message switches when the current page reports unsaved changes, so the user knows
        // those changes will be lost.
        if (AbkframeNav.Content is IContentChange page && await page.IsContentChanged())
            message = "";

        // Logout happens only when the primary button is chosen; any other result leaves the
        // session untouched.
        var result = await UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(), message, "", true, null, false, "", "", 540);
        if (result != ContentDialogResult.Primary)
            return;

        LogoutRequest(this, EventArgs.Empty);
        ToastsHelper.ShowMainSuccess("");
    }

    /// <summary>
    /// The handler is async void, so by the time the confirmation dialog returns the Closing event
    /// has already finished: the first Closing is cancelled and the window is closed by the explicit
    /// Close call, whose Closing (_forceClose set) passes through.
    /// </summary>
    private async void AppWindow_Closing(AppWindow sender, ClosingEventArgs args)
    {
        if (_forceClose)
            return;
        args.Cancel = true;

        // The unsaved-changes check is made only for a logged-in user; otherwise resources are
        // released and the window closes straight away.
        if (LoginHelper.IsLogin()
            && AbkframeNav.Content is IContentChange page && await page.IsContentChanged())
        {
            if (await CloseForceConfirm())
            {
                _forceClose = true;

                // Resources are released before Close so the clipboard monitor and event
                // subscriptions do not outlive the window.
                DisposeResources();
                Close();
            }
        }
        else
        {
            _forceClose = true;

            DisposeResources();
            Close();
        }
    }

    /// <summary>
    /// 内容有改动时，确认是否放弃改动
    /// </summary>
    /// <returns>可以继续时返回true</returns>
    private async Task<bool> CloseForceConfirm()
    {
        // Returns true without a dialog when no user is logged in, when the page does not track
        // changes, or when nothing has changed.
        if (!LoginHelper.IsLogin()
            || AbkframeNav.Content is not IContentChange page || !await page.IsContentChanged())
            return true;

        var result = await UIExtensions.ShowMessageDialogAsync(App.GetService<MainWindow>(), "", "", true, null, false, "", "", 540);
        return result == ContentDialogResult.Primary;
    }

    /// <summary>
    /// https://www.pinvoke.net/default.aspx/Enums.Show
    /// </summary>
    private enum ShowWindowCommands
    {
        HIDE,
        SHOW
    }

    /// <summary>
    /// Sets the specified window's show state.
    /// https://www.pinvoke.net/default.aspx/user32.showwindow
    /// </summary>
    /// <param name="hwnd"></param>
    /// <param name="command"></param>
    /// <returns>If the window was previously visible, the return value is nonzero.If the window was previously hidden, the return value is zero.</returns>
    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hwnd, ShowWindowCommands command);

    private void DisposeResources()
    {
        // Monitoring is stopped before waiting on the task; waiting first would block, since the
        // monitoring loop only ends after StopMonitoring.
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
        ClipboardMonitorHelper.StopMonitoring();
#endif

        if (_clipboardContentTask != null)
        {
            // This wait blocks the calling thread, which is the UI thread during closing, until
            // the monitor loop exits.
            _clipboardContentTask.Wait();
        }

        if (App.GetService<EventBusService>() is { } busService)
            busService.Unregister(this);
    }

    /// <summary>
    /// 更新插件
    /// </summary>
    private void PluginUpgradeHandle()
    {
        // The handler is added on every call and never removed, so calling this again would update
        // the view model more than once per event.
        PluginUpgradeProgressChanged += (_, information) =>
        {
            var viewModel = App.GetService<PluginUpgradeViewModel>();

            if (information.UpgradeStatus == PluginUpgradeInformation.PluginUpgradeStatus.Downloading)
            {
                viewModel.ShowFailed = false;
                viewModel.ShowSuccess = false;
                viewModel.SuccessText = "QueryPage_WP_Dialog_ButtonDownloading".GetLocalized();
                viewModel.ShowNormal = true;
                // 缩短尾部等待时间
                viewModel.Progress = (int)(information.ProgressPercentage * 0.8);
                if (information.ProgressPercentage >= 100)
                    viewModel.StartProgressTimer();
            }
            else if (information.UpgradeStatus == PluginUpgradeInformation.PluginUpgradeStatus.Failed)
            {
                viewModel.ShowNormal = false;
                viewModel.ShowSuccess = false;
                // The service's error text is preferred; the localized generic message is used
                // only when it is null or empty.
                viewModel.FailedText = information.ErrorMsg.IsNullOrEmpty()
                    ? "QueryPage_WP_Dialog_ButtonDownloadFailed".GetLocalized()
                    : information.ErrorMsg;
                viewModel.ShowFailed = true;
                viewModel.StopProgressTimer();
            }
            else if (information.UpgradeStatus == PluginUpgradeInformation.PluginUpgradeStatus.Success)
            {
                viewModel.ShowNormal = false;
                viewModel.ShowFailed = false;
                viewModel.ShowSuccess = true;
                viewModel.Progress = 100;
                viewModel.StopProgressTimer();
                //更新插件信息
                App.GetService<PluginsManageService>().UpdatePluginsInfo();
                //通知插件版本信息变化
                App.GetService<EventBusService>().PostEvent(new PluginVersionInfoChangedEvent());
            }
        };
    }

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
    /// <summary>
    /// 热词点击
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HotKeywordsButton_Click(object? sender, RoutedEventArgs e)
    {
        // The button's ContextData holds the keyword; buttons without text or without a
        // HotKeywordViewModel as DataContext are ignored.
        if (sender is not Button<string> button)
            return;
        var text = button.ContextData;
        if (string.IsNullOrEmpty(text))
            return;
        if (button.DataContext is not HotKeywordViewModel hotKeyword)
            return;
        hotKeyword.ShownKeyword = text;
        HotKeywordViewModel.MarkHotKeywordClicked(text);
        autoSuggestBox.Text = text;
        // Invoking QuerySubmitted with null args runs the same search path as a manual submit, so
        // handlers must accept null arguments.
        autoSuggestBox.QuerySubmitted?.Invoke(autoSuggestBox, null!);
    }

    /// <summary>
    /// 自动删除热词
    /// </summary>
    /// <param name="hotKeyword"></param>
    private void DeleteHotKeywords(string hotKeyword)
    {
        ((App)Common.App.Instance).BackgroundTask.EnqueueTask(() =>
        {
            App.GetService<EventBusService>().PostEvent(new HotKeywordEvent(AbkframeNav.CurrentSourcePageType,
                EventType.Delete, hotKeyword));
        });
    }

#endif

    private void RootGrid_OnKeyDown(object? sender, KeyRoutedEventArgs e)
    {
        var ctrl = (Microsoft.UI.Input.InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Control) & Windows.UI.Core.CoreVirtualKeyStates.Down) != 0;

        // Enter or Space inside a list runs the selected hot keyword as a search instead of
        // activating the list item.
        if (e.Key is VirtualKey.Enter or VirtualKey.Space
            && sender is DependencyObject { } dependencyObject
            && dependencyObject.TryFindAscendant<ListView>(out var listView))
        {
            // 按CTRL，忽略该事件
            if (ctrl)
                return;

            if (listView.SelectedItem is not HotKeywordViewModel hotKeyword)
                return;

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
            autoSuggestBox.Focus(FocusState.Programmatic);
            autoSuggestBox.Text = hotKeyword.ShownKeyword;
            autoSuggestBox.QuerySubmitted?.Invoke(autoSuggestBox, null!);
#endif
            return;
        }

        // Arrow and Backspace navigation applies only while the window content has focus and the
        // frame holds programmatic focus.
        if (e.Key is not (VirtualKey.Left or VirtualKey.Right or VirtualKey.Back) || !Xaml.Content.IsFocused())
            return;

        //按CTRL或者未获得焦点，忽略该事件
        if (ctrl || !AbkframeNav.IsFocused(FocusState.Programmatic))
            return;


        switch (e.Key)
        {
            case VirtualKey.Left:
                if (AbkframeNav.CanGoBack)
                    AbkframeNav.GoBack();
                break;
            case VirtualKey.Right:
                if (AbkframeNav.CanGoForward)
                    AbkframeNav.GoForward();
                break;
            case VirtualKey.Back:
                // Backspace goes through LeftNavBack so the unsaved-changes check and the page's
                // own back handling apply; the arrow keys bypass both.
                LeftNavBack.Execute(null);
                break;
        }
    }

    private async Task ShowWindow()
    {
        Log.Information("Try to show the MainWindow.");

        // Once the window is closed it must not be activated again, so the request is dropped.
        if (_isClosed)
            return;

        await UIExtensions.ActivateAndShowForeground(this);
    }

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
    private void Menu_OnClick(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button { Content: TextBlock { Text: var text } }) return;

        // The header is the flyout item whose text matches the button's text; the null-forgiving
        // operator hides the case where none matches.
        Root.Header = Menu.Items.FirstOrDefault(o => o is RadioMenuFlyoutItem { Text: var menu } && text == menu)!;
    }
#endif

    private void RootGrid_OnPreviewKeyDown(object? sender, KeyRoutedEventArgs e)
    {
        var ctrl = (Microsoft.UI.Input.InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Control) & Windows.UI.Core.CoreVirtualKeyStates.Down) != 0;

        // 按CTRL，忽略该事件
        if (ctrl)
            return;

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
        if (e.Key is VirtualKey.Right or VirtualKey.Space or VirtualKey.Enter
            && AbkframeNav.IsFocused(FocusState.Programmatic))
        {
            //更改自动完成列表为打开状态
            autoSuggestBox.IsSuggestionListOpen = true;

            //焦点设置给搜索框
            autoSuggestBox.Focus(FocusState.Programmatic);

            //选择第一项
            //autoSuggestBox.ItemsSource其实是InteractionViewModel.SortedKeywordsList
            if (autoSuggestBox.ItemsSource is IList { Count: > 0})
            {
                autoSuggestBox.IsSuggestionListOpen = true;

                //延迟执行选择列表中的第一项
                Task.Run(() =>
                {
                    Task.Delay(100).Wait();
                    Xaml.Dispatcher.TryEnqueue(() =>
                    {
                        autoSuggestBox.SelectedIndex = 0;
                        autoSuggestBox.IsSuggestionListOpen = true;
                    });
                });
            }
        }
        else if (e.Key == VirtualKey.Left && autoSuggestBox.IsFocused(null))
        {
            //更改自动完成列表为关闭状态
            autoSuggestBox.IsSuggestionListOpen = false;

            //焦点设置给导航栏
            NavigationView.SettingsItem.Focus(FocusState.Programmatic);

            //激活导航栏
            NavigationView.Focus(FocusState.Programmatic);
        }
#endif
    }

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's search box, topic bus, settings store and clipboard monitor: their types exist in no part (README)
    private void RootGrid_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.VirtualKey == VirtualKey.Escape)
            Task.Run(() =>
            {
                if (Xaml.Dispatcher is not null)
                {
                    Xaml.Dispatcher.TryEnqueue(() =>
                    {
                        // Escape hides the native window through user32 rather than closing it, so
                        // closing logic and resource disposal do not run.
                        ShowWindow(ApplicationHelper.Handle, ShowWindowCommands.HIDE);
                    });
                }
            });
    }

#endif

    #region CheckEngineStatus

    /// <summary>
    /// 检测引擎状态
    /// </summary>
    private void CheckEngineStatus()
    {
        Task.Run(async () =>
        {
            // Waits 3 seconds after the root loads so the engine check does not slow down startup.
            await Task.Delay(3000);

            try
            {
                var service = await App.GetService<WallpaperServiceClient>().GetClient();
                service?.CheckEnginePlayerVersion();

                // The auto-start dialog is offered only when at least one wallpaper layout is
                // saved.
                if (App.GetService<IUserSettingsService>().WallpaperLayout.Count <= 0)
                {
                    Log.Information("");
                    return;
                }

                WallpaperSetHelper.ShowAutoStartDialog(false);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while checking engine status.");
            }
        });
    }

    /// <summary>
    /// 检测引擎渲染是否可用，不可用时提示用户确认
    /// </summary>
    /// <returns>可以继续时返回true</returns>
    private static async Task<bool> CheckEngineRenderAvailable()
    {
        try
        {
            // A failure while checking is logged and treated as available, so the caller continues
            // whenever an exception occurs.
            if (!await WallpaperSetHelper.IsEngineRenderAvailable())
            {
                var configStr = App.GetService<LogicSettingService>().GetString("", "", null);
                if (configStr.IsNullOrEmpty())
                    configStr = "";

                // The dialog's size and web content come from the stored config string, which
                // falls back to a default when empty.
                var config = WebDialogConfig.FromConfigStr(configStr);
                var result = await UIExtensions.ShowWebConfirmDialogAsync(App.GetService<MainWindow>(), "", config.WebContent, "", "", null, config.Width, config.Height);
                if (result != ContentDialogResult.Primary)
                    return false;
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "");
        }

        return true;
    }

    #endregion
}
