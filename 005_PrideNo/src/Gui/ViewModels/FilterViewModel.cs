/*
 * Builds the wallpaper filter panel from a filter response fetched through the engine client,
 * turning each record into an item view model whose selection changes this class watches. After
 * each selection change it recomputes HasChanges and, unless a reset is running, raises
 * FilterChanged with the current query values. A successful response is cached in a static field,
 * so later instances reuse it without fetching again. Callers read selections through
 * GetAllFilterValues for query keys and GetAllFilterSensorData for selected names keyed by sensor
 * key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using PrideNo.Models;
using PrideNo.Net;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class FilterViewModel
{
    [ObservableProperty] private bool _isExpanded;
    [ObservableProperty] private bool _hasChanges;

    public ObservableCollection<WallpaperFilterItemViewModel> FilterItems { get; } = new();

    public event EventHandler<Dictionary<string, object>>? FilterChanged;

    /// <summary>
    /// Shared by every instance and set only on success, so a failed fetch leaves it null and a
    /// later load fetches again.
    /// </summary>
    private static WallpaperFiltersResp? _wallpaperFilterResp;

    /// <summary>
    /// Filled by LoadData; a repeated filter key keeps the last record's sensor key.
    /// </summary>
    private Dictionary<string, string> _filterSensorMap = new();

    public FilterViewModel()
    {
        // Not awaited, so FilterItems can still be empty right after construction.
        _ = LoadFilters();
    }

    private async Task LoadFilters()
    {
        if (_wallpaperFilterResp != null)
        {
            LoadData(_wallpaperFilterResp);
            return;
        }
        var resp = await App.GetService<EngineClient>().GetWallpaperFilters();
        // On failure nothing is cached and the items stay as they were.
        if (!resp.IsSuccess) return;
        _wallpaperFilterResp = resp.Data;
        LoadData(_wallpaperFilterResp);
    }

    public async Task TryRefreshFilters()
    {
        // Reloads only when no items exist, such as after a failed first fetch.
        if (FilterItems.IsNullOrEmpty())
        {
            await LoadFilters();
        }
    }


    public void LoadData(WallpaperFiltersResp response)
    {
        // Detaching handlers first keeps discarded items from raising changes into this model.
        ClearItems();
        _filterSensorMap.Clear();
        foreach (var item in response.Records)
        {
            var filterItemViewModel = new WallpaperFilterItemViewModel(item);
            filterItemViewModel.PropertyChanged += OnFilterItemPropertyChanged;

            _filterSensorMap[item.FilterKey] = item.SensorKey;
        
            FilterItems.Add(filterItemViewModel);
            
        }

        // Set directly rather than computed from the new items' selections.
        HasChanges = false;
    }

    public void ClearItems()
    {
        foreach (var item in FilterItems)
        {
            item.PropertyChanged -= OnFilterItemPropertyChanged;
        }

        FilterItems.Clear();
    }

    /// <summary>
    /// Set during ResetAll so the many per-item changes raise no FilterChanged; cleared once a
    /// check finds no selection left, or when ResetAll ends.
    /// </summary>
    private bool _isResetting;

    private void OnFilterItemPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // 自身选中,或者多选的选项选中,设置变化
        if (e.PropertyName == nameof(WallpaperFilterItemViewModel.SelectedIndex) ||
            e.PropertyName == nameof(WallpaperFilterItemViewModel.SelectedItems))
        {
            // The check runs before the flag test because it can clear _isResetting, so the change
            // that clears the last selection during ResetAll still raises one FilterChanged.
            CheckFiltersChanged();
            if (!_isResetting)
            {
                NotifyFilterChanged();
            }
        }
    }

    public void ToggleExpanded()
    {
        IsExpanded = !IsExpanded;
    }

    public void ResetAll()
    {
        _isResetting = true;
        foreach (var filterItem in FilterItems)
        {
            if (filterItem.Multiple)
            {
                filterItem.ResetAll();
            }
            else
            {
                // Single-select items with no options are skipped; index 0 is their default.
                if (filterItem.Options.Count <= 0) continue;
                filterItem.SelectedIndex = 0;
            }
        }

        _isResetting = false;
    }

    private void CheckFiltersChanged()
    {
        bool hasChanges = false;
        foreach (var filterItem in FilterItems)
        {
            if (!filterItem.Multiple)
            {
                // Any single-select index other than 0 counts as a change.
                if (filterItem.SelectedIndex != 0)
                {
                    hasChanges = true;
                    break;
                }
            }
            else
            {
                foreach (var topOption in filterItem.Options)
                {
                    // Options with an empty key never count as a selection.
                    if (topOption.Key.IsNullOrEmpty()) continue;
                    if (topOption.IsSelected || topOption.SubOptions.Any(x => x.IsSelected))
                    {
                        hasChanges = true;
                        break;
                    }
                }
            }
        }

        if (!hasChanges)
        {
            if (_isResetting)
            {
                _isResetting = false;
            }
        }
        
        HasChanges = hasChanges;
    }

    public Dictionary<string, object> GetAllFilterValues()
    {
        var values = new Dictionary<string, object>();
        foreach (var filterItem in FilterItems)
        {
            string selectedKeys = filterItem.GetSelectedKeys();
            if (!selectedKeys.IsNullOrEmpty())
            {
                values[filterItem.Key] = selectedKeys;
            }

            string selectedSubKeys = filterItem.GetSubSelectedKeys();
            if (!selectedSubKeys.IsNullOrEmpty())
            {
                // Sub-selections go under the item key with SubKeyPrefix in front, so a key "k"
                // yields SubKeyPrefix + "k".
                var subKey = FilterState.SubKeyPrefix + filterItem.Key;
                values[subKey] = selectedSubKeys;
            }
        }

        return values;
    }

    public Dictionary<string, object> GetAllFilterSensorData()
    {
        var sensorData = new Dictionary<string, object>();
        foreach (var filterItem in FilterItems)
        {
            var selectedNames = filterItem.GetSelectedNames();
            // Items without a sensor key add nothing, even when names are selected.
            if (!selectedNames.IsNullOrEmpty() && !filterItem.SensorKey.IsNullOrEmpty())
            {
                sensorData[filterItem.SensorKey] = selectedNames;
            }
        }
        return sensorData;
    }

    private void NotifyFilterChanged()
    {
        // Builds a new dictionary for each notification.
        FilterChanged?.Invoke(this, GetAllFilterValues());
    }
}
