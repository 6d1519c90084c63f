using Microsoft.Windows.ApplicationModel.Resources;

namespace PrideNo.Helpers;

/// <summary>
/// Looks a text up by its key in the app's resources (resources.pri, Resources map).
/// </summary>
public static class ResourceExtensions
{
    private static readonly ResourceLoader ResourceLoader = new();

    public static string GetLocalized(this string resourceKey) => ResourceLoader.GetString(resourceKey);
}
