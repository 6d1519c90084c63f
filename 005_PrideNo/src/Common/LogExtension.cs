/*
 * Defines one public string constant holding the bracketed PrideNo prefix.
 */
namespace Common;

public static class LogExtension
{
    public const string __LOG_PREFIX = "[PrideNo] ";
}
