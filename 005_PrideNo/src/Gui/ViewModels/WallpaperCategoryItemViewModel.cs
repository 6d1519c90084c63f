/*
 * Wraps a wallpaper category model in an observable view model, copying its scalar fields and
 * turning each model tag into a tag view model held in an observable collection.
 */
using System.Collections.ObjectModel;
using Common.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Gui.ViewModels;
using PrideNo.Models;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class WallpaperCategoryItemViewModel
    {
        
        /// <summary>
        /// The toolkit generates a notifying Name property from this field, and likewise for the
        /// fields below.
        /// </summary>
        [ObservableProperty]
        public string _name;

        [ObservableProperty]
        public string _id;
        
        [ObservableProperty]
        public string _image;
        
        [ObservableProperty]
        public double _width;

        [ObservableProperty]
        public string _color;
        
        [ObservableProperty]
        public ObservableCollection<WallpaperTagItemViewModel> _tags;
        
        public WallpaperCategoryItemViewModel(WallpaperCatetoryItem item)
        {
            Name = item.CategoryName;
            Id = item.CategoryId;
            Image = item.CategoryImage;
            Width = item.CategoryWidth;
            Color = item.CategoryColor;
            // Tags is created before the check, so it is never null, even when the model has no
            // tags.
            Tags = new ObservableCollection<WallpaperTagItemViewModel>();
            if (!item.CategoryTags.IsNullOrEmpty())
            {
                foreach (var tag in item.CategoryTags)
                {
                    // Each model tag gets its own view model, kept in the model's order.
                    Tags.Add(new WallpaperTagItemViewModel(tag));
                }
            }
        }
    }
}
