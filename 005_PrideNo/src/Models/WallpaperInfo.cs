/*
 * Holds one wallpaper record read from JSON and picks which resolution's file URL and MD5 to use.
 * Reading FileUrl or FileMD5 asks UserBehaviorProvider for the preferred resolution and takes the
 * matching entry from FileUrls and FileMD5s. When nothing usable is found it falls back to the
 * flat file_url and file_md5, and it caches both chosen values together. Each pick also files the
 * wallpaper's Id under the resolution used, in a map shared by all instances, which
 * GetWallpaperRecord reads back. Helper types carry the per-resolution strings, the enable flags
 * and the paged list responses.
 */
using PrideNo.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Converters;
using Serilog;
using Common.Extensions;

namespace PrideNo.Models;

public class WallpaperInfo
{
    [JsonProperty("_id")]
    public string Id;

    [JsonProperty("name")]
    public string Name;

    [JsonProperty("intro")]
    public string Intro;

    [JsonProperty("cover")]
    public string Cover;

    [JsonProperty("static_cover")]
    public string StaticCover;

    [JsonProperty("hot_value")]
    public int HotValue;

    [JsonProperty("hot_value_display")]
    public string HotValueDisplay;

    [JsonProperty("authors")]
    public List<WallpaperAuthorInfo> Authors;

    [JsonProperty("original_price")]
    public string OriginalPrice;

    [JsonProperty("fg_tags")]
    public string[] FgTags;

    [JsonProperty("auto_validness")]
    public bool AutoValidness;

    [JsonProperty("free")]
    public bool Free;

    [JsonProperty("format")]
    [JsonConverter(typeof(TolerantEnumConverter), Common.Consts.WallpaperType.DfPAG)]
    public Common.Consts.WallpaperType Format;

    [JsonProperty("file_url")]
    public string file_url;

    /// <summary>
    /// Computed on each read until a non-empty URL is cached; each such read logs and updates the
    /// shared resolution map as a side effect.
    /// </summary>
    public string FileUrl => GetUrl();

    [JsonProperty("file_urls")]
    public ResolutionData FileUrls;

    [JsonProperty("recommended_resolution")]
    public string recommended_resolution;

    [JsonProperty("file_md5")]
    public string file_md5;

    /// <summary>
    /// Shares its cache with FileUrl: whichever of the two is read first fills both _cacheFileUrl
    /// and _cacheMD5.
    /// </summary>
    public string FileMD5 => GetMD5();

    [JsonProperty("file_md5s")]
    public ResolutionData FileMD5s;

    [JsonProperty("preview_video")]
    public string PreviewVideo;

    [JsonProperty("obtainable")]
    public bool Obtainable;

    [JsonProperty("resolution")]
    public string Resolution;

    [JsonProperty("resolution_type")]
    public string ResolutionType;

    [JsonProperty("size")]
    public long size;

    [JsonProperty("categories")]
    public string[] Categories;

    [JsonProperty("status")]
    public string Status;

    [JsonProperty("status_type")]
    public string StatusType;

    [JsonProperty("status_cn")]
    public string StatusCn;

    [JsonProperty("is_boutique")]
    public bool IsBoutique;

    [JsonProperty("downloads")]
    public int Downloads;

    [JsonProperty("is_owner")]
    public bool IsOwner;

    [JsonProperty("has_special_effects")]
    public bool HasSpecialEffects;

    [JsonProperty("auto_create_cover")]
    public bool AutoCreateCover;

    [JsonProperty("support_cloud_music")]
    public bool SupportCloudMusic;

    [JsonProperty("support_image_fusion")]
    public bool SupportImageFusion;

    /// <summary>
    /// Keeps 1 when the JSON has no use_scope.
    /// </summary>
    [JsonProperty("use_scope")]
    public int UseScope = 1;

    [JsonProperty("game_id")]
    public string GameId;

    [JsonProperty("game_name")]
    public string GameName;

    [JsonProperty("html_interaction")]
    public string HtmlInteraction;

    public bool Auto;

    public bool FromUU;

    /// <summary>Targets the wallpaper is turned on for (1 = on).</summary>
    public WallpaperExtendFirst ExtendFisrt = new();

    /// <summary>Ids of the carousel entries this wallpaper added.</summary>
    public List<string> CarouselIds;

    /// <summary>
    /// Filled together by GetUrl or GetMD5; an empty value counts as not cached, so the lookup runs
    /// again.
    /// </summary>
    private string _cacheFileUrl;
    private string _cacheMD5;

