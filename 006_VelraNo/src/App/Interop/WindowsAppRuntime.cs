/*
 * Declares a P/Invoke binding to one Windows App Runtime export, plus delegate types whose
 * parameters and results are all typed as object or void.
 */
using System.Runtime.InteropServices;

namespace App.Interop
{
    static class NativeMethods
    {
        /// <summary>
        /// ExactSpelling stops the marshaller from probing A/W-suffixed names, so the DLL must
        /// export exactly this entry point.
        /// </summary>
        [DllImport("Microsoft.WindowsAppRuntime.dll", EntryPoint = "WindowsAppRuntime_EnsureIsLoaded", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }

    delegate object ObjectProvider();

    delegate void ObjectPairHandler(object _, object __);

    delegate object StringResolver (string _);

    delegate object ObjectConverter(object _);

    delegate void NoArgAction();

    delegate void TripleObjectAction(object _, object __, object ___);

    delegate object ObjectMapper(object _);

    delegate void ObjectPairAction(object _, object __);
}
