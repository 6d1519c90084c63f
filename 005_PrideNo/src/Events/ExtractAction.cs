/*
 * Three extract states; start is zero, so it is the default value.
 */
namespace PrideNo.Events;

public enum ExtractAction
{
    start,
    error,
    finished
}
