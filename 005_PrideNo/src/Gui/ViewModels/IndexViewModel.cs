/*
 * Keeps the list of wallpaper category tags that the view binds to and resolves category ids to
 * items or names. The generated GetWallpaperCategoriesCommand loads categories from EngineClient
 * and caches a valid result in UserInfoProvider. When a load fails, the list is rebuilt from that
 * cache, or from a single "All" tag if the cache is empty.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Interface;
using Common.Net;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Gui.ViewModels.Enums;
using PrideNo.Models;
using PrideNo.Net;
using Serilog;


namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class IndexViewModel
{
    [ObservableProperty] private ObservableCollection<WallpaperCategoryItemViewModel> _categoryTagItems = [];


    /// <summary>
    /// Returns the matching tag when the id is already loaded; otherwise it builds a new item that
    /// is not added to CategoryTagItems.
    /// </summary>
    public WallpaperCategoryItemViewModel GetCategoryItem(string id, string name)
    {
        foreach (var item in CategoryTagItems)
        {
            if (item.Id == id) return item;
        }

        return new WallpaperCategoryItemViewModel(new WallpaperCatetoryItem { CategoryId = id, CategoryName = name });
    }
    /// <summary>
    /// Falls back to returning the id itself when no tag matches or enumeration throws, so callers
    /// always get a displayable string.
    /// </summary>
    public string GetCategoryName(string id)
    {
        try
        {
            foreach (var item in CategoryTagItems)
            {
                if (item.Id == id) return item.Name;
            }
        }
        catch (Exception e)
        {
            Log.Warning(e, UIResources.Key_NotInitial_Err, id);
        }

        return id;
    }

    [RelayCommand]
    private async Task GetWallpaperCategories()
    {
        var resp = await App.GetService<EngineClient>().GetWallpaperCategories();
        // A response is rejected if any record lacks an id or a name, so partial data never
        // replaces the list.
        if (resp.IsSuccess &&
            resp.Data != null &&
            !resp.Data.Records.IsNullOrEmpty() &&
            resp.Data.Records.All(d => !d.CategoryId.IsNullOrEmpty() && !d.CategoryName.IsNullOrEmpty()))
        {
            // Assigning a fresh collection fires the generated property change, so bindings pick
            // up the new list.
            CategoryTagItems = [];
            foreach (var (item, index) in resp.Data.Records.WithIndex())
            {
                CategoryTagItems.Add(new WallpaperCategoryItemViewModel(item));
            }

            try
            {
                // This cache feeds the fallback branch on later failed loads; a resolve failure is
                // only logged.
                App.GetService<IUserInfoReader, Services.UserInfoProvider>().CachedCategories =
                    resp.Data.Records.ToArray();
            }
            catch (Exception e)
            {
                Log.Warning(e, UIResources.Key_NotInitial_Err);
            }
        }
        else
        {
            //初始化默认的分类标签
            var items = App.GetService<IUserInfoReader, Services.UserInfoProvider>().CachedCategories;
            CategoryTagItems = [];
            if (!items.IsNullOrEmpty())
            {
                foreach (var item in items)
                {
                    CategoryTagItems.Add(new WallpaperCategoryItemViewModel(item));
                }
            }
            else
            {
                // Uses EnumExt.All as the id so the default tag can still be matched by
                // GetCategoryItem and GetCategoryName.
                CategoryTagItems.Add(new WallpaperCategoryItemViewModel(new WallpaperCatetoryItem
                    { CategoryName = UIResources.GetResString(UIResources.Key_All), CategoryId = EnumExt.All }));
            }

            // The error toast is shown even when cached tags were restored.
            Helpers.ToastsHelper.ShowMainError(resp.ErrMsg);
        }
    }
}
