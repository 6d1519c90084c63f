/*
 * Plain data holder for an end card: user nickname and avatar, wallpaper title and author,
 * activity image and text, and logo path.
 */
namespace ElbeLix.Services.ShareRecord;

public class EndcardModel
{
    public string UserNickname { get; set; }
    public string UserAvatarPath { get; set; }
    public string WallpaperTitle { get; set; }
    public string WallpaperAuthor { get; set; }
    public string ActivityImagePath { get; set; }
    public string ActivityText { get; set; }
    public string LogoImagePath { get; set; }
}   
