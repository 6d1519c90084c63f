/*
 * Wraps one wallpaper filter definition as a bindable view model that offers a synthetic "all"
 * option followed by the filter's own options, each of which may carry sub-options. Selection
 * works in one of two modes. In multiple mode, the selection is read from each option's and
 * sub-option's IsSelected flag. In single mode, it is read from SelectedIndex into Options. The
 * getters turn the current selection into display text, joined key strings or a name list, so
 * callers should run UpdateSelectedItems or ResetAll after changing flags if they bind to
 * SelectedItems.
 */
using System.Collections.ObjectModel;
using Common.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Models;
using Resources;

namespace PrideNo.Gui.ViewModels;
using StringTable = Resources.StringTable;

[ObservableObject]
public partial class WallpaperFilterItemViewModel
{

  public event EventHandler? Reset;
  [ObservableProperty] public string? _name;
  [ObservableProperty] public string? _key;
  [ObservableProperty] public string? _icon;
  [ObservableProperty] public bool _multiple;
  public string? SensorKey;
  private int _selectedIndex;

  public int SelectedIndex
  {
    get => _selectedIndex;
    // Negative values are dropped, so the last valid index stays in place and the setter raises no
    // change notification.
    set
    {
      if (value >= 0)
      {
        SetProperty(ref _selectedIndex, value, StringTable.CachedString1111());
      }
    }
  }

  [ObservableProperty]
  public ObservableCollection<WallpaperFilterOptionItemViewModel> _selectedItems;

  [ObservableProperty] public bool _allSelected;
  [ObservableProperty] public bool _otherSelected;

  [ObservableProperty]
  public ObservableCollection<WallpaperFilterOptionItemViewModel> _options;

  public WallpaperFilterItemViewModel(WallpaperFilterItem item)
  {
    Name = item.FilterName;
    Key = item.FilterKey;
    SensorKey = item.FilterSensorKey;
    Multiple = item.Multiple;
    Icon = item.FilterIcon;
    Options = new ObservableCollection<WallpaperFilterOptionItemViewModel>();
    // The "all" option is built first and added at index 0, and the key getters rely on that
    // position. Its name is FilterNameDisplay when that is not empty; otherwise it is a prefix
    // plus FilterName.
    var allItem = new WallpaperFilterOptionItemViewModel(new WallpaperFilterOptionItem
    {
      OptionKey = StringTable.AllOptionKey(), OptionIcon = item.FilterIcon,
      OptionName = item.FilterNameDisplay.IsNullOrEmpty() ? $"{StringTable.CachedString2185()}{item.FilterName}" : item.FilterNameDisplay
    });
    Options.Add(allItem);
    if (!(item.Options.IsNullOrEmpty()))
      foreach (var option in item.Options!)
      {
        Options.Add(new WallpaperFilterOptionItemViewModel(option));
      }

    SelectedItems = new ObservableCollection<WallpaperFilterOptionItemViewModel>();
    // In single mode nothing is flagged, but SelectedIndex defaults to 0, which already points at
    // the "all" option.
    if (Multiple)
    {
      allItem.IsSelected = true;
      SelectedItems.Add(allItem);
    }
  }

  public void ResetAll()
  {
    foreach (var item in Options)
    {
      // Only options with a null or empty key stay selected, and sub-option flags are left as they
      // are.
      item.IsSelected = item.Key.IsNullOrEmpty();
    }

    UpdateSelectedItems();
  }

  public void UpdateSelectedItems()
  {
    // A new collection is built and assigned once, so the generated setter raises one change for
    // the whole rebuild rather than one per added item.
    var selectedItems = new ObservableCollection<WallpaperFilterOptionItemViewModel>();
    foreach (var item in Options)
    {
      if (item.IsSelected)
      {
        selectedItems.Add(item);
      }

      foreach (var subItem in item.SubOptions)
      {
        if (subItem.IsSelected)
        {
          selectedItems.Add(subItem);
        }
      }
    }

    SelectedItems = selectedItems;
  }

