/*
 * Defines data shapes for share recording. ShareWallpaperInfo and ShareWallpaperAuthor are mapped
 * from JSON keys through Newtonsoft attributes. A start request carries an optional wallpaper
 * model, an optional duration override and an entrance string.
 */
using System.Collections.Generic;
using WallpaperRender.Models;

namespace ElbeLix.Services.ShareRecord;

public class ShareWallpaperInfo
{
    [Newtonsoft.Json.JsonProperty("_id")]
    public string Id { get; set; }

    [Newtonsoft.Json.JsonProperty("name")]
    public string Name { get; set; }

    [Newtonsoft.Json.JsonProperty("static_cover")]
    public string StaticCover { get; set; }

    [Newtonsoft.Json.JsonProperty("cover")]
    public string Cover { get; set; }

    [Newtonsoft.Json.JsonProperty("preview_video")]
    public string PreviewVideo { get; set; }

    /// <summary>
    /// Stays null if the JSON has no authors key, since no default list is assigned.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("authors")]
    public List<ShareWallpaperAuthor> Authors { get; set; }
}

public class ShareWallpaperAuthor
{
    [Newtonsoft.Json.JsonProperty("nickname")]
    public string Nickname { get; set; }
}

public class StartShareRecordRequest
{
    public WallpaperModel? Model { get; set; }
    public int? OverrideDurationSeconds { get; set; }
    public string Entrance { get; set; }
}
