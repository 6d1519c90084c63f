using CommunityToolkit.WinUI.Animations;
using PrideNo.Extensions;
using PrideNo.Gui.UserControls;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages;
using PrideNo.Gui.Views.Pages.Web;
using PrideNo.Helpers;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI;
using Microsoft.UI.Composition.SystemBackdrops;
using Common;
using Common.Services;
using Common.Rpc.Models;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Common.Helpers;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Serilog;
using Windows.Storage.Pickers;
using WinRT.Interop;
using WinUIEx;
using Microsoft.UI.Xaml.Input;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Page = Microsoft.UI.Xaml.Controls.Page;
using Path = System.IO.Path;
using Microsoft.Win32;
using InfoBar = Microsoft.UI.Xaml.Controls.InfoBar;
using Common.UI;


namespace PrideNo.Gui.Views
{
    public sealed partial class MainWindow
    {
        /// <summary>
        /// Reuses an open window by swapping in the new wallpaper. title and auto take effect only
        /// when the window is first created.
        /// </summary>
        public void ShowPropertiesConfigWindow(ApplyedInformation applyedWallpaper, string title,
            bool fromUiReady = false, bool fromEditor = false, bool auto = false)
        {
            if (_propertiesConfigWindow != null)
            {
                _propertiesConfigWindow.UpdateWallpaper(applyedWallpaper, fromUiReady, fromEditor);

                _propertiesConfigWindow.ActivateAndShowForeground();

                return;
            }

            _propertiesConfigWindow = new PropertiesConfigWindow(applyedWallpaper, title, fromUiReady, fromEditor, auto);

            _propertiesConfigWindow.Title = UiAssets.UI_0017;
            _propertiesConfigWindow.SetIcon(UiAssets.MainIconPath);

            _propertiesConfigWindow.Closed += PropertiesConfigWindow_OnClosed;

            _propertiesConfigWindow.SetIsMaximizable(false);
            _propertiesConfigWindow.SetIsMinimizable(false);
            _propertiesConfigWindow.SetIsResizable(false);
            _propertiesConfigWindow.SetWindowSize(360, 720);
            _propertiesConfigWindow.CenterOnScreen();
            _propertiesConfigWindow.ActivateAndShowForeground();
        }

        /// <summary>
        /// A new upgrade window opens on a monitor other than the main window's when several
        /// monitors exist. The move happens before centering so that the window is centered on that
        /// monitor. The open event is tracked whether the window is new or reused.
        /// </summary>
        public void ShowUpgradeWindow()
        {
            if (_upgradeWindow != null)
            {
                _upgradeWindow.ActivateAndShowForeground();
            }
            else
            {
                _upgradeWindow = new UpgradeWindow();

                _upgradeWindow.Title = UiAssets.UI_0017;
                _upgradeWindow.SetIcon(UiAssets.MainIconPath);

                _upgradeWindow.Closed += UpgradeWindow_Closed;

                _upgradeWindow.SetIsMaximizable(false);
                _upgradeWindow.SetIsMinimizable(false);
                _upgradeWindow.SetIsResizable(false);
                _upgradeWindow.SetWindowSize(640, 480);

                var monitors = Common.Helpers.Monitor.All.ToArray();

                if (monitors.Length > 1)
                {
                    var currentMonitor = Common.Helpers.Monitor.FromWindow(WindowNative.GetWindowHandle(this));

                    // The main window's monitor is excluded, so with two or more monitors First
                    // always finds one.
                    var targetMonitor = monitors.First(x => x != currentMonitor);

                    _upgradeWindow.AppWindow.Move(new Windows.Graphics.PointInt32(targetMonitor.WorkingArea.X,
                        targetMonitor.WorkingArea.Y));
                }

                _upgradeWindow.CenterOnScreen();

                _upgradeWindow.ActivateAndShowForeground();
            }

            var sensors = App.GetService<SensorsReporter>();

            sensors.Track(TrackEventNames.UpgradeWindowOpen, TrackViewNames.Upgrade,
                TrackPropNames.MsgSource.GlobalMsg);
        }

