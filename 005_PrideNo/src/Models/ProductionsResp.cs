using System.Collections.Generic;
using Newtonsoft.Json;

namespace PrideNo.Models
{
    /// <summary>A page of productions (works) or of the user's wallpapers.</summary>
    public class ProductionsResp
    {
        [JsonProperty("records")] public List<WallpaperInfo> Records;
        [JsonProperty("total")] public int Total;
        [JsonProperty("cursor")] public string Cursor;
    }
}
