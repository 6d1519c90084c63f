/*
 * Builds the renderer object for one monitor from a wallpaper model, choosing the concrete
 * wallpaper class by the model's type and feeding it values read from user settings. The display
 * index passed to each renderer depends on whether wallpapers are arranged to span all monitors.
 * Types with no renderer end in PluginNotFoundException, one of three exception classes nested in
 * the factory.
 */
using Common.Interface;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Wallpapers;

namespace WallpaperRender.Factories
{
    public class WallpaperFactory : IWallpaperFactory
    {
        /// <summary>
        /// Creates a wallpaper instance based on the wallpaper model type.
        /// </summary>
        /// <param name="obj">The wallpaper model containing metadata.</param>
        /// <param name="display">The monitor to display on.</param>
        /// <param name="userSettings">User settings for wallpaper configuration.</param>
        /// <param name="displayService">Display service for monitor information.</param>
        /// <param name="isPreview">Whether this is a preview (thumbnail) instance.</param>
        /// <param name="isScreenSaver">Whether this is for screensaver mode.</param>
        /// <returns>The created wallpaper instance.</returns>
        public IWallpaper CreateWallpaper(IWallpaperModel obj, IDisplayMonitor display, IUserSettingsService userSettings, IDisplayService displayService, bool isPreview = false, bool isScreenSaver = false)
        {
            // Under the Expand arrangement the index is the last monitor's position, so three
            // monitors give 2; any other arrangement gives 0.
            var arrangement = userSettings.Settings.WallpaperArrangement;
            var displayNum = arrangement == Common.Consts.WallpaperArrangement.Expand
                ? displayService.DisplayMonitors.Count - 1
                : 0;

            // Several types share one renderer class: the three web-style types share one, picture
            // and gif share one, and four program-style types share one.
            switch (obj.WallpaperInfo.Type)
            {
                case Common.Consts.WallpaperType.web:
                case Common.Consts.WallpaperType.webTransparentSupport:
                case Common.Consts.WallpaperType.url:
                    // Web content gets the frame-rate setting, and the model's file path stands
                    // for either a local page or a URL.
                    return new Webview2Wallpaper(obj.FilePath, obj, display, displayNum, userSettings.Settings.PerformanceFps);
                case Common.Consts.WallpaperType.video:
                    // Video and image renderers both take the WallpaperScaling setting, so a
                    // scaling change affects both alike.
                    return new MediaPlayerWallpaper(obj.FilePath, obj, display, 0, userSettings.Settings.WallpaperScaling, displayNum, 30000);
                case Common.Consts.WallpaperType.picture:
                case Common.Consts.WallpaperType.gif:
                    return new ImageWallpaper(obj.FilePath, obj, display, 0, userSettings.Settings.WallpaperScaling, displayNum);

                // Unknown types are rejected as unsupported; executable-style content goes to the
                // program player.
                case Common.Consts.WallpaperType.unknown:
                    throw new PluginNotFoundException("Unsupported Wallpaper Type!");
                case Common.Consts.WallpaperType.application:
                case Common.Consts.WallpaperType.godot:
                case Common.Consts.WallpaperType.unity:
                case Common.Consts.WallpaperType.wpe:
                    // Program-style content receives WallpaperWaitTime rather than a frame rate or
                    // scaling setting.
                    return new ProgramWallpaper(obj.FilePath, obj, display, userSettings.Settings.WallpaperWaitTime, displayNum);
                case Common.Consts.WallpaperType.scene:
                case Common.Consts.WallpaperType.PKGV:
                case Common.Consts.WallpaperType.RePKG:
                    // Only scene renderers receive SceneQuality and the isScreenSaver flag.
                    return new SceneWallpaper(obj.FilePath, obj, display, userSettings.Settings.WallpaperWaitTime, userSettings.Settings.PerformanceFps, userSettings.Settings.SceneQuality, displayNum, isScreenSaver);
                default:
                    // Any type not listed above fails the same way as unknown, so callers need to
                    // handle only one exception type.
                    throw new PluginNotFoundException("Unsupported Wallpaper Type!");
            }
        }

        /// <summary>
        /// Nested in the factory, so code outside it names this
        /// WallpaperFactory.MsixNotAllowedException.
        /// </summary>
        public class MsixNotAllowedException : Exception
        {
            public MsixNotAllowedException()
            {
            }

            public MsixNotAllowedException(string message) : base(message)
            {
            }

            public MsixNotAllowedException(string message, Exception inner) : base(message, inner)
            {
            }
        }

        public class DepreciatedException : Exception
        {
            public DepreciatedException()
            {
            }

            public DepreciatedException(string message) : base(message)
            {
            }

            public DepreciatedException(string message, Exception inner) : base(message, inner)
            {
            }
        }

        /// <summary>
        /// Thrown by CreateWallpaper; catch it as WallpaperFactory.PluginNotFoundException.
        /// </summary>
        public class PluginNotFoundException : Exception
        {
            public PluginNotFoundException()
            {
            }

            public PluginNotFoundException(string message) : base(message)
            {
            }

            public PluginNotFoundException(string message, Exception inner) : base(message, inner)
            {
            }
        }
    }
}
