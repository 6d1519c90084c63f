/*
 * Binds one filter item's options and sub-options to a drop-down and keeps its display text and
 * selected keys in sync. LoadData must run first: it stores the filter item and subscribes to
 * every option's and sub-option's property changes. Each IsSelected change goes through the
 * conflict check in ApplyItemChange. When that check allows it, the display text and the filter
 * item's selected items are refreshed, and SelectionChanged is raised. ToggleOption, SelectAll and
 * DeselectAll only set IsSelected, so their effects reach listeners through that same handler.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.Extensions;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class MultiSelectFilterViewModel
{
    [ObservableProperty] private bool _isDropDownOpen;
    [ObservableProperty] private string _displayText;

    public WallpaperFilterItemViewModel FilterItem;
    public event EventHandler? Reset;
    public event EventHandler<WallpaperFilterOptionItemViewModel>? RemoveItem;
    public event EventHandler<Dictionary<string, object>>? SelectionChanged;

    public MultiSelectFilterViewModel()
    {
    }

    /// <summary>
    /// A null argument leaves the view model as it was, with FilterItem still unset, so the later
    /// methods need a prior successful call.
    /// </summary>
    public void LoadData(WallpaperFilterItemViewModel filterItem)
    {
        if (filterItem is null) return;
        FilterItem = filterItem;
        FilterItem.Reset += OnReset;
        foreach (var filterOptions in FilterItem.Options)
        {
            // Sub-options share this handler, so a change at either level runs the same conflict
            // check and refresh.
            filterOptions.PropertyChanged += OnFilterChanged;
            foreach (var subOption in filterOptions.SubOptions)
            {
                subOption.PropertyChanged += OnFilterChanged;
            }
        }

        DisplayText = FilterItem.GetDisplayText();
    }

    private void OnReset(object? sender, EventArgs e)
    {
    }

    private void OnFilterChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(WallpaperFilterOptionItemViewModel.IsSelected))
        {
            var option = sender as WallpaperFilterOptionItemViewModel;
            // The key and state passed here belong to the option that raised the change, not to
            // the list's first option.
            if (ApplyItemChange(option.Key.IsNullOrEmpty(), option.IsSelected))
            {
                UpdateDisplayAndSelection();
            }
        }
    }

    public void ToggleOption(WallpaperFilterOptionItemViewModel option)
    {
        // 如果Multiple为true，则切换选中状态
        // 如果Multiple为false，则将选中的设置为false，并将option设置为true
        if (FilterItem.Multiple)
        {
            option.IsSelected = !option.IsSelected;
        }
        else
        {
            foreach (var filterOption in FilterItem.Options)
            {
                // Matching by equality leaves exactly the given option selected. Each assignment
                // raises its own change notification.
                filterOption.IsSelected = filterOption == option;
            }

            IsDropDownOpen = false;
        }
    }

    public void SelectAll()
    {
        // Only top-level options are set, and each assignment triggers OnFilterChanged separately.
        foreach (var filterOption in FilterItem.Options)
        {
            filterOption.IsSelected = true;
        }
    }

    public void DeselectAll()
    {
        foreach (var filterOption in FilterItem.Options)
        {
            filterOption.IsSelected = false;
        }
    }

    private void UpdateDisplayAndSelection()
    {
        DisplayText = FilterItem.GetDisplayText();
        FilterItem.UpdateSelectedItems();
        // For a Key of "tag", the dictionary holds "tag" mapped to the selected keys and "sub_tag"
        // mapped to the sub-option keys.
        SelectionChanged?.Invoke(this, new Dictionary<string, object>
        {
            { FilterItem.Key, FilterItem.GetSelectedKeys() },
            { "sub_" + FilterItem.Key, FilterItem.GetSubSelectedKeys() },
        });
    }

    /// <summary>
    /// 当第一项已选中，且其他带Key的选项（或其子选项）也有选中时，移除冲突的选项。
    /// 改变的选项Key为空且被选中时，移除其他带Key的已选选项；改变的选项带Key且被选中时，移除第一项。
    /// 返回true表示需要更新显示文本和选中项。
    /// </summary>
    /// <param name="firstItemKeyIsNullOrEmpty"></param>
    /// <param name="firstItemIsSelected"></param>
    private bool ApplyItemChange(bool firstItemKeyIsNullOrEmpty, bool firstItemIsSelected)
    {
        // 检查选项是否可用
        if (FilterItem.Options.IsNullOrEmpty()) return true;
        var first = FilterItem.Options.FirstOrDefault();
        var isFirstHaveSubOptionSelected = FilterItem.Options.Any(o => !o.Key.IsNullOrEmpty() && (o.IsSelected || o.SubOptions.Any(s => s.IsSelected)));
        // Example: the first option is selected and a keyed option "a" is also selected. That is a
        // conflict, so execution continues. With either condition missing, no conflict exists and
        // the refresh proceeds.
        if (!first.IsSelected || !isFirstHaveSubOptionSelected)
        {
            return true;
        }

        if (firstItemIsSelected)
        {
            if (firstItemKeyIsNullOrEmpty)
            {
                foreach (var subOption in FilterItem.Options.Where(o => !o.Key.IsNullOrEmpty() && (o.IsSelected || o.SubOptions.Any(s => s.IsSelected))))
                {
                    RemoveItem?.Invoke(this, subOption);
                }
            }
            else
            {
                RemoveItem?.Invoke(this, FilterItem.Options.FirstOrDefault());
            }
        }

        // A resolved conflict skips the refresh for this change; the display is refreshed only
        // when a later change passes the check above.
        return false;
    }
}
