/*
 * Defines an exception type that only passes its message to Exception.
 */
namespace ClipBuilder;

internal sealed class CliArgumentException : Exception
{
    public CliArgumentException(string message) : base(message)
    {
    }
}
