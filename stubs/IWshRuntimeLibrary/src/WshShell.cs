// Stand-in for the COM type library IWshRuntimeLibrary ("Windows Script Host Object Model"): only the
// members the client calls. WshShell reaches the real WScript.Shell COM object by late binding, so
// shortcuts are read and written by Windows itself; off Windows creating it throws.
namespace IWshRuntimeLibrary;

/// <summary>
/// A .lnk shortcut as WScript.Shell returns it.
/// </summary>
public interface IWshShortcut
{
    string TargetPath { get; set; }
    string WorkingDirectory { get; set; }
    string Description { get; set; }
    string IconLocation { get; set; }
    void Save();
}

public class WshShell
{
    private readonly dynamic _shell;

    public WshShell()
    {
        var type = Type.GetTypeFromProgID("WScript.Shell")
                   ?? throw new PlatformNotSupportedException("WScript.Shell is not available");
        _shell = Activator.CreateInstance(type)!;
    }

    /// <summary>
    /// Opens the shortcut at <paramref name="pathLink"/>, or a new one saved there by Save().
    /// </summary>
    public object CreateShortcut(string pathLink)
    {
        return new Shortcut(_shell.CreateShortcut(pathLink));
    }

    private sealed class Shortcut : IWshShortcut
    {
        private readonly dynamic _link;

        public Shortcut(dynamic link)
        {
            _link = link;
        }

        public string TargetPath { get => _link.TargetPath; set => _link.TargetPath = value; }
        public string WorkingDirectory { get => _link.WorkingDirectory; set => _link.WorkingDirectory = value; }
        public string Description { get => _link.Description; set => _link.Description = value; }
        public string IconLocation { get => _link.IconLocation; set => _link.IconLocation = value; }

        public void Save()
        {
            _link.Save();
        }
    }
}
