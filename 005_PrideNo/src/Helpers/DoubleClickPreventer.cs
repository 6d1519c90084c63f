using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Helpers;

/// <summary>
/// Keeps a clicked control disabled while its handler runs (a <c>using</c> scope), so a second
/// click cannot start the same work again; disposing enables it again.
/// </summary>
public sealed class DoubleClickPreventer : IDisposable
{
    private readonly Control _control;

    public DoubleClickPreventer(object sender)
    {
        _control = sender as Control;
        if (_control != null)
        {
            _control.IsEnabled = false;
        }
    }

    public void Dispose()
    {
        if (_control != null)
        {
            _control.IsEnabled = true;
        }
    }
}