        public void ClosePreviewWindow()
        {
            if (previewWindow is not null)
                previewWindow.Close();
        }

        /// <summary>
        /// Callers are serialized by the semaphore, so only one preview window exists at a time. An
        /// existing preview plays its transition on the UI thread and is closed before the
        /// replacement is built. The release sits in finally, so a failure while building does not
        /// leave later callers blocked.
        /// </summary>
        public async Task ShowPreviewWindow(ApplyedInformation applyedWallpaper, int leftCount)
        {
            try
            {
                await _buildPreviewWindowSemaphoreSlim.WaitAsync();

                Log.Debug(UiAssets.UI_0130);

                if (previewWindow != null)
                {
                    await DispatcherQueue.EnqueueAsync(previewWindow.StartWindTransition);

                    previewWindow.Close();
                }

                previewWindow = new PreviewWindow(applyedWallpaper, leftCount);

                previewWindow.Closed += PreviewWindow_Closed;

                await DispatcherQueue.EnqueueAsync(() =>
                {
                    previewWindow.Activate();
                });
            }
            finally
            {
                _buildPreviewWindowSemaphoreSlim.Release();
            }
        }

        public Window? GetCustomWindow()
        {
            return _propertiesConfigWindow;
        }

        /// <summary>
        /// Built once and cached. The XamlRoot from the first call is kept, and the dialog is added
        /// to apo's children so that it can be shown.
        /// </summary>
        public ContentDialog GetChooseScreenDialog()
        {
            if (_chooseScreenDialog is null)
            {
                _chooseScreenDialog = new ContentDialog()
                {
                    XamlRoot = Content.XamlRoot,
                    Title = UiAssets.UI_0131,
                    Style = Application.Current.Resources[UiAssets.UI_0047] as Style,
                    PrimaryButtonStyle = Application.Current.Resources[UiAssets.UI_0061] as Style,
                    PrimaryButtonText = UiAssets.UI_0053,
                    SecondaryButtonText = UiAssets.UI_0010,
                    Content = new ChooseScreenDialogControl()
                };

                _chooseScreenDialog.Resources[UiAssets.UI_0062] = 320;
                _chooseScreenDialog.Resources[UiAssets.UI_0063] = 640;
                _chooseScreenDialog.Resources[UiAssets.UI_0064] = 480;
                _chooseScreenDialog.Resources[UiAssets.UI_0065] = new Thickness(40, 0, 40, 0);
                _chooseScreenDialog.PrimaryButtonClick += _chooseScreenDialog_PrimaryButtonClick;

                apo.Children.Add(_chooseScreenDialog);
            }

            return _chooseScreenDialog;
        }

        /// <summary>
        /// Cached after the first call like the screen dialog, but with no dialog style or
        /// primary-click handler.
        /// </summary>
        public ContentDialog GetUploadDialog()
        {
            if (_uploadDialog is null)
            {
                _uploadDialog = new ContentDialog()
                {
                    XamlRoot = Content.XamlRoot,
                    Title = UiAssets.UI_0132,
                    PrimaryButtonStyle = Application.Current.Resources[UiAssets.UI_0061] as Style,
                    PrimaryButtonText = UiAssets.UI_0053,
                    SecondaryButtonText = UiAssets.UI_0010,
                    Content = new UploadDialogControl()
                };

                apo.Children.Add(_uploadDialog);
            }

            return _uploadDialog;
        }

        private void ScreenTextBoxStep_TextChanged(object sender, TextChangedEventArgs e)
        {
            aQc.Text = apT.Text;
        }

        private void ScreenTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            aQc.SelectionStart = aQc.Length();
        }

        private void FollowerEntryGrid_Tapped(object sender, TappedRoutedEventArgs e)
        {
            LoginHelper.CheckAndTriggerLogin(() => GotoMinePage(UiAssets.UI_0127));
        }

        public int GetMainFrameWidth()
        {
            return (int)AbkframeNav.ActualWidth;
        }

