using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A filter's drop-down of options where several can be chosen: its <see cref="ViewModel"/> is loaded
/// with the filter item set as <see cref="ItemSource"/>. The button shows the view model's text; its
/// flyout has a check box per option and sub-option, bound to the option's selection.
/// </summary>
public sealed partial class MultiSelectDropDown : UserControl
{
    private WallpaperFilterItemViewModel itemSource;

    public MultiSelectFilterViewModel ViewModel { get; } = new();

    public WallpaperFilterItemViewModel ItemSource
    {
        get => itemSource;
        set
        {
            itemSource = value;
            ViewModel.LoadData(value);
            DataContext = ViewModel;
            Content = BuildDropDown(value);
        }
    }

    public MultiSelectDropDown()
    {
        // An option that conflicts with the one just chosen ("all" against the others) is cleared.
        ViewModel.RemoveItem += (_, option) => option.IsSelected = false;
    }

    private static DropDownButton BuildDropDown(WallpaperFilterItemViewModel item)
    {
        var options = new StackPanel();
        foreach (var option in item.Options)
        {
            options.Children.Add(OptionBox(option, 0));
            foreach (var subOption in option.SubOptions)
            {
                options.Children.Add(OptionBox(subOption, 16));
            }
        }
        var button = new DropDownButton { Flyout = new Flyout { Content = new ScrollViewer { Content = options } } };
        button.SetBinding(ContentControl.ContentProperty, new Binding { Path = new PropertyPath(nameof(MultiSelectFilterViewModel.DisplayText)) });
        return button;
    }

    private static CheckBox OptionBox(WallpaperFilterOptionItemViewModel option, double indent)
    {
        var box = new CheckBox { Content = option.Name, Margin = new Thickness(indent, 0, 0, 0) };
        box.SetBinding(ToggleButton.IsCheckedProperty, new Binding
        {
            Path = new PropertyPath(nameof(WallpaperFilterOptionItemViewModel.IsSelected)),
            Mode = BindingMode.TwoWay,
            Source = option,
        });
        return box;
    }
}
