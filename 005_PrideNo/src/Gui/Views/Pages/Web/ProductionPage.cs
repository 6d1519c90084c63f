using System.Collections.Generic;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace PrideNo.Gui.Views.Pages.Web;

/// <summary>
/// Where the production list opens: its query and the offset to scroll to (null: the top).
/// </summary>
public record ScrollParam(Dictionary<string, string> Dict, double? Y);

/// <summary>
/// The user's productions (navigation parameter: a <see cref="ScrollParam"/> or the query).
/// </summary>
public sealed partial class ProductionPage : Page
{
    private readonly ScrollViewer scrollViewer = new();

    public ProductionPage()
    {
        Content = scrollViewer;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        if (e.Parameter is ScrollParam { Y: { } y })
        {
            scrollViewer.ChangeView(null, y, null, true);
        }
        base.OnNavigatedTo(e);
    }
}