        private void UpgradeButton_OnTapped(object sender, TappedRoutedEventArgs e)
        {
            var sensors = App.GetService<SensorsReporter>();

            sensors.Track(TrackEventNames.UpgradeButtonClick, TrackViewNames.Upgrade,
                TrackPropNames.MsgSource.GlobalMsg);

            var upgrade = App.GetService<MainUpgradeViewModel>();

            // The silent version info is shown as a non-normal upgrade before the window opens.
            upgrade.VersionInfo = upgrade.SilentVersionInfo;
            upgrade.IsNormalUpgrade = false;

            ShowUpgradeWindow();
        }

        internal void GotoHomePage(string? id = null)
        {
            NavigateToPage(typeof(IndexPage), id);
        }

        public void GotoWebViewPage(string url)
        {
            NavigateToPage(typeof(WebViewPage), url);
        }


        public void GotoAppSettingsPage(Dictionary<string, string> dict = null)
        {
            NavigateToPage(typeof(AppSettingsPage), dict);
        }

        public void GotoWallpaperDetail(string id, Dictionary<string, string> query = null)
        {
            NavigateToPage(typeof(WallpaperDetailPage), new WallpaperDetailPage.DetailParam(id, query));
        }

        /// <summary>
        /// If the newest back-stack entry is the MinePage with the same subpage, this goes back
        /// instead of pushing a duplicate. Parameter is an object compared with a string, so the
        /// comparison is by reference, not by value.
        /// </summary>
        public void GotoMinePage(string? subpage = null)
        {
            var last = AbkframeNav.BackStack.LastOrDefault();

            if (last is not null && last.SourcePageType == typeof(MinePage) && last.Parameter == subpage)
            {
                AbkframeNav.GoBack();

                return;
            }

            NavigateToPage(typeof(MinePage), subpage);
        }

        public void GotoMineUpdatePage()
        {
            NavigateToPage(typeof(Pages.Mine.MineUpdatePage), null);
        }

        public void GotoGuestsPage(string userId)
        {
            // Opening your own profile goes to your Mine subpage instead of the guests page.
            if (userId == GetCurrentUser().UserId)
            {
                GotoMinePage(UiAssets.UI_0120);

                return;
            }

            NavigateToPage(typeof(GuestsPage), userId);
        }

        public async void GotoProductionPage(Dictionary<string, string> dict = null)
        {
            double? y = null;

            if (dict is not null)
            {
                dict.TryGetValue(UiAssets.UI_0133, out var wallpaperId);
                dict.TryGetValue(UiAssets.UI_0134, out var index);

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's members: their types exist in no part (README)
                if (wallpaperId is not null && index is not null)
                {
                    var result = await Api.FetchProductionIndex(wallpaperId);

                    if (result is not null && int.TryParse(index, out var indexNumLocal) &&
                        int.TryParse(result.ToString(), out var indexNum))
                    {
                        // Scroll offset in steps of 160 * 3 * 1.3333333333333333 = 640. For
                        // example, a server index of 10 and a local index of 3 give (10 - 3 - 2) *
                        // 640 = 3200. When either key is missing, or either value fails to parse,
                        // y stays null.
                        y = (indexNum - indexNumLocal - 2) * 160 * 3 * 1.3333333333333333;
                    }
                }
#endif
            }

            NavigateToPage(typeof(ProductionPage), new ScrollParam(dict, y));
        }

        public void GotoDraftPage()
        {
            NavigateToPage(typeof(DraftPage), null);
        }

        public void GotoWalletPage(Dictionary<string, string> dict)
        {
            NavigateToPage(typeof(WalletPage), dict);
        }

        public void GotoCreatorPage()
        {
            NavigateToPage(typeof(CreatorPage), null);
        }

        public void GotoFeedbackPage(string url)
        {
            NavigateToPage(typeof(FeedbackPage), url);
        }

        public void GotoActivityPage(string url)
        {
            NavigateToPage(typeof(ActivityPage), url);
        }

