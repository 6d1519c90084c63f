/*
 * Wraps an avatar in a round two-pixel border and passes Source straight through to it. BorderType
 * changes only the border's padding.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// An avatar with a ring drawn inside or outside its edge (<see cref="UserControls.BorderType"/>).
/// </summary>
public sealed partial class BorderAvatarImage : UserControl
{
    private readonly AvatarImage avatar = new();
    private readonly Border border = new() { BorderThickness = new Thickness(2), CornerRadius = new CornerRadius(999) };
    private BorderType borderType;

    public BorderAvatarImage()
    {
        border.Child = avatar;
        Content = border;
    }

    public string Source
    {
        get => avatar.Source;
        set => avatar.Source = value;
    }

    public BorderType BorderType
    {
        get => borderType;
        set
        {
            borderType = value;
            // Outer leaves a two-pixel gap between ring and avatar, the same as the border
            // thickness. Any other value puts the avatar directly against the ring.
            border.Padding = value == BorderType.Outer ? new Thickness(2) : new Thickness(0);
        }
    }
}
