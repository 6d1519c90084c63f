/*
 * Holds one user search result for binding. The CommunityToolkit generator turns each
 * [ObservableProperty] field into a property that raises change notifications, and the constructor
 * fills every field through those properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels
{
    [ObservableObject]
    public partial class SearchUserResultViewModel
    {
        [ObservableProperty]
        public string _userId;
        [ObservableProperty]
        public string _nickname;
        [ObservableProperty]
        public string _avatar;
        [ObservableProperty]
        public string _intro;
        [ObservableProperty]
        public int _wallpapers;
        [ObservableProperty]
        public string _wallpapersDisplay;
        /// <summary>
        /// The count and its display text arrive separately, so WallpapersDisplay is not derived
        /// from Wallpapers here.
        /// </summary>
        public SearchUserResultViewModel(string userId, string nickname, string avatar,string intro, int wallpapers,string wallpapersDisplay)
        {
            UserId = userId;
            Nickname = nickname;
            Avatar = avatar;
            Intro = intro;
            Wallpapers = wallpapers;
            WallpapersDisplay = wallpapersDisplay;
        }
    }
}
