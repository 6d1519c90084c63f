namespace Common.Models;

public enum DisplayChangedReason
{
    Other,
    FromInit,
    AddOrRemove,
    BoundsChanged,
    BoundsRatioChanged,
    OnlyDpiChanged,
}
