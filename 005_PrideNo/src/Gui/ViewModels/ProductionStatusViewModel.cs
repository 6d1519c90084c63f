/*
 * Builds a view model for a wallpaper's publishing status from a WallpaperInfo: the constructor
 * copies its status type and text, decides whether properties may be edited, then derives the
 * takedown explanation from those copied values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Models;

namespace PrideNo.Gui.ViewModels;

/// <summary>
///     发布状态
/// </summary>
[ObservableObject]
public partial class ProductionStatusViewModel
{
    [ObservableProperty] public string? _statusType;
    [ObservableProperty] public string? _statusText;
    [ObservableProperty] public bool _isPropertiesConfigurable;
    [ObservableProperty] public string? _takeDownText;

    //构造
    public ProductionStatusViewModel(WallpaperInfo wallpaperInfo)
    {
        // These two assignments must come before GetTakeDownText, which reads StatusType and falls
        // back to StatusText.
        StatusType = wallpaperInfo.StatusType;
        StatusText = wallpaperInfo.StatusCn;
        //有下架才能设置属性
        IsPropertiesConfigurable = (wallpaperInfo.Status == WallpaperStatus.TakedownCodeAdjust ||
                                    wallpaperInfo.Status == WallpaperStatus.TakedownCode) &&
                                   wallpaperInfo.HasSpecialEffects;

        //下架原因
        TakeDownText = GetTakeDownText();
    }

    /// <summary>
    ///     获取下架说明
    /// </summary>
    private string GetTakeDownText()
    {
        // This check tests StatusType, not Status. Any type other than the two takedown codes
        // leaves the status text as the explanation.
        if (StatusType == WallpaperStatus.TakedownCodeAdjust)
        {
            //已下架，但已经修改,可重新发布
            return Common.UI.Lang.WillBeCrossTaken;
        }

        if (StatusType == WallpaperStatus.TakedownCode)
        {
            //已下架,不能修改,只能删除原内容重新发布
            return Common.UI.Lang.MandatoryTaking;
        }

        return StatusText!;
    }
}
