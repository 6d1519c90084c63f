namespace Common.Interface;

/// <summary>
/// Config.Net settings interface over the user info JSON file.
/// </summary>
public interface IUserInfoSettings
{
    string PhoneNumber { get; set; }
    bool IsVip { get; set; }
    DateTime FirstOrderTime { get; set; }
    DateTime LastOrderTime { get; set; }
    int CumulativePayment { get; set; }
    int CumulativeOrder { get; set; }
    bool VerifiedAuthor { get; set; }
    string Nickname { get; set; }
    string Avatar { get; set; }
    string Intro { get; set; }
    string VerifyStatus { get; set; }
    int Wallpapers { get; set; }
    string WallpapersDisplay { get; set; }
}
