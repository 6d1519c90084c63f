using System;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The page index a paged list reports when it starts or ends loading.
/// </summary>
public class PageLoadArgs(int page) : EventArgs
{
    public int Page { get; } = page;
}
