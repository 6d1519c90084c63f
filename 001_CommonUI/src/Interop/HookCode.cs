namespace Interop
{
    /// <summary>
    /// Hook code passed to CommandLineNative.ArgvCallback (HC_* values of a Windows hook).
    /// </summary>
    internal enum HookCode
    {
        HC_ACTION = 0,
    }
}