    /// <summary>
    /// Example: with a preference of OUTPUT_2K and FileUrls.Resolution2K set, it returns that URL
    /// and takes the MD5 from FileMD5s.Resolution2K. If Resolution2K is empty, the finally block
    /// falls back to file_url and file_md5 and records ResolutionType instead.
    /// </summary>
    private string GetUrl()
    {
        if (!_cacheFileUrl.IsNullOrEmpty())
        {
            Log.Debug("GetUrl 缓存命中 {0}", _cacheFileUrl);
            return _cacheFileUrl;
        }
        string fileUrl = null;
        string fileMd5 = null;
        string expectResolution = null;
        // Any exception while picking, for example FileMD5s being null while FileUrls is not, is
        // swallowed. The finally block then applies the fallback, because fileUrl is still null.
        try
        {
            expectResolution = UserBehaviorProvider.ResolutionPreference(Id, recommended_resolution);
            // Without per-resolution URLs the preference is dropped, so the switch takes the
            // default branch and uses the flat fields.
            expectResolution = FileUrls == null ? null : expectResolution;
            switch (expectResolution)
            {
                case Consts.OUTPUT_4K_PLUS:
                    {
                        fileUrl = FileUrls.Resolution4KPlus;
                        fileMd5 = FileMD5s.Resolution4KPlus;
                        break;
                    }
                case Consts.OUTPUT_4K:
                    {
                        fileUrl = FileUrls.Resolution4K;
                        fileMd5 = FileMD5s.Resolution4K;
                        break;
                    }

                case Consts.OUTPUT_2K:
                    {
                        fileUrl = FileUrls.Resolution2K;
                        fileMd5 = FileMD5s.Resolution2K;
                        break;
                    }

                case Consts.OUTPUT_1K:
                    {
                        fileUrl = FileUrls.Resolution1K;
                        fileMd5 = FileMD5s.Resolution1K;
                        break;
                    }

                case Consts.OUTPUT_PERFORMANCE:
                    {
                        fileUrl = FileUrls.PerformanceResolution;
                        fileMd5 = FileMD5s.PerformanceResolution;
                        break;
                    }

                case Consts.OUTPUT_ORIGIN:
                    {
                        fileUrl = FileUrls.OriginalResolution;
                        fileMd5 = FileMD5s.OriginalResolution;
                        break;
                    }

                default:
                    {
                        fileUrl = file_url;
                        fileMd5 = file_md5;
                        expectResolution = ResolutionType;
                        break;
                    }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // The fallback depends on the URL only: a found URL keeps whatever MD5 its branch
            // chose, even an empty one.
            if (string.IsNullOrEmpty(fileUrl))
            {
                fileUrl = file_url;
                fileMd5 = file_md5;
                expectResolution = ResolutionType;
                Log.Error("Can Not Find Url {0}", Id);
            }
            else
            {
                Log.Information("Wallpaper {Id} require {recommended_resolution} resolution found {expectResolution}", Id, recommended_resolution, expectResolution);
            }
        }
        // Records the resolution actually served rather than the requested one, so the shared map
        // matches what was used.
        UpdateWallpaperRecord(expectResolution);
        _cacheFileUrl = fileUrl;
        _cacheMD5 = fileMd5;
        return fileUrl;
    }

    /// <summary>
    /// Mirrors GetUrl but checks FileMD5s for the null case and falls back when the MD5 is empty.
    /// It overwrites both caches, so a URL cached earlier is replaced by the one paired with this
    /// MD5.
    /// </summary>
    private string GetMD5()
    {
        if (!_cacheMD5.IsNullOrEmpty())
        {
            Log.Debug("GetMD5 缓存命中 {0}", _cacheMD5);
            return _cacheMD5;
        }
        string fileUrl = null;
        string fileMd5 = null;
        string expectMd5 = null;
        try
        {
            expectMd5 = UserBehaviorProvider.ResolutionPreference(Id, recommended_resolution);
            expectMd5 = FileMD5s == null ? null : expectMd5;
            switch (expectMd5)
            {
                case Consts.OUTPUT_4K_PLUS:
                    {
                        fileMd5 = FileMD5s.Resolution4KPlus;
                        fileUrl = FileUrls.Resolution4KPlus;
                        break;
                    }
                case Consts.OUTPUT_4K:
                    {
                        fileMd5 = FileMD5s.Resolution4K;
                        fileUrl = FileUrls.Resolution4K;
                        break;
                    }

                case Consts.OUTPUT_2K:
                    {
                        fileMd5 = FileMD5s.Resolution2K;
                        fileUrl = FileUrls.Resolution2K;
                        break;
                    }

                case Consts.OUTPUT_1K:
                    {
                        fileMd5 = FileMD5s.Resolution1K;
                        fileUrl = FileUrls.Resolution1K;
                        break;
                    }

                case Consts.OUTPUT_PERFORMANCE:
                    {
                        fileMd5 = FileMD5s.PerformanceResolution;
                        fileUrl = FileUrls.PerformanceResolution;
                        break;
                    }

                case Consts.OUTPUT_ORIGIN:
                    {
                        fileMd5 = FileMD5s.OriginalResolution;
                        fileUrl = FileUrls.OriginalResolution;
                        break;
                    }

                default:
                    {
                        fileMd5 = file_md5;
                        fileUrl = file_url;
                        expectMd5 = ResolutionType;
                        break;
                    }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            if (string.IsNullOrEmpty(fileMd5))
            {
                fileMd5 = file_md5;
                fileUrl = file_url;
                expectMd5 = ResolutionType;
                Log.Error("Can Not Find MD5 {0}", Id);
            }
            else
            {
                Log.Information("Wallpaper {Id} require {recommended_resolution} resolution found {expectResolution}", Id, recommended_resolution, expectMd5);
            }
        }
        UpdateWallpaperRecord(expectMd5);
        _cacheMD5 = fileMd5;
        _cacheFileUrl = fileUrl;
        return fileMd5;
    }

    /// <summary>
    /// Moves this wallpaper's Id into the set for key by first removing it from every existing set
    /// and then adding it under key. Example: with {"4K": {a, b}}, calling with "2K" on wallpaper a
    /// leaves {"4K": {b}, "2K": {a}}. A null or empty key only logs a warning and changes nothing.
    /// </summary>
    public void UpdateWallpaperRecord(string key)
    {
        if (key.IsNullOrEmpty())
        {
            Log.Warning("壁纸 Id 不合法");
            return;
        }
        foreach (var kv in wallpaperMap)
        {
            wallpaperMap.AddOrUpdate(kv.Key, _ => [], (k, oldValue) =>
            {
                oldValue.Remove(Id);
                return oldValue;
            });
        }

        // 把该壁纸归类到 key 当前的清晰度下
        wallpaperMap.AddOrUpdate(key, _ => [Id], (k, oldValue) =>
        {
            oldValue.Add(Id);
            return oldValue;
        });
    }

    // 搜集壁纸记录时候，如果完全部在正确的清晰度下，是一件很容易的事情。如果出现一些不在正确的清晰度下，随着刷新会被逐步纠正
    private static readonly ConcurrentDictionary<string, HashSet<string>> wallpaperMap = new();

    /// <summary>
    /// Returns the first resolution whose set contains this Id. With no match, the default pair's
    /// key is null, so ResolutionType is returned.
    /// </summary>
    public string GetWallpaperRecord()
    {
        return wallpaperMap.FirstOrDefault(kv => kv.Value.Contains(Id)).Key ?? ResolutionType;
    }

    /// <summary>
    /// Returns false when FileMD5s is null; it looks only at the MD5s, not at FileUrls.
    /// </summary>
    public bool IsMultiResolution()
    {
        return FileMD5s is { } a && a.IsMultiResolution();
    }
}

public class WallpaperExtendFirst
{
    public int carousel;
    public int desktop;
    public int desklock;
    public int pc;
}

/// <summary>
/// One string per resolution tier; the same type holds URLs in FileUrls and MD5s in FileMD5s.
/// </summary>
public class ResolutionData
{
    [JsonProperty("4K+")]
    public string Resolution4KPlus;

    [JsonProperty("4K")]
    public string Resolution4K;

    [JsonProperty("2K")]
    public string Resolution2K;

    [JsonProperty("1K")]
    public string Resolution1K;

    [JsonProperty("performance")]
    public string PerformanceResolution;

    [JsonProperty("original")]
    public string OriginalResolution;

    /// <summary>
    /// Counts the non-empty tiers and returns true only for two or more. A single 4K entry scores 1
    /// and returns false.
    /// </summary>
    public bool IsMultiResolution()
    {
        var score = 0;
        score += !PerformanceResolution.IsNullOrEmpty() ? 1 : 0;
        score += !Resolution1K.IsNullOrEmpty() ? 1 : 0;
        score += !Resolution2K.IsNullOrEmpty() ? 1 : 0;
        score += !Resolution4K.IsNullOrEmpty() ? 1 : 0;
        score += !Resolution4KPlus.IsNullOrEmpty() ? 1 : 0;
        score += !OriginalResolution.IsNullOrEmpty() ? 1 : 0;
        return score > 1;
    }
}

public static class WallpaperInfoExtension
{
    /// <summary>
    /// Checks only the flat file_url and file_md5, so a record with data only in the per-resolution
    /// fields counts as invalid.
    /// </summary>
    public static bool IsDataValid(this WallpaperInfo source)
    {
        return source != null
               && !string.IsNullOrEmpty(source.file_url)
               && !string.IsNullOrEmpty(source.file_md5);
    }
}

/// <summary>
/// Same fields as WallpaperSearchResp but with no JsonProperty names, so Newtonsoft binds them by
/// their member names.
/// </summary>
public class WallpaperRecommendationsResp
{
    public List<WallpaperInfo> Records;

    public int Total;

    public string Cursor;
}

public class WallpaperSearchResp
{
    [JsonProperty("records")]
    public List<WallpaperInfo> Records;

    [JsonProperty("total")]
    public int Total;

    [JsonProperty("cursor")]
    public string Cursor;
}
