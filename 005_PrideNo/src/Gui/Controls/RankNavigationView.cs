using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Controls;

/// <summary>
/// The main window's side navigation.
/// </summary>
public partial class RankNavigationView : NavigationView
{
}
