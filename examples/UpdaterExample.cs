/*
 * Runs one update of a local folder from a server folder through UpdatesManager and prints every
 * event it raises. Update is started, then the thread waits on an event that only
 * UpdateNotRequired, UpdateSuccess or UpdateError set. The exit code is 1 only when UpdateError
 * fired.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using CyneRex.ModulesUpdater;

namespace Examples
{
    internal static class UpdaterExample
    {
        public static int Update(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Examples.exe updater <server folder URL> <local folder> [software version, default 1.0]");
                return 1;
            }

            var manager = new UpdatesManager
            {
                RemoteDir = args[0],
                LocalDir = args[1],
                SoftwareVersion = new Version(args.Length > 2 ? args[2] : "1.0"),
                UpdatesLogPath = Path.Combine(args[1], "updates.log")
            };
            var done = new ManualResetEvent(false);
            var failed = false;
            manager.LogMessageEvent += (s, e) => Console.WriteLine("log {0}: {1}", e.MessageType, e.Message);
            manager.UpdateStarted += (s, e) => Console.WriteLine("UpdateStarted");
            manager.UpdateWarning += (s, e) => Console.WriteLine("UpdateWarning");
            manager.BeforeUpdatedFileWrite += (s, e) => Console.WriteLine("BeforeUpdatedFileWrite {0}", e.Module.Name);
            manager.FileUpdated += (s, e) =>
            {
                // For each written file, this prints the MD5 of the copy now on disk next to the
                // hash listed for the module, so a mismatch is visible.
                using (var md5 = MD5.Create())
                {
                    Console.WriteLine("FileUpdated {0}: MD5 {1}, listed {2}", e.Module.Name,
                        md5.GetMd5Hash(Path.Combine(manager.LocalDir, e.Module.Name)), e.Module.Hash);
                }
            };
            manager.UpdateNotRequired += (s, e) => { Console.WriteLine("UpdateNotRequired"); done.Set(); };
            manager.UpdateSuccess += (s, e) => { Console.WriteLine("UpdateSuccess: {0}", string.Join(", ", e.AffectedFiles)); done.Set(); };
            manager.UpdateError += (s, e) => { Console.WriteLine("UpdateError"); failed = true; done.Set(); };

            manager.Update();
            // If none of the three final events fires, this waits forever.
            done.WaitOne();
            return failed ? 1 : 0;
        }
    }
}
