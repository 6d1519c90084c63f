/*
 * Declares a serializable exception that carries a wallpaper model and forwards the model, an
 * optional message and an optional inner exception to WallpaperException.
 */
using System;

namespace WallpaperRender.Exceptions
{
    [Serializable]
    public class WallpaperPluginMediaCodecException : WallpaperException
    {
        public WallpaperPluginMediaCodecException(Models.IWallpaperModel model) : base(model)
        {
        }

        public WallpaperPluginMediaCodecException(Models.IWallpaperModel model, string message) : base(model, message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as the inner exception.
        /// </summary>
        public WallpaperPluginMediaCodecException(Models.IWallpaperModel model, string message, Exception inner) : base(model, message, inner)
        {
        }
    }
}
