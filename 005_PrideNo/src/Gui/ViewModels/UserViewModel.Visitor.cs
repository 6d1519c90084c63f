using Common.Utils;

namespace PrideNo.Gui.ViewModels;

public partial class UserViewModel
{
    /// <summary>The client's distribution channel, sent with the visitor login.</summary>
    private static string Channel => PackageUtils.AppChannel;
}
