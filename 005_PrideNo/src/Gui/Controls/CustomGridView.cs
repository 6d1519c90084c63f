using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;

namespace PrideNo.Gui.Controls;

/// <summary>
/// The grid of search-history keywords in the main window's search pop-up; ColumnsSpacingDesired
/// is the space left after each item, ChildrenTransitions the items' transitions.
/// </summary>
public partial class CustomGridView : GridView
{
    public static readonly DependencyProperty ColumnsSpacingDesiredProperty =
        DependencyProperty.Register(nameof(ColumnsSpacingDesired), typeof(double), typeof(CustomGridView),
            new PropertyMetadata(0d));

    public double ColumnsSpacingDesired
    {
        get => (double)GetValue(ColumnsSpacingDesiredProperty);
        set => SetValue(ColumnsSpacingDesiredProperty, value);
    }

    public TransitionCollection ChildrenTransitions
    {
        get => ItemContainerTransitions;
        set => ItemContainerTransitions = value;
    }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        if (element is FrameworkElement container)
            container.Margin = new Thickness(0, 0, ColumnsSpacingDesired, 0);
    }
}
