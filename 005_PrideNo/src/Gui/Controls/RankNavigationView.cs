/*
 * Adds a HeaderVisibility property that sets both NavigationView.AlwaysShowHeader and the header
 * part's Visibility. It is applied on every property change and again once the template is
 * applied.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Controls;

/// <summary>
/// The main window's side navigation; HeaderVisibility shows or hides its header.
/// </summary>
public partial class RankNavigationView : NavigationView
{
    public static readonly DependencyProperty HeaderVisibilityProperty =
        DependencyProperty.Register(nameof(HeaderVisibility), typeof(Visibility), typeof(RankNavigationView),
            new PropertyMetadata(Visibility.Visible, (d, _) => ((RankNavigationView)d).ApplyHeaderVisibility()));

    public Visibility HeaderVisibility
    {
        get => (Visibility)GetValue(HeaderVisibilityProperty);
        set => SetValue(HeaderVisibilityProperty, value);
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Before the template is applied GetTemplateChild finds no header, so a value set early
        // only reaches the header part here.
        ApplyHeaderVisibility();
    }

    // "HeaderContent" is the header's part in NavigationView's template.
    private void ApplyHeaderVisibility()
    {
        AlwaysShowHeader = HeaderVisibility == Visibility.Visible;
        if (GetTemplateChild("HeaderContent") is UIElement header)
            header.Visibility = HeaderVisibility;
    }
}
