/*
 * Presents one RankItem as bindable state: the constructor copies its title and image into
 * observable properties and marks it shown, and the generated RankClicked command acts on the
 * stored item.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Services;
using PrideNo.Models;
using PrideNo.Services;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PrideNo.Gui.ViewModels
{
    using Localization = Resources;
    [ObservableObject]
    public partial class RankViewModel
    {
        [ObservableProperty]
        public string _title;
        [ObservableProperty]
        public string _image;
        [ObservableProperty]
        public bool _show;
        [ObservableProperty]
        private RankItem _item;

        public RankViewModel(RankItem item)
        {
            Title = item.Title;
            Image = item.Image;
            Show = true;
            Item = item;
        }

        [RelayCommand]
        private async Task RankClicked()
        {
            // Navigation to the item's link happens only when its action type equals this
            // string-table entry; otherwise the click is only tracked.
            if(Item.ActionType == Localization.StringTable.GetString3425())
            {
                App.GetService<MainRouterService>().NavigateTo(Item.Link);
            }
            // The tracking event is sent for every click, navigated or not, and carries the item's
            // rank and link.
            App.GetService<SensorsReporter>().Track(Localization.StringTable.GetString3426(), new Dictionary<string, object>
            {
                {Localization.StringTable.StringAt2044(),  Item.Rank },
                {Localization.StringTable.CachedString2107(),  Item.Link }
            });
            
        }
    }
}
