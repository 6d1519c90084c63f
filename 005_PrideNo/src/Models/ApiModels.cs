/*
 * Newtonsoft.Json binds each public field through its JsonProperty name, so a field can be renamed
 * in C# while the attribute text must keep matching the server's snake_case key. A key absent from
 * the JSON leaves the field at its default: null for strings, lists and nested objects, and 0 or
 * false for numbers and flags. Several responses wrap their items in a records list, and filter
 * options nest through SubOptions.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PrideNo.Models
{
    // Response and request models of EngineClient's requests, with the members their callers read.

    /// <summary>A calling code offered at phone sign-in.</summary>
    public class CtCode
    {
        [JsonProperty("code")] public string Code;
        [JsonProperty("name")] public string Name;
    }

    public class PhoneCaptchasResp
    {
        /// <summary>
        /// An int: a JSON null here makes Newtonsoft throw, because int cannot hold null, while a
        /// missing key just leaves 0.
        /// </summary>
        [JsonProperty("expire_seconds")] public int ExpireSeconds;
    }

    public class LoginByOnceTokenResp
    {
        [JsonProperty("user_id")] public string UserId;
        [JsonProperty("token")] public string Token;
    }

    public class GetFpTicketResp
    {
        [JsonProperty("ticket")] public string Ticket;
    }

    /// <summary>A user's public profile; also the record of a user search.</summary>
    public class UsersProfile
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("nickname")] public string Nickname;
        [JsonProperty("avatar")] public string Avatar;
        [JsonProperty("intro")] public string Intro;
        [JsonProperty("verified_author")] public bool VerifiedAuthor;
        /// <summary>
        /// Wallpapers holds a number and WallpapersDisplay a separate string sent beside it;
        /// nothing here keeps the two in step.
        /// </summary>
        [JsonProperty("wallpapers")] public int Wallpapers;
        [JsonProperty("wallpapers_display")] public string WallpapersDisplay;
    }

    public class UserSearchResp
    {
        /// <summary>
        /// A missing records key leaves Records null rather than empty, so code reading it must
        /// check for null before iterating; Total and HasNextPage are read independently of its
        /// length.
        /// </summary>
        [JsonProperty("records")] public List<UsersProfile> Records;
        [JsonProperty("total")] public int Total;
        [JsonProperty("has_next_page")] public bool HasNextPage;
    }

    public class HotSearchItem
    {
        [JsonProperty("keyword")] public string Keyword;
        [JsonProperty("shown_keyword")] public string ShownKeyword;
    }

    public class HotSearchsResp
    {
        [JsonProperty("records")] public List<HotSearchItem> Records;
    }

    public class TagItem
    {
        [JsonProperty("tag_id")] public string TagId;
        [JsonProperty("tag_name")] public string TagName;
    }

    public class WallpaperCatetoryItem
    {
        [JsonProperty("category_id")] public string CategoryId;
        [JsonProperty("category_name")] public string CategoryName;
        [JsonProperty("category_image")] public string CategoryImage;
        /// <summary>
        /// A double, so both an integer and a fractional JSON number bind.
        /// </summary>
        [JsonProperty("category_width")] public double CategoryWidth;
        [JsonProperty("category_color")] public string CategoryColor;
        [JsonProperty("category_tags")] public List<TagItem> CategoryTags;
    }

    public class WallpaperCategoriesResp
    {
        [JsonProperty("records")] public List<WallpaperCatetoryItem> Records;
    }

    public class WallpaperFilterOptionItem
    {
        [JsonProperty("option_name")] public string OptionName;
        [JsonProperty("option_key")] public string OptionKey;
        [JsonProperty("option_icon")] public string OptionIcon;
        [JsonProperty("option_desc")] public string OptionDesc;
        [JsonProperty("option_link")] public string OptionLink;
        /// <summary>
        /// The same type nested in itself: options may hold sub-options to any depth, each level
        /// bound by the same attributes.
        /// </summary>
        [JsonProperty("sub_options")] public List<WallpaperFilterOptionItem> SubOptions;
    }

    public class WallpaperFilterItem
    {
        [JsonProperty("filter_name")] public string FilterName;
        [JsonProperty("filter_key")] public string FilterKey;
        /// <summary>
        /// filter_sensor_key and sensor_key are two distinct server keys bound to two fields.
        /// </summary>
        [JsonProperty("filter_sensor_key")] public string FilterSensorKey;
        [JsonProperty("sensor_key")] public string SensorKey;
        [JsonProperty("multiple")] public bool Multiple;
        [JsonProperty("filter_icon")] public string FilterIcon;
        [JsonProperty("filter_name_display")] public string FilterNameDisplay;
        [JsonProperty("options")] public List<WallpaperFilterOptionItem> Options;
    }

    public class WallpaperFiltersResp
    {
        [JsonProperty("records")] public List<WallpaperFilterItem> Records;
    }

    public class RankItem
    {
        [JsonProperty("title")] public string Title;
        [JsonProperty("image")] public string Image;
        [JsonProperty("action_type")] public string ActionType;
        [JsonProperty("link")] public string Link;
        [JsonProperty("rank")] public int Rank;
    }

    public class RanksResp
    {
        [JsonProperty("records")] public List<RankItem> Records;
    }

    public class ResourcesBanners
    {
        [JsonProperty("loop_banners")] public List<BannerItem> LoopBanners;
        [JsonProperty("small_banners")] public List<BannerItem> SmallBanners;
        [JsonProperty("middle_banners")] public List<BannerItem> MiddleBanners;
    }

    /// <summary>The home page's resources of a category: its banners and rankings.</summary>
    public class ResourcesResp
    {
        /// <summary>
        /// A nested object: when banners is absent, Banners is null and Banners.LoopBanners would
        /// throw, so it needs a check first.
        /// </summary>
        [JsonProperty("banners")] public ResourcesBanners Banners;
        [JsonProperty("ranks")] public List<RankItem> Ranks;
    }

    public class CreateWallpaperReq
    {
        [JsonProperty("name")] public string Name;
        [JsonProperty("intro")] public string Intro;
        [JsonProperty("url")] public string Url;
        [JsonProperty("cover")] public string Cover;
        /// <summary>
        /// With Newtonsoft's default settings, a null field is written as a JSON null rather than
        /// left out.
        /// </summary>
        [JsonProperty("format")] public string Format;
    }

    public class CreateWallpaperResp
    {
        [JsonProperty("id")] public string Id;
    }

    public class HarmonizationTaskResp
    {
        [JsonProperty("id")] public string Id;
        [JsonProperty("wallpaper_id")] public string WallpaperId;
        /// <summary>
        /// Status stays the server's raw string; nothing here maps it to fixed values.
        /// </summary>
        [JsonProperty("status")] public string Status;
        [JsonProperty("url")] public string Url;
    }

    public class HarmonizationCurrentTaskResp
    {
        /// <summary>
        /// Task names a field, not System.Threading.Tasks.Task; this file does not import that
        /// namespace, so the name does not clash.
        /// </summary>
        [JsonProperty("task")] public HarmonizationTaskResp Task;
    }
}
