using Common.Utils;

namespace PrideNo.Helpers;

/// <summary>
/// What the main window asks about the running application: whether it runs from an MSIX package,
/// whether it is a beta (any build that is not production) and its main window's handle.
/// </summary>
public static class ApplicationHelper
{
    public static bool IsPackaged
    {
        get
        {
            try
            {
                return Windows.ApplicationModel.Package.Current is not null;
            }
            catch (System.InvalidOperationException)
            {
                // Package.Current throws when the process has no package identity.
                return false;
            }
        }
    }

    public static bool IsBeta => !RuntimeUtils.IsProduction();
}
