/*
 * Two border placements; Inner is zero, so it is the default value.
 */
namespace PrideNo.Gui.UserControls;

public enum BorderType
{
    Inner,Outer
}
