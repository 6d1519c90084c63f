using Microsoft.Windows.ApplicationModel.Resources;

namespace PrideNo.Helpers;

/// <summary>
/// Looks a text up by its key in the app's resources (resources.pri, Resources map). The build makes
/// no resources.pri, so a missing map or key yields the key itself, as the hidden-string tables do.
/// </summary>
public static class ResourceExtensions
{
    public static string GetLocalized(this string resourceKey)
    {
        try
        {
            var text = new ResourceLoader().GetString(resourceKey);
            return string.IsNullOrEmpty(text) ? resourceKey : text;
        }
        catch (Exception)
        {
            return resourceKey;
        }
    }

    /// <summary>
    /// Replaces each control's content, a resource key written in its page's markup, by its text.
    /// </summary>
    public static void LocalizeContent(params Microsoft.UI.Xaml.Controls.ContentControl[] controls)
    {
        foreach (var control in controls)
        {
            if (control.Content is string key)
            {
                control.Content = key.GetLocalized();
            }
        }
    }
}
