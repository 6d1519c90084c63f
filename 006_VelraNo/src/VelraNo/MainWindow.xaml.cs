using Microsoft.UI.Xaml;

namespace VelraNo;

/// <summary>
/// The upgrade window: version, notes and download progress of the request. A forced upgrade
/// cannot be closed from the window.
/// </summary>
public sealed partial class MainWindow : Window
{
    public MainWindow(MainUpgradeViewModel viewModel)
    {
        InitializeComponent();
        RootGrid.DataContext = viewModel;
        CloseButton.Visibility = viewModel.ForceUpgrade ? Visibility.Collapsed : Visibility.Visible;
        viewModel.InstallStarted += (_, _) => Close();
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
