/*
 * Bundles a game and wallpaper identity with profile-setting text and two URLs. All are init-only,
 * so every value must be supplied in the object initializer, and unset strings stay null.
 */
namespace Common.UI.Events
{
    public class GamePrivacyTipsEvent
    {
        public string GameId { get; init; }
        public string GameName { get; init; }
        public string WallpaperId { get; init; }
        public string ProfileSettingUrl { get; init; }
        public string ProfileTutorialUrl { get; init; }
        public string ProfileSettingTitle { get; init; }
        public string ProfileSettingSubTitle { get; init; }
        public string ProfileSettingButtonTxt { get; init; }
        public bool IsPreview { get; init; }
    }
}
