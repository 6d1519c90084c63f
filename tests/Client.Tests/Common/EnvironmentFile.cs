using System.Reflection;
using global::Common.App;

namespace Client.Tests.Common;

/// <summary>
/// AppEnviroments reads its settings file once per process, and several test classes point it at a file of
/// their own: this writes the file and has the next use read it again.
/// </summary>
internal static class EnvironmentFile
{
    public static void Write(string json)
    {
        var path = global::Common.Constants.CommonPaths.EnviromentsPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        if (json == null) File.Delete(path); else File.WriteAllText(path, json);
        typeof(AppEnviroments).GetField("isLoaded", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
        AppEnviroments.LoadEnviroments();
    }
}
