/*
 * Backs search suggestions by loading saved keywords from the user info provider at construction
 * and keeping them newest first, capped at ten, writing each change back to the provider. Hot
 * keywords come from the engine client when the command runs. HasHistory tracks whether the
 * history list holds any entries.
 */
using Common.Extensions;
using Common.Interface;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Services;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class SearchRecommendViewModel
    {
        [ObservableProperty]
        private bool _hasHistory;

        [ObservableProperty]
        private ObservableCollection<string> _historyKeywords;

        [ObservableProperty]
        private ObservableCollection<HotKeywordViewModel> _hotKeywords;

        public SearchRecommendViewModel()
        {
            var records = App.GetService<IUserInfoReader, UserInfoProvider>().Keywords;
            if (records.IsNullOrEmpty())
            {
                HistoryKeywords = new ObservableCollection<string>();
            }
            else
            {
                HistoryKeywords = new ObservableCollection<string>(records);
            }

            HasHistory = HistoryKeywords.Count > 0;
        }

        public void ClearHistory()
        {
            HistoryKeywords.Clear();
            HasHistory = false;
            // A null value clears the stored list, and the constructor reads null or empty as no
            // history.
            App.GetService<IUserInfoReader, UserInfoProvider>().Keywords = null;
        }

        [RelayCommand]
        private async Task GetHotSearchKeywordsAsync()
        {
            var res = await App.GetService<EngineClient>().GetHotSearchs();
            if (res.IsSuccess && res.Data?.Records is { })
            {
                var list = new List<HotKeywordViewModel>();
                foreach (var (record, index) in res.Data.Records.WithIndex())
                    list.Add(new HotKeywordViewModel(index, record.ShownKeyword, record.Keyword));

                // Keeps at most 15 entries.
                if (list.Count > 15)
                    list.RemoveRange(15, list.Count - 15);

                // Drops the remainder so the count is a multiple of three. For example, 14 records
                // lose 14 % 3 = 2 and leave 12.
                list.RemoveRange(list.Count - (list.Count % 3), list.Count % 3);
                HotKeywords = new ObservableCollection<HotKeywordViewModel>(list);
            }
        }

        public void AddHistoryKeyWord(string keyword)
        {
            // Removing an existing copy first keeps each keyword once and moves a repeated search
            // to the front.
            var existing = HistoryKeywords.IndexOf(keyword);
            if (existing != -1)
                HistoryKeywords.RemoveAt(existing);

            HistoryKeywords.Insert(0, keyword);
            while (HistoryKeywords.Count > 10)
                HistoryKeywords.RemoveLast();

            HasHistory = true;
            // Saves an array snapshot of the history, so later changes to the collection are not
            // stored until the next save.
            App.GetService<IUserInfoReader, UserInfoProvider>().Keywords = HistoryKeywords.ToArray();
        }
    }
}
