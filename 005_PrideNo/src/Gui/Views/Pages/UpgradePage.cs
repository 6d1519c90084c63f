using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The client's upgrade offer, shown in <see cref="UpgradeWindow"/>: the version's tips, upgrade
/// now (UpgradeResult true) or close (false; a forced upgrade has only the first).
/// </summary>
public sealed partial class UpgradePage : Page
{
    public event EventHandler<bool>? UpgradeResult;

    public UpgradePage()
    {
        var viewModel = App.GetService<MainUpgradeViewModel>();
        DataContext = viewModel;
        var tips = new TextBlock { Text = viewModel.UpgradeTips ?? string.Empty, TextWrapping = TextWrapping.Wrap };
        var upgrade = new Button { Content = "UpgradePage_UpgradeNow".GetLocalized() };
        upgrade.Click += (_, _) => UpgradeResult?.Invoke(this, true);
        var panel = new StackPanel { Spacing = 16 };
        panel.Children.Add(tips);
        panel.Children.Add(upgrade);
        if (viewModel.IsNormalUpgrade)
        {
            var later = new Button { Content = "UpgradePage_Later".GetLocalized() };
            later.Click += (_, _) => UpgradeResult?.Invoke(this, false);
            panel.Children.Add(later);
        }
        Content = panel;
    }
}
