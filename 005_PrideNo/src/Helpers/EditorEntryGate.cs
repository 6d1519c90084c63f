/*
 * Decides whether the H5 content editor entry is shown, returning a Visibility value or, through
 * ShouldHide, a bool. Channels outside a one-entry whitelist are shown. For a whitelisted channel,
 * a fixed fallback applies if the settings group is not yet synced or its sync failed. Otherwise
 * the entry is hidden only when both the current channel and the current version appear in
 * comma-separated lists from that group. Each branch logs its inputs and result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Resources;
using Common.Utils;
using PrideNo.Services;
using Microsoft.UI.Xaml;

namespace PrideNo.Helpers;
using StringTable = Resources.StringTable;

/// <summary>
/// H5 内容编辑器入口显隐 gate。决策顺序：
///   1) 渠道不在受控渠道名单 → 显示
///   2) 未拿到超时公告表数据/请求失败兜底：命中灰度渠道的隐藏，其他的显示
///   3) 当前渠道命中 taCloseCurrentChannel 且当前版本命中 taCloseCurrentVersion → 隐藏，否则显示
/// </summary>
public static class EditorEntryGate
{
    /// <summary>
    /// Null, empty or whitespace channels are never gated. Matching ignores case because the set
    /// uses OrdinalIgnoreCase.
    /// </summary>
    public static bool IsGatedChannel(string channel)
    {
        if (string.IsNullOrWhiteSpace(channel))
            return false;
        return GrayscaleChannelWhitelist.Contains(channel);
    }

    /// <summary>
    /// 便捷方法：直接判断是否应当隐藏编辑器入口。
    /// </summary>
    public static bool ShouldHide() => GetCurrentVisibility() == Visibility.Collapsed;

    /// <summary>
    /// 按当前渠道与超时公告表判断编辑器入口显隐。
    /// </summary>
    public static Visibility GetCurrentVisibility()
    {
        var currentChannel = PackageUtils.AppChannel;
        if (!IsGatedChannel(currentChannel))
        {
            Serilog.Log.Information(StringTable.qI(), currentChannel);
            return Visibility.Visible;
        }

        var logicSettingService = App.GetService<LogicSettingService>();
        // Unsynced is checked before sync failure. Both give the same fallback and differ only in
        // the log template.
        if (!logicSettingService.IsGroupSynced(StringTable.EI()))
        {
            var fallback = string.Equals(currentChannel, StringTable.qi(), StringComparison.OrdinalIgnoreCase)
                ? Visibility.Collapsed
                : Visibility.Visible;
            Serilog.Log.Information(StringTable.qJ(), currentChannel, fallback);
            return fallback;
        }
        if (logicSettingService.IsSyncFailed())
        {
            var fallback = string.Equals(currentChannel, StringTable.qi(), StringComparison.OrdinalIgnoreCase)
                ? Visibility.Collapsed
                : Visibility.Visible;
            Serilog.Log.Information(StringTable.qj(), currentChannel, fallback);
            return fallback;
        }

        // A null or blank list from settings makes its match false, which keeps the entry visible.
        var channelList = logicSettingService.GetString(StringTable.EI(), StringTable.PU(), null);
        var versionList = logicSettingService.GetString(StringTable.EI(), StringTable.Pu(), null);
        var currentVersion = StringTable.Qy();
        var channelHit = MatchEntryControlList(currentChannel, channelList);
        var versionHit = MatchEntryControlList(currentVersion, versionList);
        var visibility = (channelHit && versionHit) ? Visibility.Collapsed : Visibility.Visible;
        Serilog.Log.Information(StringTable.qK(), 
            currentChannel, currentVersion, channelList, versionList,
            channelHit, versionHit, visibility);
        return visibility;
    }

    /// <summary>
    /// The runtime initializes this before any static member of the class is accessed, so
    /// IsGatedChannel can use it even though it is declared further down.
    /// </summary>
    private static readonly HashSet<string> GrayscaleChannelWhitelist = new(StringComparer.OrdinalIgnoreCase)
    {
        StringTable.qi(),
    };

    /// <summary>
    /// Splits on commas, trims each item and drops blanks, then compares ignoring case. For
    /// example, current "b" against " a, B ,," yields the items "a" and "B" and matches.
    /// </summary>
    private static bool MatchEntryControlList(string current, string configured)
    {
        if (string.IsNullOrWhiteSpace(current))
            return false;
        if (string.IsNullOrWhiteSpace(configured))
            return false;

        return configured
            .Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(static value => value.Trim())
            .Where(static value => value.Length > 0)
            .Contains(current, StringComparer.OrdinalIgnoreCase);
    }
}
