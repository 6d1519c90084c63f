/*
 * Stops wallpapers and takes them out of the service's `_wallpapers` list. Each method first picks
 * its targets: by type, preview state, model, screen, quality support or the `_pendingWallpapers`
 * queue. It then either terminates or closes each target, and removes it from `_wallpapers`. Most
 * methods then raise `ChangedEvent`. Scene wallpapers that match an incoming model by title can be
 * kept running: their user properties are saved instead.
 */
using Common.Consts;
using Common.Extensions;
using Common.Interface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WallpaperRender.Helpers;
using WallpaperRender.Interface;
using WallpaperRender.Models;

namespace WallpaperRender.Services
{
    public partial class WallpaperService : IWallpaperService, IDisposable
    {
        #region CLose all wallpaper

        /// <summary>
        /// `WallpaperType.None` acts as a wildcard, so `CloseAll(None, ...)` targets every
        /// wallpaper. When `force` is true, `Terminate` is used instead of `Close`. `ChangedEvent`
        /// is raised only when at least one wallpaper matched.
        /// </summary>
        public async Task CloseAll(WallpaperType wallpaperType, bool force)
        {
            var filtered = _wallpapers.FindAll(w => wallpaperType == WallpaperType.None || w.Model.WallpaperInfo.Type == wallpaperType);
            if (filtered.Count > 0)
            {
                foreach (var wallpaper in filtered)
                {
                    if (force)
                    {
                        await wallpaper.Terminate();
                    }
                    else
                    {
                        await wallpaper.Close();
                    }
                }
                // The predicate matches only the wallpapers collected above. Each match is also
                // removed from `filtered`, so each collected entry removes one item from
                // `_wallpapers`.
                _wallpapers.RemoveAll(wallpaper => filtered.Remove(wallpaper));
                ChangedEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Targets only wallpapers whose model is a preview. `raiseChanged` lets the caller
        /// suppress the event.
        /// </summary>
        public async Task CloseWallpaperWindow(bool quickClose, bool raiseChanged)
        {
            var list = _wallpapers.FindAll(w => w.Model.IsPreview);
            if (list.Count > 0)
            {
                foreach (var wallpaper in list)
                {
                    if (quickClose)
                    {
                        await wallpaper.Terminate();
                    }
                    else
                    {
                        await wallpaper.Close();
                    }
                }
                _wallpapers.RemoveAll(wallpaper => list.Remove(wallpaper));
                if (raiseChanged)
                    ChangedEvent?.Invoke(this, EventArgs.Empty);
            }
              
            // Preview handles are cleared even when no preview wallpaper was found.
            _previewHandles.Clear();
        }

        /// <summary>
        /// Passes a null model and `restore = true`. No wallpaper is kept by title, and every
        /// wallpaper on `screen`, plus any with mirror handles, is terminated.
        /// </summary>
        public async Task CloseScreenWallpaper(IDisplayMonitor screen, bool raiseChanged)
        {
            await CloseScreenAttachHandleWallpaper(screen, null, true, raiseChanged);
        }

        public async Task CloseWallpaperWindow(IWallpaperModel model, bool raiseChanged)
        {
            await CloseModelWallpaper(model, true, raiseChanged);
        }

        /// <summary>
        /// Matches wallpapers through `model.Compare`, so several entries can be closed for one
        /// model.
        /// </summary>
        private async Task CloseModelWallpaper(IWallpaperModel model, bool quickClose, bool raiseChanged)
        {
            var filtered = _wallpapers.FindAll(w => model.Compare(w.Model));
            if (filtered.Count > 0)
            {
                foreach (var wallpaper in filtered)
                {
                    if (quickClose)
                    {
                        await wallpaper.Terminate();
                    }
                    else
                    {
                        await wallpaper.Close();
                    }
                }
                _wallpapers.RemoveAll(wallpaper => filtered.Remove(wallpaper));
                if (raiseChanged)
                {
                    ChangedEvent?.Invoke(this, EventArgs.Empty);
                    // The follow-up preview close is started without being awaited. It only runs
                    // when `raiseChanged` is true.
                    if (model.IsPreview)
                        _ = ClosePreviewWallpaper();
                }
            }
        }

        /// <summary>
        /// Terminates non-preview wallpapers that support quality settings and returns them, so the
        /// caller knows which ones were stopped.
        /// </summary>
        public async Task<List<IWallpaper>> CloseApplicationWallpaper()
        {
            var closedWallpapers = new List<IWallpaper>();
            // If `Wallpapers` is non-empty, `ChangedEvent` fires even when no wallpaper passes the
            // filter.
            if (Wallpapers.Count > 0) 
            {
                var filtered = _wallpapers.FindAll(w => w.IsSupportQuality && !w.Model.IsPreview);
                foreach (var wallpaper in filtered)
                {
                    closedWallpapers.Add(wallpaper);
                    await wallpaper.Terminate();
                }
                _wallpapers.RemoveAll(wallpaper => filtered.Remove(wallpaper));
                ChangedEvent?.Invoke(this, EventArgs.Empty);
            }
            return closedWallpapers;
        }

        /// <summary>
        /// Returns true when a scene wallpaper on `screen` has the same title as `model`. That
        /// wallpaper is then kept: it is only dropped from the list.
        /// </summary>
        private async Task<bool> CloseScreenAttachHandleWallpaper(IDisplayMonitor screen, IWallpaperModel model, bool restore, bool raiseChanged)
        {
            // Loops over a copy, so removing items from `_wallpapers` inside the loop does not
            // disturb the enumeration.
            var filtered = new List<IWallpaper>(_wallpapers);
            foreach (var wallpaper in filtered)
            {
                // Matching requires a non-null model, the same screen, both types being scene
                // types, an ordinal title match, and the wallpaper not being paused by image mode.
                if (model != null 
                    && wallpaper.Screen.Equals(screen) 
                    && model.WallpaperInfo.Type.IsSceneWallpaperType() 
                    && wallpaper.Model.WallpaperInfo.Type.IsSceneWallpaperType()
                    && string.Equals(model.WallpaperInfo.Title, wallpaper.Model.WallpaperInfo.Title, StringComparison.Ordinal)
                    && !wallpaper.IsPausedByImageMode
                    )
                {
                    await WallpaperPlayerHelper.SaveUserProperties(wallpaper.Model.WallpaperInfo.Title);
                    _wallpapers.Remove(wallpaper);
                    // Returning here skips the remaining wallpapers and `ChangedEvent`.
                    return true;
                }
                // Any wallpaper that has mirror handles is closed as well, whatever screen it is
                // on.
                if (wallpaper.Screen.Equals(screen) || (wallpaper.MirrorHandles != null && wallpaper.MirrorHandles.Count > 0))
                {
                    if (restore)
                        await wallpaper.Terminate();
                    else
                    {
                        await wallpaper.Close();
                    }
                    _wallpapers.Remove(wallpaper);
                }
            }
            if (raiseChanged)
                ChangedEvent?.Invoke(this, EventArgs.Empty);
            return false;
        }

        /// <summary>
        /// Processes only `_pendingWallpapers`. With `restore`, every pending entry is terminated.
        /// Otherwise, entries matching `model` keep running with their properties saved, and the
        /// rest are closed.
        /// </summary>
        public async Task CloseAttachHandleWallpaper(bool restore, IWallpaperModel model, IDisplayMonitor screen, bool raiseChanged)
        {
            // With nothing pending, nothing is removed and no event is raised.
            if (_pendingWallpapers.Count <= 0)
                return;

            if (restore)
            {
                foreach (var wallpaper in _pendingWallpapers)
                {
                    await wallpaper.Terminate();
                    _wallpapers.Remove(wallpaper);
                }
            }
            else
            {
                foreach (var wallpaper in _pendingWallpapers)
                {
                    // A null `screen` matches a wallpaper on any screen.
                    if (model != null
                        && model.WallpaperInfo.Type.IsSceneWallpaperType() 
                        && wallpaper.Model.WallpaperInfo.Type.IsSceneWallpaperType()
                        && string.Equals(model.WallpaperInfo.Title, wallpaper.Model.WallpaperInfo.Title, StringComparison.Ordinal)
                        && !wallpaper.IsPausedByImageMode
                        && (screen == null || wallpaper.Screen.Equals(screen))
                        )
                        await WallpaperPlayerHelper.SaveUserProperties(wallpaper.Model.WallpaperInfo.Title);
                    else
                        await wallpaper.Close();
                    _wallpapers.Remove(wallpaper);
                }
            }

            // The queue is emptied in both branches, so a later call starts fresh.
            _pendingWallpapers.Clear();
            if (raiseChanged)
                ChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