  public string GetDisplayText()
  {
    if (Multiple)
    {
      var selectedNames = new List<string>();
      foreach (var item in Options)
      {
        // A selected option with a non-empty key stands for itself and its sub-options are
        // skipped. If an option is unselected or has no key, its selected sub-options are listed
        // by name instead.
        if (item.IsSelected && !item.Key.IsNullOrEmpty())
        {
          if (item.HasSubOptions)
          {
            selectedNames.Add($"{StringTable.CachedString2185()}{item.Name}");
          }
          else
          {
            selectedNames.Add(item.Name);
          }
        }
        else
        {
          foreach (var subItem in item.SubOptions)
          {
            if (subItem.IsSelected && !subItem.Key.IsNullOrEmpty())
            {
              selectedNames.Add(subItem.Name);
            }
          }
        }
      }

      if (!selectedNames.IsNullOrEmpty())
      {
        return selectedNames.Join(StringTable.CachedString2241());
      }

      // If nothing is named, such as when only the "all" option is selected, the text falls back
      // to the prefix plus the filter name.
      return $"{StringTable.CachedString2185()}{Name}";
    }
    else
    {
      if (Options.IsNullOrEmpty() || Options.Count <= SelectedIndex || SelectedIndex < 0)
      {
        return $"{StringTable.CachedString2185()}{Name}";
      }

      return Options[SelectedIndex].Name;
    }
  }

  public string GetSelectedKeys()
  {
    if (Multiple)
    {
      // While the "all" option at index 0 is selected, individual choices are ignored. For
      // example, with options [All, A, B] where only A and B are selected, the result is A's and
      // B's keys joined by the separator.
      if (!Options.IsNullOrEmpty() && Options[0].IsSelected)
      {
        return StringTable.AllOptionKey();
      }
      else
      {
        var selectedKeys = new List<string>();
        foreach (var item in Options)
        {
          if (item.IsSelected && !item.Key.IsNullOrEmpty())
          {
            selectedKeys.Add(item.Key);
          }
        }

        return selectedKeys.Join(StringTable.CachedString1647());
      }
    }
    else
    {
      if (Options.IsNullOrEmpty() || Options.Count <= SelectedIndex || SelectedIndex < 0)
      {
        return StringTable.AllOptionKey();
      }

      return Options[SelectedIndex].Key!;
    }
  }
  public string GetSubSelectedKeys()
  {
    if (Multiple)
    {
      if (!Options.IsNullOrEmpty() && Options[0].IsSelected)
      {
        return StringTable.AllOptionKey();
      }
      else
      {
        var selectedKeys = new List<string>();
        foreach (var item in Options)
        {
          if (item.HasSubOptions)
          {
            foreach (var subItem in item.SubOptions)
            {
              if (subItem.IsSelected && !subItem.Key.IsNullOrEmpty())
              {
                selectedKeys.Add(subItem.Key);
              }
            }
          }
        }

        return selectedKeys.Join(StringTable.CachedString1647());
      }
    }
    else
    {
      // A single-select filter never reports sub-option keys.
      return StringTable.AllOptionKey();
    }
  }
  public List<string> GetSelectedNames()
  {
    var result = new List<string>();
    if (Multiple)
    {
      // Unlike GetDisplayText, this keeps every selected entry whatever its key, including the
      // "all" option, and it collects sub-options even when their parent is selected.
      foreach (var item in Options)
      {
        if (item.IsSelected)
        {
          result.Add(item.Name);
        }

        if (item.HasSubOptions)
        {
          foreach (var subItem in item.SubOptions)
          {
            if (subItem.IsSelected)
            {
              result.Add(subItem.Name);
            }
          }
        }
      }
    }
    else
    {
      if (!Options.IsNullOrEmpty() && Options.Count > SelectedIndex && SelectedIndex >= 0)
      {
        result.Add(Options[SelectedIndex].Name);
      }
    }

    return result;
  }
}
