/*
 * Holds one screen item's text, image string and flag, each raising change notifications for data
 * binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class ScreenItemViewModel
{
    /// <summary>
    /// The toolkit generates public Text, ScreenImage and HasSecond properties from these fields.
    /// </summary>
    [ObservableProperty]
    private string? _text;

    [ObservableProperty]
    private string? _screenImage;

    [ObservableProperty]
    private bool _hasSecond;

    public ScreenItemViewModel() { }
}
