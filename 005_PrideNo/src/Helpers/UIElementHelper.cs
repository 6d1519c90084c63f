/*
 * Searches the visual tree through VisualTreeHelper. The two FrameworkElement lookups walk
 * depth-first and stop at the first element whose exact runtime type is T and, for the name
 * lookup, whose Name matches. FindChildrenOfType collects every descendant assignable to T, and
 * GetRealizedContainers gathers the FlipView item containers that currently exist.
 */
using System.Collections.Generic;
using PrideNo.Gui.UserControls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using VirtualKey = global::Windows.System.VirtualKey;

namespace PrideNo.Helpers;

public static class UIElementHelper
{
    public static T? GetFrameworkElementByName<T>(this FrameworkElement referenceElement, string name)
        where T : FrameworkElement
    {
        FrameworkElement child = null;
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(referenceElement); i++)
        {
            child = VisualTreeHelper.GetChild(referenceElement, i) as FrameworkElement;
            // GetType() equality means a subclass of T never matches.
            if (child != null && child.GetType() == typeof(T) && child.Name == name)
                break;

            if (child != null)
            {
                // Recurses into the child's subtree, reusing the variable; the loop stops as soon
                // as the recursive result matches.
                child = GetFrameworkElementByName<T>(child, name);
                if (child != null && child.GetType() == typeof(T) && child.Name == name)
                    break;
            }
        }

        return child as T;
    }

    public static T? GetFrameworkElementByType<T>(FrameworkElement referenceElement)
        where T : FrameworkElement
    {
        FrameworkElement child = null;
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(referenceElement); i++)
        {
            child = VisualTreeHelper.GetChild(referenceElement, i) as FrameworkElement;
            if (child != null && child.GetType() == typeof(T))
                break;

            if (child != null)
            {
                child = GetFrameworkElementByType<T>(child);
                if (child != null && child.GetType() == typeof(T))
                    break;
            }
        }

        return child as T;
    }

    public static IEnumerable<FlipViewItem> GetRealizedContainers(FlipView? flipView)
    {
        var result = new List<FlipViewItem>();

        // Returns an empty list when the FlipView or its ItemsSource is null, although the loop
        // below walks Items.
        if (flipView?.ItemsSource == null)
            return result;

        var items = flipView.Items;
        var index = 0;

        foreach (var item in items)
        {
            // 尝试获取容器
          
                var container = flipView.ContainerFromItem(item) as FlipViewItem;
                // ContainerFromItem returns null for items whose container has not been generated,
                // so virtualized items are left out.
                if (container != null)
                {
                    result.Add(container);
                }
           
            index++;
        }

        return result;
    }

    public static IEnumerable<FixImage> FindFixImages(DependencyObject container)
    {
        return FindChildrenOfType<FixImage>(container);
    }

    public static IEnumerable<T> FindChildrenOfType<T>(DependencyObject parent) where T : DependencyObject
    {
        var results = new List<T>();

        // A null parent yields an empty list.
        if (parent == null) return results;

        var childrenCount = VisualTreeHelper.GetChildrenCount(parent);

        for (var i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            // Uses "is", so derived types match too. The search keeps descending below a match, so
            // nested matches appear in pre-order, and the parent itself is never included.
            if (child is T typedChild)
            {
                results.Add(typedChild);
            }

            results.AddRange(FindChildrenOfType<T>(child));
        }

        return results;
    }
}