        private void FirstIcon_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            aQG.Visibility = Visibility.Collapsed;
            aQg.Visibility = Visibility.Visible;
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
            AnimateFirstIcon(true);
#endif
        }

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Log.Debug(UiAssets.UI_0135, e.NewSize.Width, e.NewSize.Height);

            aps.syncSize(e.NewSize.Width);
        }

#endif
        private void EditorButton_Click(object sender, EventArgs e)
        {
            var sensors = App.GetService<SensorsReporter>();

            sensors.Track(TrackEventNames.EditorClick, (Dictionary<string, object>?)null);

            LaunchEditor(UiAssets.UI_0067);
        }

        /// <summary>
        /// In ultra mode the shell opens the editor and no plugin is started here. Otherwise the
        /// launch is not awaited, so this task completes before the editor has started.
        /// </summary>
        public async Task LaunchEditor(string? args = null)
        {
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
            if (App.UltraMode)
            {
                await ShellIpcHelper.SendIpcCommand(SharedConstants.FromSatelliteAppToShellIpcCommand.ShowEditor,
                    default);

                return;
            }

            _ = LaunchPlugin(PluginManager.Instance.EditorPluginInfo, forceLaunch: true, args);
#else
            _ = TryLaunchPlugin(EditorPluginInfo, false, args, true);
#endif
        }

