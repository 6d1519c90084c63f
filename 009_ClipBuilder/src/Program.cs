/*
 * Runs MainEntry.Run and maps exceptions that escape it to exit codes: argument errors print the
 * message and usage text and return 2, while any other exception prints its type, message and
 * stack trace and returns 1.
 */
using System;

namespace ClipBuilder;

/// <summary>
/// 进入主进程。所有真实逻辑都在 <see cref="MainEntry"/>，本类只保留顶层异常兜底。
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        try
        {
            return MainEntry.Run(args);
        }
        catch (CliArgumentException ex)
        {
            Console.Error.WriteLine("ERROR:" + ex.Message);
            Console.Error.WriteLine();
            Console.Error.WriteLine(OptionsParser.Usage);
            return 2;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("ERROR:" + ex.GetType().Name + ": " + ex.Message);
            Console.Error.WriteLine(ex.StackTrace);
            return 1;
        }
    }
}
