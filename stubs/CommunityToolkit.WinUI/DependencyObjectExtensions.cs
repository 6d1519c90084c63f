// Stand-in for CommunityToolkit.WinUI 8.x (CommunityToolkit.WinUI.Extensions), which NuGet does not
// serve here. Only the visual-tree lookups PrideNo calls, walking VisualTreeHelper like the toolkit.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace CommunityToolkit.WinUI;

public static class DependencyObjectExtensions
{
    /// <summary>The element itself or the first descendant (depth first) whose Name equals <paramref name="name"/>.</summary>
    public static FrameworkElement FindDescendantOrSelf(this DependencyObject element, string name, StringComparison comparisonType = StringComparison.Ordinal)
    {
        if (element is FrameworkElement fe && string.Equals(fe.Name, name, comparisonType))
            return fe;
        int count = VisualTreeHelper.GetChildrenCount(element);
        for (int i = 0; i < count; i++)
        {
            var found = VisualTreeHelper.GetChild(element, i).FindDescendantOrSelf(name, comparisonType);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>The first ascendant of type <typeparamref name="T"/>, walking the visual parents.</summary>
    public static bool TryFindAscendant<T>(this DependencyObject element, out T ascendant) where T : DependencyObject
    {
        var parent = VisualTreeHelper.GetParent(element);
        while (parent != null)
        {
            if (parent is T match)
            {
                ascendant = match;
                return true;
            }
            parent = VisualTreeHelper.GetParent(parent);
        }
        ascendant = null;
        return false;
    }
}
