namespace Common.Rpc.Models;

/// <summary>
/// A carousel operation requested by the UI, with its optional arguments.
/// </summary>
public class WallpaperCarouselReq
{
    public CarouselOperation Opration { get; set; }

    public Dictionary<string, object> ExArgs { get; set; }

    public enum CarouselOperation
    {
        Start,
        Pause,
        Stop,
        UpdateList,
        GetCurrentStatus,
        Open,
        Delete,
        UnSubscribe
    }
}

/// <summary>
/// Result of a carousel operation; RespArgs holds the values the operation reports back.
/// </summary>
public class WallpaperCarouselResp
{
    public bool Result { get; set; }

    public Dictionary<string, object> RespArgs { get; set; } = new();
}
