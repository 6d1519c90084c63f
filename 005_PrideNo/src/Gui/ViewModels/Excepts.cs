namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Names of failures the view models log by name (nameof).
/// </summary>
internal enum Excepts
{
    GetPicturesFailed
}