#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
        /// <summary>
        /// Runs every requirement check before choosing how to apply the wallpaper. The finally
        /// block runs even after the early return for a cancelled check, and even when a check
        /// throws. So the apply step below is always attempted, and an exception thrown there
        /// replaces any earlier one.
        /// </summary>
        public async Task LaunchPlugin(PluginInformation info, bool forceLaunch = false, string args = "")
        {
            Log.Information(UiAssets.UI_0136, info.PluginPackageInfo?.WallpaperId);

            var customWindow = info.Wallpaper.Type == Wallpaper.WallpaperType.Custom;
            var localWindow = info.Wallpaper.Type == Wallpaper.WallpaperType.Path ||
                              info.Wallpaper.Type == Wallpaper.WallpaperType.Ruozu;

            var rl = false;
            var p = string.Empty;

            try
            {
                // The callback returns 0 to abort and 1 to continue. Non-custom wallpapers ask for
                // a local path through a picker and then a confirmation. Custom wallpapers show a
                // dialog on the custom window's XamlRoot, so that window must already exist.
                foreach (var f in info.CheckRequirements(customWindow, async _ =>
                         {
                             if (!customWindow)
                             {
                                 p = await PickLocalPluginPath();

                                 if (string.IsNullOrEmpty(p))
                                 {
                                     return 0;
                                 }

                                 rl = await ConfirmLocalPlugin();

                                 return 1;
                             }

                             Log.Information(UiAssets.UI_0137);

                             var tcs = new TaskCompletionSource<int>();

                             // The dialog has to be built and shown on the UI thread. The
                             // completion source carries its 0 or 1 result back to this callback.
                             await DispatcherQueue.EnqueueAsync(async () => { tcs.SetResult(await Run(GetCustomWindow()!.Content.XamlRoot)); });

                             return await tcs.Task;

                             async Task<int> Run(XamlRoot r)
                             {
                                 Log.Information(UiAssets.UI_0138);

                                 var wdc = new WebBrowserDialogControll();

                                 var x = new RedirectedDialog(r)
                                 {
                                     Title = UiAssets.UI_0128,
                                     Subtitle = UiAssets.UI_0049,
                                     PrimaryButtonStyle = Application.Current.Resources[UiAssets.UI_0061] as Style,
                                     PrimaryButtonText = UiAssets.UI_0068,
                                     SecondaryButtonText = UiAssets.UI_0069,
                                     Content = wdc,
                                     Width = 624,
                                     MinHeight = 480
                                 };

                                 Log.Information(UiAssets.UI_0139);

                                 x.XamlRoot.Changed += wdc.XamlRoot_Changed;

                                 // Waits until the dialog closes. The size is then frozen and
                                 // every control disabled, so the dialog cannot be used again
                                 // while it is being torn down.
                                 var result = await x.ShowAsync();

                                 x.Width = x.ActualWidth;
                                 x.Height = x.ActualHeight;

                                 x.IsEnabled = false;
                                 x.IsPrimaryButtonEnabled = false;
                                 x.IsSecondaryButtonEnabled = false;

                                 x.Style = null;

                                 rl = result == ContentDialogResult.Primary;

                                 // Falls back to a fixed .msi name under the upgrade cache when
                                 // the control gives no path. The path is adopted only if the user
                                 // pressed the primary button and the file exists.
                                 var path2 = wdc.OpenFilePathAndInfo ??
                                             System.IO.Path.Combine(Constants.UpgradeCachePath,
                                                 UiAssets.UI_0070 + ".msi");

                                 if (result == ContentDialogResult.Primary && System.IO.File.Exists(path2))
                                 {
                                     p = path2;
                                 }

                                 Log.Information(UiAssets.UI_0140);

                                 x.XamlRoot.Changed -= wdc.XamlRoot_Changed;
                                 GetCustomWindow()!.Content.XamlRoot.Changed -= wdc.XamlRoot_Changed;

                                 // Pressing neither button aborts the requirement loop. Both
                                 // buttons continue it.
                                 if (result == ContentDialogResult.None)
                                 {
                                     return 0;
                                 }

                                 if (result == ContentDialogResult.Secondary)
                                 {
                                     return 1;
                                 }

                                 return 1;
                             }
                         }))
                {
                    if (f == 0)
                    {
                        return;
                    }

                    // When rl is set, HandlePluginFile reads the picked file as it is. Otherwise
                    // File.Create truncates any existing file at p and the raw plugin body from the
                    // service is written into it.
                    await using var stream = rl ? null : System.IO.File.Create(p);

                    if (rl)
                    {
                        await HandlePluginFile(p!);

                        return;
                    }

                    await using var response =
                        await App.GetService<IPluginsService>().GetPluginFailedRaw(info.PluginPackageInfo.WallpaperId);

                    await response.CopyToAsync(stream);
                }
            }
            finally
            {
                // A forced launch, a first launch with no current plugin, or a Path/Ruozu
                // wallpaper starts the plugin outright. CurrentPluginInfo is recorded only for
                // non-forced, non-local launches, so the editor and local wallpapers never become
                // the current plugin.
                if (forceLaunch || PluginManager.Instance.CurrentPluginInfo is null || localWindow)
                {
                    Log.Debug(UiAssets.UI_0078);

                    await HandlePluginInformation(info, args, info.PluginPackageInfo);

                    if (!forceLaunch && !localWindow)
                    {
                        PluginManager.Instance.CurrentPluginInfo = info;
                    }
                }
                else
                {
                    // A plugin is already running. The wallpaper is prepared without launching,
                    // the old one is removed, and only then is the new one sent. If removal fails,
                    // a retry exception is thrown that carries info and args for a later attempt,
                    // and CurrentPluginInfo is left unchanged.
                    await HandlePluginInformation(info, args, info.PluginPackageInfo, false);

                    Log.Debug(UiAssets.UI_0141);

                    bool result;

                    if (info.PluginPackageInfo is null)
                    {
                        result = await PluginManager.Instance.RemoveWallpaperFromPlugin();

                        if (result)
                        {
                            Log.Debug(UiAssets.UI_0142);

                            await App.GetService<PluginManager>()
                                .SendMessageToPlugin(PluginManager.Instance.WallpaperPluginInfo, SharedConstants.SET_WALLPAPER,
                                    info.Wallpaper.ToJsonString());
                        }
                        else
                        {
                            PluginApplyWallpaperRetryException exception = new PluginApplyWallpaperRetryException();

                            exception.Data.Add(UiAssets.UI_0071, TrackPropNames.PluginApplyWallpaper);
                            exception.Data.Add(UiAssets.UI_0072, info);
                            exception.Data.Add(UiAssets.UI_0073, args);

                            throw exception;
                        }
                    }
                    else
                    {
                        result = await _ipcManager.AskForRemoveWallpaper();

                        if (result)
                        {
                            Log.Debug(UiAssets.UI_0143);

                            await PluginManager.Instance.SendSetWallpaperMessageToPlugin(info);
                        }
                        else
                        {
                            PluginApplyWallpaperRetryException exception = new PluginApplyWallpaperRetryException();

                            exception.Data.Add(UiAssets.UI_0071, TrackPropNames.PluginApplyWallpaper);
                            exception.Data.Add(UiAssets.UI_0072, info);
                            exception.Data.Add(UiAssets.UI_0073, args);

                            throw exception;
                        }
                    }

                    PluginManager.Instance.CurrentPluginInfo = info;
                }
            }
        }

        /// <summary>
        /// Only packages with plugin info are handled. A package without a special compatibility
        /// version uses the standard one. The show event is tracked for every package, but the
        /// shell is asked only for Ultra desktop packages.
        /// </summary>
        private async Task HandleSpecialVersion(PluginInformation info)
        {
            if (info is not { PluginPackageInfo: not null })
            {
                return;
            }

            // True when the server manifest carries a special compatibility version. It is
            // reported as "1" or "0".
            var version =
                info.Server is { PackageManifest.YienMakamaParameters.SpecialCompatibilityVersion: not null };
            var current = info.PluginPackageInfo.PackageManifest?.YienMakamaParameters
                ?.SpecialCompatibilityVersion == null;

            double? compVersion = current switch
            {
                true => UiUtils.StandardCompatibilityVersion,
                false => info.PluginPackageInfo.PackageManifest!.YienMakamaParameters!.SpecialCompatibilityVersion
            };

            var text = current switch
            {
                true => string.Format(AppConstants.IsZh ? UiAssets.UI_0147 : UiAssets.UI_0148, compVersion),
                false => string.Format(AppConstants.IsZh ? UiAssets.UI_0149 : UiAssets.UI_0150, UiAssets.UI_0116, compVersion)
            };

            var dict = new Dictionary<string, object>()
            {
                { TrackPropNames.Msg, TrackPropNames.MsgSource.DesktopWidgetToast },
                { TrackPropNames.CurrentWallpaperVersion, info.PluginPackageInfo.Version },
                { TrackPropNames.SpecialCompatibilityVersion, compVersion },
                { TrackPropNames.DesktopWidgetVersion, UiAssets.UI_0151 },
                { TrackPropNames.IsSpecialVersion, version ? "1" : "0" },
            };

            var sensors = App.GetService<SensorsReporter>();

            sensors.Track(TrackEventNames.SpecialVersionDialogShow, TrackViewNames.Index, dict);

            if (info.PluginPackageInfo.Desktop != PluginPackageInfo.DesktopMode.Ultra)
            {
                return;
            }

            var result = await ShellIpcHelper.SendIpcCommand(
                SharedConstants.FromSatelliteAppToShellIpcCommand.ReceiveCompatibilityVersion, new Dictionary<string, string>()
                {
                    { UiAssets.UI_0083, info.PluginPackageInfo.Version },
                    { UiAssets.UI_0084, compVersion.ToString()! }
                });

            Log.Information(UiAssets.UI_0152, result.YienMakamaParameters);

            // When the shell reports the wallpaper as IsInMakama, the toast is skipped.
            if (result.YienMakamaParameters?.IsInMakama == true)
            {
                return;
            }

            PageCoro(() =>
            {
                DispatcherQueue.EnqueueAsync(() =>
                {
                    _ = ApplyWallpaperLifeSpan.Active(text, UiAssets.UI_0085, UiAssets.UI_0086, info, null,
                        _ => { }, new LifeSpan.ContextParams(), true, $"{info.Wallpaper.Id}/{info.Wallpaper.Type}");
                });
            });
        }

        private PluginUpgradeControl _pluginUpgradeDialog;

        private void _pluginUpgradeManager_CurrentPluginUpgradeInformation(object? sender,
            PluginUpgradeInformation e)
        {
            // The upgrade event can arrive off the UI thread, and these controls must be created
            // on it.
            ThreadPoolUtils.RunInUiThread(() =>
            {
                Log.Information(UiAssets.UI_0144);

                var dict = new Dictionary<string, object>()
                {
                    { TrackPropNames.Msg, TrackPropNames.MsgSource.WallpaperUpdateDialog },
                    { TrackPropNames.CurrentVersion, e.PluginPackageInfo.Version },
                    { TrackPropNames.TargetVersion, e.Server.VersionCode },
                    { TrackPropNames.UpdatePeriod, "1" },
                };

                var sensors = App.GetService<SensorsReporter>();

                sensors.Track(TrackEventNames.WallpaperUpgradeDialogShow, TrackViewNames.Plugin, dict);

                // One upgrade control is reused across notifications and only its PluginInfo is
                // replaced. The window's XamlRoot is used when AbkframeNav has no content yet.
                _pluginUpgradeDialog ??= new PluginUpgradeControl();
                _pluginUpgradeDialog.PluginInfo = e;

                var xamlRoot = AbkframeNav.Content is null ? XamlRoot : AbkframeNav.Content.XamlRoot;

                var dialog = new RedirectedDialog(xamlRoot)
                {
                    Title = $"{UiAssets.UI_0079}{e.PluginPackageInfo.Version}{UiAssets.UI_0080}",
                    PrimaryButtonText = UiAssets.UI_0081,
                    CloseButtonText = UiAssets.UI_0082,
                    Style = Application.Current.Resources[UiAssets.UI_0047] as Style,
                    PrimaryButtonStyle = Application.Current.Resources[UiAssets.UI_0061] as Style,
                    Content = _pluginUpgradeDialog
                };

                PluginManager.Instance.CurrentPluginUpgradeInformation = e;

                _ = dialog.ShowAsync();
            });
        }

        /// <summary>
        /// async void, so the catch is the only handler for shell IPC failures. In ultra mode the
        /// shell is told that the menu has loaded.
        /// </summary>
        private async void RootLoaded()
        {
            try
            {
                if (App.UltraMode)
                {
                    await ShellIpcHelper.SendIpcCommand(SharedConstants.FromSatelliteAppToShellIpcCommand.MenuLoaded,
                        default);
                }
            }
            catch (Exception e)
            {
                Log.Error(UiAssets.UI_0145, e);
            }
        }

