/*
 * Installs and then uninstalls a recipe from Instructions through a console processor, checking
 * the registry in between. Each pass goes through Run, which links the recipe and the processor
 * both ways, starts DoActions and blocks until the processor's Done event is set. The same
 * processor and event serve both passes. An install error prints the message and starts
 * RollbackActions on a new thread.
 */
using System;
using System.IO;
using System.Threading;
using InstInterface;
using Microsoft.Win32;

namespace Examples
{
    /// <summary>
    /// Installs the GallaNo Demo recipe into a folder, shows what it left, then uninstalls it.
    /// </summary>
    internal static class InstallerExample
    {
        private class Processor : IProductInstallInstructionProcessor
        {
            public IProductInstallInstruction Instruction;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public string InstallPath { get; set; }
            public string ChosenPath { get; set; }
            /// <summary>
            /// This is fixed at false, so the run never reports a user abort.
            /// </summary>
            public bool IsAbortedByUser { get { return false; } }

            public void ReportProgress(string message, int percent, bool writeToLog)
            {
                if (writeToLog)
                    Console.WriteLine("  {0,3}% {1}", percent, message);
            }

            public void InstallProcessError(string message)
            {
                Console.WriteLine("  error: " + message);
                // The rollback runs on its own thread, so this callback returns at once instead of
                // waiting for RollbackActions to finish.
                new Thread(Instruction.RollbackActions).Start();
            }

            public void InstallProcessDone(bool success)
            {
                Console.WriteLine("  done: " + (success ? "succeeded" : "rolled back"));
                Done.Set();
            }
        }

        private static void Run(ProductInstructionStatusEnum status, Processor processor)
        {
            var recipe = new Instructions.Instructions { Status = status, InstructionProcessor = processor };
            processor.Instruction = recipe;
            // The event is reused by the uninstall pass; without Reset, WaitOne would return at
            // once because the install pass already set it.
            processor.Done.Reset();
            recipe.DoActions();
            // This waits until InstallProcessDone sets Done, and waits forever if it is never
            // called.
            processor.Done.WaitOne();
        }

        public static int Install(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: installer <install folder>");
                return 1;
            }
            string root = Path.GetFullPath(args[0]);
            var processor = new Processor { InstallPath = root, ChosenPath = root };

            Console.WriteLine("install into " + root);
            Run(ProductInstructionStatusEnum.Install, processor);
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\CyneRex\RU\GallaNo Demo\2.6.2.0"))
            {
                // With no registry key after install, the demo returns 1 and skips the uninstall.
                if (key == null)
                    return 1;
                string folder = (string)key.GetValue("InstallDir");
                Console.WriteLine("registered: " + folder + ", " + key.OpenSubKey("Files").ValueCount + " files and folders");
                foreach (string entry in Directory.GetFileSystemEntries(folder))
                    Console.WriteLine("  " + entry);
            }

            Console.WriteLine("uninstall");
            Run(ProductInstructionStatusEnum.Uninstall, processor);
            // True here means the registry key survived the uninstall.
            Console.WriteLine("registered after uninstall: " + (Registry.CurrentUser.OpenSubKey(@"Software\CyneRex\RU\GallaNo Demo\2.6.2.0") != null));
            return 0;
        }
    }
}
