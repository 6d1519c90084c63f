namespace Common.Utils;

/// <summary>
/// Build-environment switches: a debug build runs as development, any other as production.
/// </summary>
public static class RuntimeUtils
{
    public const string Production = "production";
    public const string Staging = "staging";
    public const string Development = "development";

#if DEBUG
    public static string Env { get; } = Development;
#else
    public static string Env { get; } = Production;
#endif

    public static bool IsProduction()
    {
        return Env == Production;
    }

    public static bool IsStaging()
    {
        return Env == Staging;
    }

    public static bool IsDevelopment()
    {
        return Env == Development;
    }
}
