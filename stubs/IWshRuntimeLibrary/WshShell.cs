// Stand-in for the Windows Script Host object model (COM type library IWshRuntimeLibrary, wshom.ocx):
// WshShell.CreateShortcut and IWshShortcut. Save() writes the shortcut as a text file at the given path,
// one "Key=Value" line each for the target, arguments, working folder, icon and window style.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string IconLocation { get; set; }
        int WindowStyle { get; set; }
        void Save();
    }

    public class WshShell
    {
        public virtual object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShellClass : WshShell
    {
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly string fullName;

        internal WshShortcut(string pathLink)
        {
            fullName = pathLink;
            TargetPath = "";
            Arguments = "";
            WorkingDirectory = "";
            IconLocation = "";
            WindowStyle = 1;
        }

        public string FullName { get { return fullName; } }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconLocation { get; set; }
        public int WindowStyle { get; set; }

        public void Save()
        {
            var text = new StringBuilder();
            text.Append("TargetPath=").Append(TargetPath).Append('\n');
            text.Append("Arguments=").Append(Arguments).Append('\n');
            text.Append("WorkingDirectory=").Append(WorkingDirectory).Append('\n');
            text.Append("IconLocation=").Append(IconLocation).Append('\n');
            text.Append("WindowStyle=").Append(WindowStyle).Append('\n');
            File.WriteAllText(fullName, text.ToString(), Encoding.UTF8);
        }
    }
}
