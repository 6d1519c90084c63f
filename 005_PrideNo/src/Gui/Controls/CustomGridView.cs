using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Controls;

/// <summary>
/// The grid of search-history keywords in the main window's search pop-up.
/// </summary>
public partial class CustomGridView : GridView
{
}
