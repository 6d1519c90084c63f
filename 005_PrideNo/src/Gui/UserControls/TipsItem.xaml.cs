/*
 * Shows a wallpaper tip that, for visitor sessions, fetches an automatic wallpaper and its
 * details, displays its image and title, and for a free wallpaper asks the detail view model for
 * the next wallpaper. The constructor starts InitWallpaper without awaiting it, and
 * VisitorInfoChangedEvent starts it again. The hasAsk flag, which ManulWallpaperEvent also sets,
 * stops any later run after its delay. AutoWallpaperEvent is posted true before NextWallpaper, and
 * false on an exception or when the view model reports no download or extraction.
 */
using Common.Models;
using Common.Net;
using Common.UI.Events;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Gui.ViewModels;
using PrideNo.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Serilog;
using System;
using System.Numerics;
using System.Threading.Tasks;


// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace PrideNo.Gui.UserControls
{
    public sealed partial class TipsItem : UserControl
    {
        /// <summary>
        /// Stays at the test id unless a fetched wallpaper is free; tapping opens whatever id this
        /// holds.
        /// </summary>
        private string? IdWhenClick = UiConst.TestWallpaperId;
        public TipsItem()
        {
            this.InitializeComponent();
            App.GetService<EventBusService>().Register(this);
            // Not awaited: the constructor returns at once and the fetch goes on after the 3.5 s
            // delay.
            InitWallpaper();
        }

        private async Task InitWallpaper()
        {
            // Returns without touching hasAsk, so a later visitor change event can still start the
            // fetch.
            if (LoginHelper.IsUnlogin())
            {
                Log.Warning("访问壁纸速递，都没有登录");
                return;
            }

            //访客登录尚未完成，延迟等待写入的刷新token完成
            await Task.Delay(3500);

            if (hasAsk)
            {
                Log.Warning("访问壁纸速递，已经请求过，访客成功登录（后）的通知，所以不做任何必要响应");
                return;
            }
            // Only a visitor who is not logged in goes on to fetch, and it sets hasAsk first so
            // repeat runs stop. In the other branch hasAsk becomes true only when IsLogin is true,
            // which leaves later runs possible otherwise.
            if (LoginHelper.IsVisitor() && !LoginHelper.IsLogin())
            {
                hasAsk = true;
            }
            else
            {
                hasAsk = LoginHelper.IsLogin();
                Log.Warning("当前是访客登录或者网页登录（IsVisitor={IsVisitor},IsLogin={IsLogin}），直接使用免费壁纸信息", LoginHelper.IsVisitor(), LoginHelper.IsLogin());
                return;
            }

            var docAsync = await App.GetService<EngineClient>().AutoWallpaper();
            if (!docAsync.IsSuccess || docAsync.Data == null || docAsync.Data.ID == null)
            {
                Log.Information("访问壁纸速递之后，获取到壁纸的id不合法，重新调用获取还是失败：{Response}", docAsync.ToString());
                //这里不允许失败，无法继续，如果失败需要排查情况，直接return
                return;
            }
            var detailViewModel = App.GetService<WallpaperManageService>().GetWallpaperDetailViewModel(docAsync.Data.ID);
            //根据id调用接口获取填充内容
            var res2 = await App.GetService<EngineClient>().GetWallpaper(docAsync.Data.ID);
            // A failure here returns before the image, title or IdWhenClick change, so the control
            // keeps its earlier content.
            if (!res2.IsSuccess || res2.Data == null)
            {
                Log.Warning("访问壁纸速递之后，获取到壁纸的详情不合法，重新调用获取还是失败：{Response}", res2.ToString());
                return;
            }

            //设置免费壁纸预览图
            image.Source = new BitmapImage(new Uri(docAsync.Data.Image));
            //设置免费壁纸标题
            WallpaperTeitle.Text = docAsync.Data.Title;
            try
            {
                // A non-free wallpaper posts no event from here, and only the finally block may
                // post one.
                if (res2.Data.Free)
                {
                    IdWhenClick = docAsync.Data.ID;
                    //保存免费壁纸粒表状态，在"桌面，屏保"界面使用
                    App.GetService<EventBusService>().PostEvent(new AutoWallpaperEvent(true));
                    await detailViewModel.NextWallpaper();

                }
            }
            catch (Exception ex)
            {
                App.GetService<EventBusService>().PostEvent(new AutoWallpaperEvent(false));
            }
            finally
            {
                // Runs after success, an exception or a non-free wallpaper alike. A free wallpaper
                // whose NextWallpaper returns with nothing downloading or extracting therefore
                // posts true and then false.
                if (!detailViewModel.DownloadingOrExtracting)
                {
                    Log.Information("访问速递壁纸：壁纸正在下载，不能取消状态，不处理");
                    App.GetService<EventBusService>().PostEvent(new AutoWallpaperEvent(false));
                }
                else
                {
                    Log.Information("访问速递壁纸： 并非正在下载，不处理");
                }
            }
        }
        /// <summary>
        /// Shared between InitWallpaper and the manual-wallpaper handler; once it is true, any run
        /// returns at the check after its delay.
        /// </summary>
        bool hasAsk = false;

        //访问速递
        public void OnEvent(VisitorInfoChangedEvent param)
        {
            // Each visitor change starts a fresh run, delay included, and the returned task is
            // discarded.
            _ = this.InitWallpaper();
        }

        //用户手动点击了壁纸（不是下载按钮里的）,没法访问速递壁纸了
        public void OnEvent(ManulWallpaperEvent param)
        {
            // A manual pick blocks automatic fetching from then on, including a run already
            // waiting in its delay.
            if (!hasAsk)
            {
                hasAsk = true;
                Log.Warning("手动点击了壁纸，没法访问速递壁纸了");
            }
        }
        //开始下载壁纸,修改下载按钮标题
        public void OnEvent(AutoDownloadWallpaperEvent param)
        {
            btn_id.Text = UiConst.AutoDownloadWallpaperTitle;
        }

        private void Grid_Tapped(object sender, TappedRoutedEventArgs e)
        {
            Log.Information("TipsItem => Grid_Tapped");
            App.GetService<MainRouterService>().GotoWallpaperDetailPage(IdWhenClick);
        }
    }
}
