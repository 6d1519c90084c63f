using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.Views.Pages;

[ObservableObject]
public partial class WallpaperGuideItemViewModel
{
    /// <summary>
    /// 预览视频链接
    /// </summary>
    [ObservableProperty]
    private string? _titleUrl;

    /// <summary>
    /// 预览图链接
    /// </summary>
    [ObservableProperty]
    private string? _backgroundUrl;

    /// <summary>
    /// 视频链接
    /// </summary>
    [ObservableProperty]
    private string? _videoUrl;

    /// <summary>
    /// 介绍链接
    /// </summary>
    [ObservableProperty]
    private string? _navigateUrl;
}
