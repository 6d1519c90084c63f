// Stand-in for the "WinUIEx" package (not served by NuGet here): only the members the client calls.
using System;
using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Graphics;

namespace WinUIEx
{
    /// <summary>
    /// Window helpers over <see cref="AppWindow"/>. Sizes are in device-independent pixels and are
    /// scaled by the window's DPI.
    /// </summary>
    public static class WindowExtensions
    {
        public static void SetIcon(this Window window, string iconPath)
        {
            window.AppWindow.SetIcon(iconPath);
        }

        public static void SetIsMaximizable(this Window window, bool enable)
        {
            if (window.AppWindow.Presenter is OverlappedPresenter presenter) presenter.IsMaximizable = enable;
        }

        public static void SetIsMinimizable(this Window window, bool enable)
        {
            if (window.AppWindow.Presenter is OverlappedPresenter presenter) presenter.IsMinimizable = enable;
        }

        public static void SetIsResizable(this Window window, bool enable)
        {
            if (window.AppWindow.Presenter is OverlappedPresenter presenter) presenter.IsResizable = enable;
        }

        public static void SetWindowSize(this Window window, double width, double height)
        {
            var scale = GetScale(window);
            window.AppWindow.Resize(new SizeInt32((int)(width * scale), (int)(height * scale)));
        }

        /// <summary>
        /// Centres the window in the work area of its display, optionally resizing it first.
        /// </summary>
        public static void CenterOnScreen(this Window window, double? width = null, double? height = null)
        {
            var appWindow = window.AppWindow;
            var scale = GetScale(window);
            var w = width.HasValue ? (int)(width.Value * scale) : appWindow.Size.Width;
            var h = height.HasValue ? (int)(height.Value * scale) : appWindow.Size.Height;
            var area = DisplayArea.GetFromWindowId(appWindow.Id, DisplayAreaFallback.Nearest).WorkArea;
            appWindow.MoveAndResize(new RectInt32(area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h));
        }

        private static double GetScale(Window window)
        {
            var dpi = GetDpiForWindow(WinRT.Interop.WindowNative.GetWindowHandle(window));
            return dpi == 0 ? 1d : dpi / 96d;
        }

        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hwnd);
    }
}
