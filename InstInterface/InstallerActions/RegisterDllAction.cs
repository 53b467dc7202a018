/*
 * Copies a library from an installation folder into the Windows system folder and registers it
 * silently with regsvr32. When SysWOW64 exists, it repeats both steps there. Do runs the sequence,
 * and RegLib does one folder's delete, copy, register and wait steps. On any failure RegLib
 * reports to Processor and Logger and returns false. Undo does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using InstInterface;

namespace InstInterface.InstallerActions
{
    public class RegisterDllAction : InstallerAction
    {
        public override string Name
        {
            get {return "Register DLL"; }
        }

        private string _libName;
        private string _libDirectory;

        public string LibName
        {
            get { return _libName; }
            set { _libName = value; }
        }

        /// <summary>
        /// This value is joined to LibName by plain string concatenation in RegLib, so it must end
        /// with a path separator.
        /// </summary>
        public string LibDirectory
        {
            get { return _libDirectory; }
            set { _libDirectory = value; }
        }
        
        public override bool Do()
        {
            string system32Path;
            string wowPath;

            // Both target folders are built from WINDIR by appending a fixed subfolder name.
            system32Path = Environment.GetEnvironmentVariable("WINDIR") + @"\System32";
            wowPath = Environment.GetEnvironmentVariable("WINDIR") + @"\SysWOW64";

            // The System32 registration must succeed first; if it fails, SysWOW64 is never
            // touched.
            if (RegLib(system32Path , LibDirectory , LibName) == false)
            {
                return false;
            }

            // SysWOW64 only exists on 64-bit Windows, so without it the single registration is the
            // whole job.
            if (!Directory.Exists(wowPath))
            {
                return true;
            }

            // When SysWOW64 exists, the overall result is that of this second registration.
            if (RegLib(wowPath , LibDirectory , LibName) == true)
            {
              
                return true;
            }
            return false;

        }
        /// <summary>
        /// Returns true only when the copy succeeded and regsvr32 exited with code 0 within the
        /// polling period.
        /// </summary>
        private bool RegLib(string systemFolder , string libDirectory , string libName)
        {
            List<string> fileList;
            ProcessStartInfo startInfo;

            // Delete old Files
            fileList = new List<string>();
            // libName is passed as a search pattern, so wildcard characters in it would match and
            // delete several files.
            fileList.AddRange(Directory.GetFiles(systemFolder, libName, SearchOption.TopDirectoryOnly));

            foreach (var file in fileList)
            {
                // Files that cannot be deleted, for example ones in use, are skipped, and the
                // overwriting copy below still replaces the target.
                try { File.Delete(file); }
                catch { }
            }

            // Copy files from installation folder to system folder
            try { File.Copy(libDirectory + libName, Path.Combine(systemFolder, libName), true); }
            catch(Exception ex)
            {
                Processor.InstallProcessError("COMError");
                Logger.WriteE("COMError: " + ex);
                return false;
            }

            startInfo = new ProcessStartInfo();
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.FileName = "regsvr32.exe";
            startInfo.UseShellExecute = false;
            // The /s switch suppresses regsvr32's dialog boxes, and the quotes keep a path with
            // spaces as one argument.
            startInfo.Arguments = String.Concat("/s \"", Path.Combine(systemFolder, libName), "\"");
            Process regsvr32 = null;
            try
            {
                regsvr32 = Process.Start(startInfo);
                if (regsvr32 == null)
                {
                    throw new Exception("The registering of the process take to much time.");
                }
            }
            catch (Exception ex)
            {
                Processor.InstallProcessError("GeneralRegisterError");
                Logger.WriteE("GeneralRegisterError: " + ex);
                return false;
            }

            // Polls once a second for at most ten seconds; if the process is still running after
            // the tenth sleep, the loop ends and it counts as hung.
            int counter = 0;
            while (counter < 10)
            {
                System.Threading.Thread.Sleep(1000);
                if (regsvr32.HasExited)
                {
                    break;
                }
                counter++;
            }

            if (regsvr32.HasExited)
            {
                // A non-zero exit code means regsvr32 reported that registration failed.
                if (regsvr32.ExitCode != 0)
                {
                    Processor.InstallProcessError("RegisterError");
                    Logger.WriteE("RegisterError: " +regsvr32.ExitCode);
                    return false;
                }

                return true;
            }

            try
            {
                // Kill can throw if the process exits between the check and the call; that is
                // ignored because the result is failure either way.
                regsvr32.Kill();
            }
            catch { }
            Processor.InstallProcessError("The registering of the library did not finish in time.");
            Logger.WriteE("GeneralRegisterError");
            return false;
        }


        public override void Undo()
        {
        }
    }
}
