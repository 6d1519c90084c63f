/*
 * Holds bindable profile fields for one guest user; the generated GetUserProfile command fetches
 * the profile through EngineClient and copies it into them, or shows an error toast on failure.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Extensions;
using PrideNo.Helpers;
using PrideNo.Net;
using Resources;

namespace PrideNo.Gui.ViewModels;
using StringTable = Resources.StringTable;

[ObservableObject]
public partial class GuestUserViewModel
{
    public GuestUserViewModel(string userId)
    {
        UserId = userId;
    }

    [ObservableProperty]
    private string _userId;

    [ObservableProperty]
    private string _nickname;

    [ObservableProperty]
    private string _avatar = StringTable.CachedString2245();

    [ObservableProperty]
    private bool _verified;

    [ObservableProperty]
    private string? _intro;

    [ObservableProperty]
    private int _wallpapers;

    [ObservableProperty]
    private string _wallpapersDisplay;

    [RelayCommand]
    private async Task GetUserProfile()
    {
        var res = await App.GetService<EngineClient>().GetUsersProfile(UserId);
        // A success without data also goes to the error toast.
        if (res.IsSuccess && res.Data != null)
        {
            Nickname = res.Data.Nickname;
            // A null or empty avatar falls back to the field's initial default.
            Avatar = res.Data.Avatar.NullOrEmptyDefault(StringTable.CachedString2245());
            Verified = res.Data.VerifiedAuthor;
            Intro = res.Data.Intro;
            Wallpapers = res.Data.Wallpapers;
            // Without display text the raw count is shown, so 12 becomes "12".
            WallpapersDisplay = res.Data.WallpapersDisplay.IsNullOrEmpty() ? res.Data.Wallpapers.ToString() : res.Data.WallpapersDisplay;
        }
        else
        {
            ToastsHelper.ShowMainError(res.ErrMsg);
        }
    }
}
