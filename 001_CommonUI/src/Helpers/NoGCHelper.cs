/*
 * Keeps objects reachable for the whole process by holding them in a static list that nothing
 * clears. Null input is ignored, and each add logs the new count.
 */
using System;
using System.Collections.Generic;

namespace Common.UI.Helpers;

public static class NoGCHelper
{
    /// <summary>
    /// 存活在整个生命周期中的资源（string、object等引用类型），该方法只保证不会被GC，不会将其进行IDisposable
    /// </summary>
    /// <param name="obj">必须是引用类型，且存活在整个生命周期中</param>
    public static void AddForeverNoGCResource(object obj)
    {
        if(obj == null)
        {
            return;
        }
        // Duplicates are not checked, so adding the same object twice stores two entries.
        foreverNoRelease.Add(obj);
        Serilog.Log.Information("NoGCHelper.AddForeverNoGCResource | count:{0}", foreverNoRelease.Count);
    }
    private static List<object> foreverNoRelease = new();
}
