/*
 * Wraps a filter option model in a bindable view model whose constructor copies the option's text
 * fields and recursively wraps each nested sub-option, so a whole option tree becomes one
 * observable tree.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Common.Extensions;
using PrideNo.Models;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class WallpaperFilterOptionItemViewModel
{
    [ObservableProperty] public string _name;

    [ObservableProperty] public string _key;

    [ObservableProperty] public string _icon;

    [ObservableProperty] public string _desc;

    [ObservableProperty] public string _link;

    [ObservableProperty] public bool _showLink;

    /// <summary>
    /// Created empty up front so the constructor can append children, and so HasSubOptions sees an
    /// empty collection rather than null.
    /// </summary>
    [ObservableProperty] public ObservableCollection<WallpaperFilterOptionItemViewModel> _subOptions = new();

    [ObservableProperty] public bool _isSelected;

    [ObservableProperty] public bool _isSubOption;

    [ObservableProperty] public bool _isExpanded;

    public bool HasSubOptions => !SubOptions.IsNullOrEmpty();

    public WallpaperFilterOptionItemViewModel(WallpaperFilterOptionItem item)
    {
        Name = item.OptionName;
        Key = item.OptionKey;
        Icon = item.OptionIcon;
        Desc = item.OptionDesc;
        Link = item.OptionLink;
        // A null or empty source list leaves SubOptions empty.
        if (!item.SubOptions.IsNullOrEmpty())
        {
            foreach (var filterOptionItem in item.SubOptions!)
            {
                // Recurses to any depth; only children get IsSubOption set, so a top-level option
                // keeps false.
                var wallpaperFilterOptionItemViewModel = new WallpaperFilterOptionItemViewModel(filterOptionItem)
                {
                    IsSubOption = true
                };
                SubOptions.Add(wallpaperFilterOptionItemViewModel);
            }
        }
    }
}
