/*
 * Entry point of an installer host. Main first runs a registry date check that can end startup,
 * then hooks assembly resolution so that dependencies are served from embedded data. It reads
 * command-line flags into the static properties and either runs the activation path or continues
 * with normal startup. Normal startup loads AppSettings; when uninstalling it relaunches a copy of
 * itself from a temp folder. Otherwise it shows the form from AppLauncher and, after that form
 * closes, saves settings, starts Finish.exe and kills its own process.
 */
using System;
using System.Windows.Forms;
using InstHost.Properties;
using System.Reflection;
using InstInterface;
using System.IO;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
namespace InstHost
{
   public static class Program
   {
      /// <summary>
      /// Set by the ".SettingsFile" argument or forced on by the uninstall path in Main; reset to
      /// false on each start before the arguments are parsed.
      /// </summary>
      public static bool ExtInstallInstruction { get; set; }
      /// <summary>
      /// When set, Main opens InstallerService before the form is shown and closes it after the
      /// form closes.
      /// </summary>
      public static bool TestSystem { get; set; }
      public static bool NoAddSoftware { get; set; }

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private static bool CheckTrialInstallDate()
      {
         // The boot time estimate in b comes from the current time c minus the milliseconds since
         // system start.
         DateTime a, b, c;
         bool r = false;
         try
         {
            // The key is opened writable because the InstallDate value may be deleted below.
            RegistryKey k = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AntiPlagiarism.NET", true);
            if (k != null && k.GetValue(@"InstallDate") != null)
            {
               // InstallDate is stored as the binary form of a DateTime, so DateTime.FromBinary
               // restores it.
               long l = Convert.ToInt64(k.GetValue(@"InstallDate"));
               a = DateTime.FromBinary(l);
               c = DateTime.Now;
               b = c.AddMilliseconds(-Environment.TickCount);
               InstInterface.Logger.Write("Last Time: " + b + ", New Time: " + DateTime.Now);
               // If the system booted before the recorded install time, the install happened
               // during this session. The method returns true and Main exits. Otherwise the value
               // is removed, so a later start finds no value and returns false.
               if (b < a)
               {
                  MessageBox.Show(@"AP first run: you must IObtain a new trial.", @"AntiPlagiarism.NET", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                  r = true;
               }
               else
                  k.DeleteValue(@"InstallDate");
               k.Close();
            }
         }
         catch (Exception ) { };
         return r;
      }

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private static void RunActivation()
      {
         // Activation returns from Main before the handlers in the normal path are registered, so
         // it registers its own.
         AppDomain.CurrentDomain.UnhandledException += MyHandler;
         Application.ThreadException += Application_ThreadException;
         // ProcessId is set before the first Write so that every log line of this run can carry
         // it.
         InstInterface.Logger.ProcessId = Process.GetCurrentProcess().Id;
         InstInterface.Logger.Write("Begin Activation ID=" + InstInterface.Logger.ProcessId + ".");
         try
         {
            string[] commandLine = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable at index 0, so index 2 is the second user
            // argument. With fewer arguments an IndexOutOfRangeException leaves the method after
            // the finally block logs the end.
            string fileName = commandLine[2];
            // Splitting C:\A\B\C\D\E gives [C:, A, B, C, D, E]. The last folder is skipped, so
            // first=B, second=C and third=D. A path with this system's separator splits the same way.
            string[] parts = Application.StartupPath.Split(new string[] { @"\", Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.RemoveEmptyEntries);
            // At least five segments are needed so that first, second and third exist and one
            // further trailing segment is skipped.
            if (parts.Length > 4)
            {
               string third = parts[parts.Length - 2];
               string second = parts[parts.Length - 3];
               string first = parts[parts.Length - 4];
               if (HelperActions.ActivateHardwareAndReloadLicenses(first, second, third))
               {
                  // The started file is looked up in ProductDir, not in the startup folder.
                  string path = HelperActions.ProductDir + @"\" + fileName;
                  try
                  {
                     if (File.Exists(path))
                        Process.Start(path);
                     else
                        InstInterface.Logger.Write(string.Format("File not found: {0}", path));
                  }
                  catch
                  {
                     InstInterface.Logger.Write(string.Format("Cannot start {0}", path));
                  }
               }
            }
            else
               InstInterface.Logger.Write("Invalid startup path.");
         }
         finally
         {
            InstInterface.Logger.Write("End Activation ID=" + InstInterface.Logger.ProcessId + ".");
         }
      }

      [STAThread]
      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private static void Main(string[] args)
      {
         // A true result means the trial message was already shown, so nothing else runs.
         if (CheckTrialInstallDate())
            return;
         // Registered before the rest of Main so that assemblies requested later can be resolved
         // from the embedded data.
         AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
         Application.SetCompatibleTextRenderingDefault(false);
         SkinManager.Register();
         Application.EnableVisualStyles();
         ExtInstallInstruction = false;
         TestSystem = false;
         NoAddSoftware = false;
         // Flags are matched exactly and case-sensitively; unknown arguments are ignored.
         // "/activate" ends Main at once, so any flags after it are not processed.
         foreach (string s in args)
         {
            switch (s)
            {
               case @".SettingsFile":
                  ExtInstallInstruction = true;
                  break;
               case @"/test":
                  TestSystem = true;
                  break;
               case "/noadd":
                  NoAddSoftware = true;
                  break;
               case "/activate":
                  RunActivation();
                  return;
            }
         }

         string current;
         Form frm;
         ObfuscationRandom obfuscationRandom = new ObfuscationRandom("6548416710243687");
         try
         {
            AppDomain.CurrentDomain.UnhandledException += MyHandler;
            Application.ThreadException +=  Application_ThreadException;
            InstInterface.Logger.ProcessId = Process.GetCurrentProcess().Id;
            InstInterface.Logger.Write("Begin Startup System ID=" + InstInterface.Logger.ProcessId + ".");
            InstInterface.Logger.Write("OS Version: " + Environment.OSVersion.Version);
            AppSettings.Instance.Load();

            InstInterface.Logger.Write("Loading Console Application...");
            current = AppDomain.CurrentDomain.BaseDirectory;
            if (AppSettings.Instance.Uninstall)
            {
               ExtInstallInstruction = true;
               InstInterface.Logger.Write("Running from Uninstall...");
               InstInterface.Logger.Write("current dir=" + current);
               // A running uninstaller copies itself to %TEMP%\AppData and starts that copy. The
               // copy then finds its base directory equal to temp, skips this block and runs the
               // form.
               string temp = Path.Combine(Path.GetTempPath(), "AppData");
               // BaseDirectory ends with a separator while temp does not, so the trailing
               // separator is trimmed before the case-sensitive comparison.
               if (current.TrimEnd('\\', Path.DirectorySeparatorChar) != temp)
               {
                  try
                  {
                     // The folder is deleted first so that no files from an earlier run stay
                     // beside the new copies.
                     if (Directory.Exists(temp))
                     {
                        InstInterface.Logger.Write("Deleting temp directory: " + temp);
                        Directory.Delete(temp, true);
                     }
                     InstInterface.Logger.Write("Creating temp directory: " + temp);
                     Directory.CreateDirectory(temp);
                     InstInterface.Logger.Write("Copying files to: " + temp);
                     string[] files = Directory.GetFiles(current);
                     foreach (string file in files)
                     {
                        // Every other .exe is copied under the name IAns.exe with overwrite on.
                        // When there are several, the last one copied is the one that runs.
                        if (file.EndsWith("IAns.exe"))
                           continue;
                        if (file.EndsWith(".exe"))
                           File.Copy(file, Path.Combine(temp, "IAns.exe"), true);
                        else
                           File.Copy(file, Path.Combine(temp, Path.GetFileName(file)), true);
                     }
                     InstInterface.Logger.Write("Running " + Path.Combine(temp, "IAns.exe"));
                     Process.Start(Path.Combine(temp, "IAns.exe"));
                  }
                  catch (Exception ex)
                  {
                     Logger.Write("Error!" + ex, Logger.MessageStatus.Error);
                     AppLauncher.ShowMessageBox("Fatal error: " + ex.Message);
                  }
                  // Returning here skips the form. The finally block below still disposes the
                  // helper object.
                  return;
               }
            }
            InstInterface.Logger.Write("Running from Install...");
            // Both culture settings are fixed so that formatting and UI resources do not depend on
            // the machine's locale.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            AppLauncher.InitRequirementsCheck();
            if (TestSystem) SupportLib.Services.InstallerService.Instance.Init();
            try
            {
               // A parent process whose name contains "iantiplagiarism" or ".vshost" is killed. A
               // failure in finding or killing it is only logged and startup goes on.
               Process parent = ProcessExtensions.Parent(Process.GetCurrentProcess());
               if (parent != null)
               {
                  if (parent.ProcessName.ToLower().Contains("iantiplagiarism") ||
                     parent.ProcessName.ToLower().Contains(".vshost"))
                     parent.Kill();
               }
            }
            catch (Exception ex)
            {
               InstInterface.Logger.Write("Application.ThreadException (double):"+ex);
            }
            frm = AppLauncher.GetForm();
         }
         finally
         {
            if (obfuscationRandom != null)
               obfuscationRandom.Dispose();
         }
         // Run blocks until the form closes. Everything below is post-processing.
         Application.Run(frm);
         InstInterface.Logger.Write("Application closed.");
         if (AppSettings.Instance.Uninstall)
         {
            InstInterface.Logger.Write("Saving settings...");
            // Settings are saved only on the uninstall path.
            AppSettings.Instance.Save();
         }
         InstInterface.Logger.Write("Starting post-processing...");
         try
         {
            // current ends with a separator, so plain concatenation gives Finish.exe in the same
            // folder. It starts with a hidden window, and any error is ignored.
            string finish = current + "Finish.exe";
            if (File.Exists(finish))
            {
               Process process = new Process();
               process.StartInfo = new ProcessStartInfo() { FileName = finish, WindowStyle = ProcessWindowStyle.Hidden };
               process.Start();
            }
         }
         catch (Exception)
         {
         }
         if (TestSystem)
            SupportLib.Services.InstallerService.Instance.Close();
         // Killing the current process ends it at once, without waiting for other threads or
         // normal shutdown.
         Process.GetCurrentProcess().Kill();
      }

      /// <summary>
      /// Logs exceptions from the Windows Forms UI thread. Only the message and the stack trace are
      /// written.
      /// </summary>
      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
      {
         InstInterface.Logger.Write("Application.ThreadException:");
         InstInterface.Logger.Write(e.Exception.Message);
         InstInterface.Logger.Write(e.Exception.StackTrace);
      }

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private static void MyHandler(object sender, UnhandledExceptionEventArgs args)
      {
         InstInterface.Logger.Write("Application Domain.UnhandledException:");
         // ExceptionObject need not be an Exception, so its ToString form is logged before the
         // cast is tried.
         InstInterface.Logger.Write(args.ExceptionObject.ToString());
         Exception ex = args.ExceptionObject as Exception;
         if (ex != null)
         {
            InstInterface.Logger.Write(ex.Message);
            InstInterface.Logger.Write(ex.StackTrace);
         }
      }

      [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
      {
         try
         {
            string[] parts = args.Name.Split(new string[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0)
            {
               byte[] raw = (byte[])AssemblyDecoder.Decode((byte[])EmbeddedAssemblies.Find(parts[0]));
               // An empty result falls through to the null return below, as does any exception.
               if (raw.Length > 0)
               {
                  return Assembly.Load(raw);
               }
            }
         }
         catch (Exception ex)
         {
            InstInterface.Logger.Write(String.Format(@"Loading file error: {0}, {1}", args.Name, ex));
         }
         InstInterface.Logger.Write(String.Format(@"Loading file: {0}", args.Name));
         // Returning null tells the runtime that this handler could not supply the assembly.
         return null;
      }
   }
}
