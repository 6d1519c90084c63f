using System;
using System.Collections.Generic;
using Common.Consts;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Navigation;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The client's settings (navigation parameter: optional query of the settings link): each setting
/// of <see cref="AppSettingsViewModel"/>, read again from the settings file when the page opens;
/// a change is saved by the view model. The labels' texts are not in the code: each shows its
/// setting's name.
/// </summary>
public sealed partial class AppSettingsPage : Page
{
    private readonly AppSettingsViewModel viewModel = App.GetService<AppSettingsViewModel>();
    private readonly StackPanel panel = new() { Spacing = 8 };

    public AppSettingsPage()
    {
        DataContext = viewModel;
        Content = new ScrollViewer { Content = panel };
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        viewModel.ReloadLocalSettings();
        panel.Children.Clear();
        foreach (var name in new[]
                 {
                     nameof(viewModel.AutoStart), nameof(viewModel.AudioSilent), nameof(viewModel.AutoUpgrade),
                     nameof(viewModel.AutoSetLockScreen), nameof(viewModel.AutoSetScreenSaver),
                     nameof(viewModel.EnableWallpaperPush), nameof(viewModel.EnableActivityPush)
                 })
        {
            var toggle = new ToggleSwitch { Header = name };
            toggle.SetBinding(ToggleSwitch.IsOnProperty, new Binding { Path = new PropertyPath(name), Mode = BindingMode.TwoWay });
            panel.Children.Add(toggle);
        }
        var saveDir = new TextBox { Header = nameof(viewModel.SaveDir) };
        saveDir.SetBinding(TextBox.TextProperty, new Binding { Path = new PropertyPath(nameof(viewModel.SaveDir)), Mode = BindingMode.TwoWay });
        panel.Children.Add(saveDir);
        // The layouts by value (each display on its own, one over all displays, the same on each): the
        // position chosen is the value stored.
        AddChoice(nameof(viewModel.WallpaperArrangement), new[] { nameof(WallpaperArrangement.Per), nameof(WallpaperArrangement.Expand), nameof(WallpaperArrangement.Copy) },
            viewModel.WallpaperArrangement, v => viewModel.WallpaperArrangement = v);
        AddChoice(nameof(viewModel.AudioPlayerSelected), viewModel.AudioPlayerList, viewModel.AudioPlayerSelected, v => viewModel.AudioPlayerSelected = v);
        // The pause rules are stored as numbers; their names are not in the code.
        AddNumber(nameof(viewModel.AppFocusPause), (int)viewModel.AppFocusPause, v => viewModel.AppFocusPause = (AppRulesEnum)v);
        AddNumber(nameof(viewModel.AppFullscreenPause), (int)viewModel.AppFullscreenPause, v => viewModel.AppFullscreenPause = (AppRulesEnum)v);
        AddNumber(nameof(viewModel.AppAudioFocusPause), (int)viewModel.AppAudioFocusPause, v => viewModel.AppAudioFocusPause = (AppRulesEnum)v);
        AddNumber(nameof(viewModel.LocalScreenPause), (int)viewModel.LocalScreenPause, v => viewModel.LocalScreenPause = (AppRulesEnum)v);
        AddNumber(nameof(viewModel.BatteryPause), (int)viewModel.BatteryPause, v => viewModel.BatteryPause = (AppRulesEnum)v);
        AddNumber(nameof(viewModel.DisplayMonitorSelected), viewModel.DisplayMonitorSelected, v => viewModel.DisplayMonitorSelected = v);
        AddNumber(nameof(viewModel.PerformanceFps), viewModel.PerformanceFps, v => viewModel.PerformanceFps = v);
        AddNumber(nameof(viewModel.SceneQuality), viewModel.SceneQuality, v => viewModel.SceneQuality = v);
        base.OnNavigatedTo(e);
    }

    private void AddChoice(string name, IList<string> choices, int selected, Action<int> choose)
    {
        var box = new ComboBox { Header = name, ItemsSource = choices, SelectedIndex = selected < choices.Count ? selected : -1 };
        box.SelectionChanged += (_, _) =>
        {
            if (box.SelectedIndex >= 0) choose(box.SelectedIndex);
        };
        panel.Children.Add(box);
    }

    private void AddNumber(string name, int value, Action<int> change)
    {
        var box = new NumberBox { Header = name, Value = value, SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Inline };
        box.ValueChanged += (_, args) =>
        {
            if (!double.IsNaN(args.NewValue)) change((int)args.NewValue);
        };
        panel.Children.Add(box);
    }
}
