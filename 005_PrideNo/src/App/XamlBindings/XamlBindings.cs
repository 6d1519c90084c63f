/*
 * Declares internal delegate types whose arguments and results are nullable object or string
 * values, so callers can pass untyped values.
 */
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics;
using System.Runtime.Versioning;

namespace App.XamlBindings
{
    internal delegate void VoidAction();
    internal delegate void ThreeArgAction(object? p0, object? p1, object? p2);
    internal delegate object? ObjectFunc(object? p0);
    internal delegate void PairAction(object? p0, object? p1);
    internal delegate object? ObjectProvider();
    internal delegate object? StringToObjectFunc(string? p0);
    /// <summary>
    /// Has the same signature as ObjectFunc but is a distinct type, so an instance of one cannot be
    /// assigned to the other directly.
    /// </summary>
    internal delegate object? ObjectToObjectFunc(object? p0);
}
