namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Names shared by the filter view models: a filter's sub-option choices go under its key with
/// this prefix ("tag" → "sub_tag", as MultiSelectFilterViewModel sends them).
/// </summary>
public static class FilterState
{
    public const string SubKeyPrefix = "sub_";
}
