using Common.Interface;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The carousel panel: how many wallpapers the carousel holds out of its maximum. The maximum set on
/// the panel is also the limit <see cref="CarouselCountLimit"/> checks before a wallpaper is added.
/// </summary>
public sealed partial class CarouselView : UserControl
{
    private static int maxCount;

    private readonly TextBlock countText = new();
    private int carouselCount;
    private int carouselMaxCount;
    private int displayCarouselCount;

    public CarouselView()
    {
        Content = countText;
    }

    /// <summary>
    /// True when the carousel already holds its maximum of wallpapers (no maximum set: no limit).
    /// </summary>
    public static bool CarouselCountLimit()
    {
        return maxCount > 0 && App.GetService<ICarouselSettingsService>().CarouselWallpapers.Count >= maxCount;
    }

    public int CarouselCount
    {
        get => carouselCount;
        set
        {
            carouselCount = value;
        }
    }

    public int CarouselMaxCount
    {
        get => carouselMaxCount;
        set
        {
            carouselMaxCount = value;
            maxCount = value;
            Refresh();
        }
    }

    /// <summary>
    /// The count shown on the panel.
    /// </summary>
    public int DisplayCarouselCount
    {
        get => displayCarouselCount;
        set
        {
            displayCarouselCount = value;
            Refresh();
        }
    }

    public bool IsLogin { get; set; }

    private void Refresh()
    {
        countText.Text = $"{DisplayCarouselCount}/{carouselMaxCount}";
    }
}