#endif

        private void SecondIcon_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            aQh.Visibility = Visibility.Collapsed;
            aQI.Visibility = Visibility.Visible;
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
            AnimateSecondIcon(true);
#endif
        }

        private void SecondIcon_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            aQh.Visibility = Visibility.Visible;
            aQI.Visibility = Visibility.Collapsed;
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
            AnimateSecondIcon(false);
#endif
        }

        private void InfoBar_OnUnloaded(object sender, RoutedEventArgs e)
        {
            Log.Warning(UiAssets.UI_0154);

            if (sender is not InfoBar infoBar)
            {
                return;
            }

            try
            {
                // The handler unhooks itself so that a later unload of the same InfoBar does not
                // fire it again.
                infoBar.Unloaded -= InfoBar_OnUnloaded;
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
                apL.Loaded = false;
#endif
            }
            catch (Exception exception)
            {
                Log.Error(UiAssets.UI_0155, exception.ToString());
            }
        }

        private void InfoBar_OnLoaded(object sender, RoutedEventArgs e)
        {
            Log.Information(UiAssets.UI_0156);
#if MAIN_WINDOW_FOREIGN_DESIGN // another design's plugin host, shell IPC and animations: their types exist in no part (README)
            apL.Loaded = true;
#endif
        }

        public async Task ActivateMainWindow()
        {
            await this.EnsureWindowIsVisible();
            await this.EnsureWindowIsInFrontGround();
        }

        private void MusicPlayerButton_Click(object sender, EventArgs e)
        {
            Log.Information(UiAssets.UI_0153);

            Common.Helpers.MusicPlayerLauncher.LaunchAndShow(UiAssets.UI_0089);
        }
    }
}
