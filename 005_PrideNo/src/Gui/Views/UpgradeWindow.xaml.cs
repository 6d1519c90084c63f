/*
 * Shows UpgradePage in a window without a system title bar and acts on the upgrade outcome that
 * page reports. The frame's Navigated and Navigating handlers attach and detach OnUpgradeResult so
 * that only the current page is listened to. On success, the window either asks the wallpaper
 * service to reboot, exiting the app if that fails, or asks the common pipe server to check for an
 * upgrade. A failure is only tracked, and the window closes in every case. Because the content
 * runs into the title bar, the close button's bounds become a passthrough region whenever the grid
 * loads or resizes.
 */
using System;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Services;
using Common.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views.Pages;
using PrideNo.Rpc;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Serilog;
using WinRT.Interop;
using WinUIEx;

namespace PrideNo.Gui.Views;

    public sealed partial class UpgradeWindow : Window
{
        OverlappedPresenter presenter;

        public UpgradeWindow()
        {
            InitializeComponent();
            presenter = AppWindow.Presenter as OverlappedPresenter;
            // Keeps the border but hides the system title bar; mainGrid then serves as the title
            // bar and drag area.
            presenter.SetBorderAndTitleBar(true, false);
            ExtendsContentIntoTitleBar = true;
            SetTitleBar(mainGrid);
            contentFrame.Navigating += ContentFrame_Navigating;
            contentFrame.Navigated += ContentFrame_Navigated;
            contentFrame.Navigate(typeof(UpgradePage));
            base.Closed += UpgradeWindow_Closed;

        }

        private void UpgradeWindow_Closed(object sender, WindowEventArgs args)
        {
            // Detaches every handler and clears the frame content so the page and controls stop
            // calling back into this closed window.
            base.Closed -= UpgradeWindow_Closed;
            closeButton.Click -= CloseButton_Click;
            mainGrid.Loaded -= MainGrid_Loaded;
            mainGrid.SizeChanged -= MainGrid_SizeChanged;
            contentFrame.Navigating -= ContentFrame_Navigating;
            contentFrame.Navigated -= ContentFrame_Navigated;
            contentFrame.Content = null;
            

        }

        private void ContentFrame_Navigated(object sender, NavigationEventArgs e)
        {
            {
                if (sender is Frame frame)
                {
                    var page = frame.Content as UpgradePage;
                    if (page != null)
                    {
                        page.UpgradeResult += OnUpgradeResult;
                    }

                }
            }
        }

        private void ContentFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (sender is Frame frame)
            {
                var page = frame.Content as UpgradePage;
                if (page != null)
                {
                    page.UpgradeResult -= OnUpgradeResult;
                }
            }
        }

        private async void OnUpgradeResult(object sender, bool success)
        {
            (sender as UpgradePage).UpgradeResult -= OnUpgradeResult;

            if (success)
            {
                // When IsNormalUpgrade is false, a success reboots the wallpaper service. If that
                // call throws or runs past 10 seconds, the app exits instead.
                if (App.GetService<MainUpgradeViewModel>().IsNormalUpgrade == false)
                {
                    App.GetService<SensorsReporter>().Track("blockDialogClose", null, "blockDialogClose");
                    try
                    {
                        var service= App.GetService<WallpaperServiceClient>();
                        var client= await service.GetClient();
                        await client.RebootAsync().WithTimeoutAsync(TimeSpan.FromSeconds(10));
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, nameof(OnUpgradeResult));
                        App.ExitApplication();
                    }
                }
                else
                {
                    try
                    {
                        // A null client skips the check. Exceptions, including the 10-second
                        // timeout, are only logged, and the window still closes.
                        var client = await App.GetService <RpcClientPool>()
                            .ConnectToAsync<IGarneVioCommonService>(EndpointHelper.GetDDWallpaperCommonPipeServer());
                        if (client != null)
                        {
                            await client.CheckUpgrade().WithTimeoutAsync(TimeSpan.FromSeconds(10));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, nameof(OnUpgradeResult));
                    }
                }
            }
            else
            {
                // The tracked label is "upgradeBtn" for a normal upgrade and "blockDialogClose"
                // otherwise.
                App.GetService<SensorsReporter>().Track("upgradeDialogClose",null,$"{(App.GetService<MainUpgradeViewModel>().IsNormalUpgrade ? "upgradeBtn" : "blockDialogClose")}");
            }

            this.Close();
        }

        private void MainGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (base.ExtendsContentIntoTitleBar)
            {
                SetDraggableArea();
            }
        }

        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (base.ExtendsContentIntoTitleBar)
            {
                SetDraggableArea();
            }
        }

        private void SetDraggableArea()
        {
            // RasterizationScale turns the button's view pixels into the physical pixels the
            // region API takes; 0 is treated as 1 so the rectangle does not collapse to nothing.
            var scale = mainGrid.XamlRoot.RasterizationScale == 0 ? 1 : mainGrid.XamlRoot.RasterizationScale;
            var transform = closeButton.TransformToVisual(mainGrid);
            var rect = new Windows.Foundation.Rect(0, 0, closeButton.ActualWidth, closeButton.ActualHeight);

            var transformedRect = transform.TransformBounds(rect);

            // With scale 1.5, a button at X 100 with width 40 becomes X 150 with width 60.
            var transformedBounds = ToRectInt32(transformedRect, scale);

            Windows.Graphics.RectInt32 dragRect = transformedBounds;

            Windows.Graphics.RectInt32[] rects = [dragRect];

            InputNonClientPointerSource nonClientInputSrc =
                InputNonClientPointerSource.GetForWindowId(this.AppWindow.Id);

            // Passthrough lets clicks reach the close button instead of starting a window drag
            // over the title-bar grid.
            nonClientInputSrc.SetRegionRects(NonClientRegionKind.Passthrough, rects);
        }

        private Windows.Graphics.RectInt32 ToRectInt32(Windows.Foundation.Rect rect, double scale)
        {
            // Each value is rounded to the nearest integer rather than truncated, so the region
            // stays within a pixel of the button at fractional scales.
            return new Windows.Graphics.RectInt32(
                _X: (int)Math.Round(rect.X * scale),
                _Y: (int)Math.Round(rect.Y * scale),
                _Width: (int)Math.Round(rect.Width * scale),
                _Height: (int)Math.Round(rect.Height * scale)
            );
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
