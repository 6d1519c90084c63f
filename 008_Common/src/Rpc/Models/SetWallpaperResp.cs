using Common.Consts;

namespace Common.Rpc.Models;

/// <summary>
/// Result of a set-wallpaper or preview request: what was applied (ApplyedWallpaper, Wallpapers),
/// whether it worked (Success, ErrCode / Code, Message) and the request it answers.
/// </summary>
public class SetWallpaperResp
{
    public ApplyedInformation ApplyedWallpaper { get; set; }

    public bool Success { get; set; }

    public int ErrCode { get; set; }

    public string Id { get; set; }

    public WallpaperType Type { get; set; }

    public string Uri { get; set; }

    public string Token { get; set; }

    public int Code { get; set; }

    public string Message { get; set; }

    public bool Viewer { get; set; }

    public List<ApplyedInformation> Wallpapers { get; set; }

    public string Monitor { get; set; }

    public string EngineErrorMessage { get; set; }

    public string EngineErrorMessage201 { get; set; }

    public string EngineErrorMessageFromEvent { get; set; }

    public string FFmpegErrorMessage { get; set; }
}
