/*
 * Holds a tag's name and id as bindable properties with a selection flag, built either from a
 * TagItem model or by copying another view model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Models;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class WallpaperTagItemViewModel
{
    public WallpaperTagItemViewModel(TagItem tag)
    {
        Name = tag.TagName;
        Id = tag.TagId;
    }

    /// <summary>
    /// Copies only name and id, so the new instance starts with IsSelected false whatever the
    /// source's state.
    /// </summary>
    public WallpaperTagItemViewModel(WallpaperTagItemViewModel tag)
    {
        Name = tag.Name;
        Id = tag.Id;
    }

    [ObservableProperty] public string? _name;
    [ObservableProperty] public string? _id;
    [ObservableProperty] public bool _isSelected;
}
