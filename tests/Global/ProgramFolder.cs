/*
 * Builds a throwaway folder under the temp directory holding copies of the test build's libraries
 * and, if asked, the shipped settings. Run then compiles a Main body against that folder's
 * Global.dll and runs it in a child process, returning its exit code and standard output. Each
 * call to Run rewrites Host.exe in the folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;

namespace Tests.Global
{
    /// <summary>
    /// A program folder like the ones Global's users are installed in: Global, its libraries and the
    /// shipped Settings/globalsettings.settings, plus a Host.exe made from the given Main body and run
    /// under Mono, so code that works from Application.StartupPath works in that folder.
    /// </summary>
    internal sealed class ProgramFolder
    {
        private static readonly string[] Libraries = { "Global.dll", "NLog.dll", "CyneRex.LogLibrary.dll", "CyneRex.InterfacesLibrary.dll", "DevExpress.dll" };

        public string Dir { get; private set; }

        public ProgramFolder(bool withSettings = true, string under = "")
        {
            // under adds extra path levels below the unique folder, so tests can give the program
            // an install-like path.
            Dir = Path.Combine(Path.GetTempPath(), "GlobalProgram" + Guid.NewGuid().ToString("N"), under);
            Directory.CreateDirectory(Dir);
            var bin = Path.GetDirectoryName(typeof(ProgramFolder).Assembly.Location);
            foreach (var library in Libraries)
                File.Copy(Path.Combine(bin, library), Path.Combine(Dir, library));
            if (withSettings)
            {
                Directory.CreateDirectory(Path.Combine(Dir, "Settings"));
                File.Copy(Path.Combine(bin, "Settings", "globalsettings.settings"), Path.Combine(Dir, "Settings", "globalsettings.settings"));
            }
        }

        public int Run(string mainBody, out string output)
        {
            var source = "using System; using System.IO; using Global; class Host { static void Main(string[] args) { " + mainBody + " } }";
            var parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(Dir, "Host.exe") };
            parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Data.dll", "System.Windows.Forms.dll", Path.Combine(Dir, "Global.dll") });
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            if (compiled.Errors.HasErrors)
                throw new InvalidOperationException(compiled.Errors[0].ToString());

            // MONO_IOMAP=all makes Mono ignore differences of case and of backslash versus slash
            // in paths, so Windows-style paths used by Global work in the folder.
            var info = new ProcessStartInfo("mono", "Host.exe") { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                // Standard output is read to its end before waiting, so a child that fills the
                // pipe cannot block on writing while the parent waits.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit(60000);
                return process.ExitCode;
            }
        }
    }
}
