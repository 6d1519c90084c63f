// Stands in for the COM interop assembly IWshRuntimeLibrary (Windows Script Host Object Model):
// WshShell.CreateShortcut and the IWshShortcut members 003_ElbeLix calls, reached by late binding
// on the "WScript.Shell" ProgID. Windows only; elsewhere CreateShortcut throws
// PlatformNotSupportedException.
namespace IWshRuntimeLibrary
{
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
        public object CreateShortcut(string pathLink)
        {
            var type = OperatingSystem.IsWindows() ? Type.GetTypeFromProgID("WScript.Shell") : null;
            if (type == null)
            {
                throw new PlatformNotSupportedException("WScript.Shell is not available");
            }
            dynamic shell = Activator.CreateInstance(type)!;
            return new Shortcut(shell.CreateShortcut(pathLink));
        }

        private sealed class Shortcut(dynamic link) : IWshShortcut
        {
            public string TargetPath { get => link.TargetPath; set => link.TargetPath = value; }

            public string WorkingDirectory { get => link.WorkingDirectory; set => link.WorkingDirectory = value; }

            public string Description { get => link.Description; set => link.Description = value; }

            public string IconLocation { get => link.IconLocation; set => link.IconLocation = value; }

            public void Save() => link.Save();
        }
    }
}
