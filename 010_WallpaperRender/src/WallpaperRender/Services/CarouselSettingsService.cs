/*
 * Keeps a list of carousel wallpaper entries stored as JSON at a shared path. It reloads the list
 * from disk before each query or change and writes it back afterward. Reads and writes hold a
 * GlobalFileMutex on that path, so they don't interleave with others using the same mutex. Add
 * replaces any entry with the same Id, Remove deletes the first match, and Running reports the
 * matching entry's status.
 */
using Serilog;
using System;
using System.Collections.Generic;
using static Common.Constants;
using Common.Helpers;
using Common.Interface;
using System.Collections.Concurrent;
using WallpaperRender.Models;
using Common;
using Newtonsoft.Json;
using Common.Rpc.Models;
using Newtonsoft.Json.Linq;
using ICarouselWallpaperModel = WallpaperRender.Models.ICarouselWallpaperModel;

namespace WallpaperRender.Services
{
    public class CarouselSettingsService : ICarouselSettingsService
    {
        /// <summary>
        /// Raised at the end of every Save call, including the one Load makes when no list could be
        /// read.
        /// </summary>
        public event EventHandler ChangedHandler;
        
        public Dictionary<string, string> CarouselWallpaperCover { get; set; }
        public List<ICarouselWallpaperModel> CarouselWallpapers { get; private set; }

        private readonly string CarouselWallpapersPath = CommonPaths.CarouselWallpapersPath;

        public CarouselSettingsService()
        {
            // Loading here means CarouselWallpapers is non-null once construction finishes,
            // because a failed first load falls back to an empty, saved list.
            LoadAll();
            CarouselWallpaperCover = new Dictionary<string, string>();
        }

        public bool Running(string id)
        {
            // Reloads first, so the answer reflects the file rather than the in-memory copy; an id
            // not in the list gives false.
            Load<List<ICarouselWallpaperModel>>();
            try
            {
                foreach (var item in CarouselWallpapers)
                {
                    if (item.Id == id)
                    {
                        if (item.Status == CarouselWallpaperStatus.Running)
                            return true;
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }
        public void Remove(string id)
        {
            try
            {
                Load<List<ICarouselWallpaperModel>>();
                // Only the first entry with the id is removed, and the list is saved even when
                // nothing matched.
                for (var i = 0; i < CarouselWallpapers.Count; i++)
                {
                    if (CarouselWallpapers[i].Id == id)
                    {
                        CarouselWallpapers.RemoveAt(i);
                        break;
                    }
                }

                Save<List<ICarouselWallpaperModel>>();
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while removing a carousel wallpaper.");
            }
        }

        public void Add(ICarouselWallpaperModel wallpaper)
        {
            try
            {
                Load<List<ICarouselWallpaperModel>>();
                // Removing an entry with the same Id before appending makes Add replace it and
                // move it to the end, so [a, b, c] plus a new b gives [a, c, b].
                for (var i = 0; i < CarouselWallpapers.Count; i++)
                {
                    if (CarouselWallpapers[i].Id == wallpaper.Id)
                    {
                        CarouselWallpapers.RemoveAt(i);
                        break;
                    }
                }

                CarouselWallpapers.Add(wallpaper);
                Save<List<ICarouselWallpaperModel>>();
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while adding a carousel wallpaper.");
            }
        }

        public void LoadAll()
        {
            Load<List<ICarouselWallpaperModel>>();
        }
        public void Save<T>()
        {
            // Any other T writes nothing but still raises ChangedHandler below.
            if (typeof(T) == typeof(List<ICarouselWallpaperModel>))
                try
                {
                    using (new GlobalFileMutex(CarouselWallpapersPath))
                    {
                        JsonStorage.StoreData<List<ICarouselWallpaperModel>>(CarouselWallpapersPath, CarouselWallpapers);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "An error occurred while saving carousel settings.");
                }


            ChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        public void Load<T>()
        {
            if (typeof(T) == typeof(List<ICarouselWallpaperModel>))
            {
                try
                {
                    using (new GlobalFileMutex(CarouselWallpapersPath))
                    {
                        // The JSON is read as concrete CarouselWallpaperModel items and copied
                        // into the interface-typed list. If reading fails, the error is logged and
                        // the previous list is kept.
                        CarouselWallpapers = new List<ICarouselWallpaperModel>(
                        JsonStorage.LoadData<List<CarouselWallpaperModel>>(CarouselWallpapersPath));
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "An error occurred while saving carousel settings.");
                }

                // This is reached only when no list was ever loaded; the empty list is then
                // written, replacing the file's contents.
                if (CarouselWallpapers == null)
                {
                    CarouselWallpapers = new List<ICarouselWallpaperModel>();
                    Save<List<ICarouselWallpaperModel>>();
                }
            }
        }

    }
}
