namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// A page the main window opens only for a signed-in user; otherwise it starts the login first.
/// </summary>
public interface ILoginRequired
{
}

/// <summary>
/// A page the main window opens for a signed-in user or a visitor; otherwise it starts the visitor login.
/// </summary>
public interface IVisitorRequired
{
}

/// <summary>
/// A page of which the main window's frame keeps a single copy; it always shows the back button.
/// </summary>
public interface ISingleInstancePage
{
}
