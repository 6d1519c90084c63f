/*
 * Holds an id, cover string and integer status; the toolkit generates change-notifying public
 * properties from these fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class CarouselItem
{
    [ObservableProperty]
    private string? _id;

    [ObservableProperty]
    private string? _cover;

    [ObservableProperty]
    private int _status;
}
