/*
 * Checks the wallpaper filter view models against a fixed two-filter response: a multi-choice Tag
 * filter whose Anime option has one sub-option, and a single-choice Sort filter. The tests call
 * MultiSelectFilterViewModel.ToggleOption directly and watch its RemoveItem and SelectionChanged
 * events, or FilterViewModel's FilterChanged. One test serves the same JSON from the local server
 * and polls until both filters arrive.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Newtonsoft.Json;
using PrideNo.Gui.ViewModels;
using PrideNo.Models;
using Xunit;

namespace Client.Tests.PrideNoViewModels;

/// <summary>
/// Filters as the home feed shows them: the server's filter list, one WallpaperFilterItemViewModel
/// per filter, the multi-select drop-down over it.
/// </summary>
public class FilterViewModelTests
{
    private const string FiltersJson = """
        {"records":[
          {"filter_name":"Tag","filter_key":"tag","multiple":true,"options":[
            {"option_name":"Anime","option_key":"anime","sub_options":[
              {"option_name":"Mecha","option_key":"mecha"}]},
            {"option_name":"Nature","option_key":"nature"}]},
          {"filter_name":"Sort","filter_key":"sort","multiple":false,"options":[
            {"option_name":"Hot","option_key":"hot"},
            {"option_name":"New","option_key":"new"}]}
        ]}
        """;

    /// <summary>
    /// Builds one WallpaperFilterItemViewModel per record, in the response's order: Tag first, then
    /// Sort.
    /// </summary>
    private static List<WallpaperFilterItemViewModel> LoadFilters()
    {
        var resp = JsonConvert.DeserializeObject<WallpaperFiltersResp>(FiltersJson)!;
        return resp.Records.Select(r => new WallpaperFilterItemViewModel(r)).ToList();
    }

    [Fact]
    public void MultiSelect_choosing_an_option_clears_all_and_reports_keys_and_sub_keys()
    {
        var tag = LoadFilters()[0];
        var dropDown = new MultiSelectFilterViewModel();
        dropDown.LoadData(tag);
        var removed = new List<WallpaperFilterOptionItemViewModel>();
        var changes = new List<Dictionary<string, object>>();
        // The page answers RemoveItem by clearing the conflicting option.
        dropDown.RemoveItem += (_, o) => { removed.Add(o); o.IsSelected = false; };
        dropDown.SelectionChanged += (_, d) => changes.Add(d);

        // Index 1 is Anime, so Options holds one entry ahead of the server's options; that leading
        // entry at index 0 is the one RemoveItem is expected to report.
        var anime = tag.Options[1];
        dropDown.ToggleOption(anime);
        anime.SubOptions[0].IsSelected = true;

        Assert.Same(tag.Options[0], removed.Single());
        Assert.False(tag.Options[0].IsSelected);
        var last = changes.Last();
        Assert.Equal("anime", last["tag"]);
        // The sub-option's key is reported under the filter key with a sub_ prefix, alongside the
        // option key under the plain filter key.
        Assert.Equal("mecha", last["sub_tag"]);
        Assert.Contains(anime, tag.SelectedItems);
        Assert.Contains(anime.SubOptions[0], tag.SelectedItems);
    }

    [Fact]
    public async Task Filters_load_from_the_server_and_report_a_choice_and_its_reset()
    {
        Answers.Set(("/WallpaperFilters", 200, FiltersJson));
        var filters = new FilterViewModel();
        // The filter list loads asynchronously after construction, so the test polls up to 100
        // times at 50 ms (about 5 s) until both filters are present.
        for (var i = 0; i < 100 && filters.FilterItems.Count < 2; i++) await Task.Delay(50);
        Assert.Equal(new[] { "tag", "sort" }, filters.FilterItems.Select(f => f.Key));
        var changes = new List<Dictionary<string, object>>();
        filters.FilterChanged += (_, values) => changes.Add(values);
        var tag = filters.FilterItems[0];
        var dropDown = new MultiSelectFilterViewModel();
        dropDown.LoadData(tag);
        dropDown.RemoveItem += (_, o) => o.IsSelected = false;

        // Options[2] is Nature, the second server option after the leading entry.
        dropDown.ToggleOption(tag.Options[2]);

        Assert.True(filters.HasChanges);
        Assert.Equal("nature", changes.Last()["tag"]);
        Assert.Equal("nature", filters.GetAllFilterValues()["tag"]);

        filters.ResetAll();

        Assert.False(filters.HasChanges);
        Assert.False(tag.Options[2].IsSelected);
        // After ResetAll the last reported values no longer carry nature for tag, whether the key
        // is absent or holds another value.
        Assert.NotEqual("nature", changes.Last().GetValueOrDefault("tag"));
    }

    [Fact]
    public void SingleChoice_toggle_keeps_only_the_clicked_option_and_closes()
    {
        var sort = LoadFilters()[1];
        var dropDown = new MultiSelectFilterViewModel();
        dropDown.LoadData(sort);
        dropDown.IsDropDownOpen = true;

        // Choosing New and then Hot in the single-choice Sort filter leaves only Hot selected; the
        // booleans read as leading entry, Hot, New.
        dropDown.ToggleOption(sort.Options[2]);
        dropDown.ToggleOption(sort.Options[1]);

        Assert.Equal(new[] { false, true, false }, sort.Options.Select(o => o.IsSelected));
        Assert.False(dropDown.IsDropDownOpen);
    }
}
