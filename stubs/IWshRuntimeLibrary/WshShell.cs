// Stand-in for the Windows Script Host shortcut library (IWshRuntimeLibrary): Save writes the
// shortcut as a small text file naming its target, creating its folder where missing.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink) => new WshShortcut(PathLink);

        class WshShortcut : IWshShortcut
        {
            public WshShortcut(string fullName) => FullName = fullName;
            public string FullName { get; }
            public string TargetPath { get; set; } = "";
            public string Description { get; set; } = "";
            public string IconLocation { get; set; } = "";
            public string WorkingDirectory { get; set; } = "";

            public void Save()
            {
                // Either separator names a folder, as on Windows.
                string path = Path.GetFullPath(FullName.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, $"[Shortcut]\nTargetPath={TargetPath}\nWorkingDirectory={WorkingDirectory}\nDescription={Description}\nIconLocation={IconLocation}\n");
            }
        }
    }

    public class WshShellClass : WshShell { }
}
