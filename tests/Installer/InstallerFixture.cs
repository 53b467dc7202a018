/*
 * Supplies the test doubles and scratch helpers the installer tests share. TestProcessor stands in
 * for the wizard: it records reported errors, starts the instruction's rollback on a new thread at
 * the first error, and on completion stores the result and then sets Finished, which tests can
 * wait on. StepsInstruction runs whatever InstallerAction list a test puts in Steps plus an
 * optional Post callback; its uninstall, update, shortcut and requirement lists are empty. Scratch
 * makes a fresh folder under the temp path on each call and writes small zip archives into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using InstInterface;
using InstInterface.InstallerActions;
using InstInterface.Requirements;

namespace Tests.Installer
{
    /// <summary>
    /// A processor of the tests' own: it records what the steps report and, like the wizard,
    /// answers an error with the instruction's rollback.
    /// </summary>
    internal class TestProcessor : IProductInstallInstructionProcessor
    {
        public readonly List<string> Errors = new List<string>();
        public readonly ManualResetEvent Finished = new ManualResetEvent(false);
        public IProductInstallInstruction Instruction;
        public bool? Success;

        public string InstallPath { get; set; }
        public string ChosenPath { get; set; }
        public bool IsAbortedByUser { get; set; }

        public void ReportProgress(string message, int percent, bool writeToLog) { }

        public void InstallProcessError(string message)
        {
            Errors.Add(message);
            // Only the first error starts a rollback, so errors reported while the rollback itself
            // runs do not start another; with no Instruction set, errors are only recorded.
            if (Instruction != null && Errors.Count == 1)
                new Thread(Instruction.RollbackActions).Start();
        }

        public void InstallProcessDone(bool success)
        {
            // Success stays null until this runs, so a test can tell an unfinished run from a
            // failed one; it is stored before Finished is set, so a waiting test finds it already
            // there.
            Success = success;
            Finished.Set();
        }
    }

    /// <summary>
    /// An instruction whose install steps the test gives.
    /// </summary>
    internal class StepsInstruction : ProductInstallInstructionBase
    {
        public List<InstallerAction> Steps = new List<InstallerAction>();
        public Action Post;

        public override ProductDescription ProductDescription
        {
            get { return new ProductDescription { Manufacturer = "CyneRexTests", Name = "Steps", Version = "1.0.0.0", Locale = "EN", TypeID = "steps" }; }
        }

        public override string ProductAppDataPath { get { return ""; } }
        public override List<ProductRequirement> GetRequirements() { return new List<ProductRequirement>(); }
        protected override List<InstallerAction> InstallActions() { return Steps; }
        protected override List<InstallerAction> UninstallActions() { return new List<InstallerAction>(); }
        protected override List<InstallerAction> UpdateActions() { return new List<InstallerAction>(); }
        protected override List<ProductShortcut> GetShortcuts() { return new List<ProductShortcut>(); }
        public override RunAfterProcessDesc GetRunAfterProcess() { return null; }
        public override void PostActions() { if (Post != null) Post(); }
    }

    internal static class Scratch
    {
        public static string NewFolder()
        {
            // A new GUID folder on each call keeps tests from seeing each other's files; nothing
            // here deletes it afterwards.
            string dir = Path.Combine(Path.GetTempPath(), "installer-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes a zip holding the given entries (name, text).</summary>
        public static string Zip(string folder, params string[] entries)
        {
            // Every call writes archive.zip in the given folder, so a second call on the same
            // folder replaces the first archive.
            string path = Path.Combine(folder, "archive.zip");
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                // Entries come as name and text pairs, so the loop steps by two; an odd count
                // makes entries[i + 1] throw. Example: ("a.txt", "x") gives one entry a.txt
                // holding one byte.
                for (int i = 0; i < entries.Length; i += 2)
                {
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(entries[i + 1]);
                    zip.PutNextEntry(new ZipEntry(entries[i]) { Size = data.Length });
                    zip.Write(data, 0, data.Length);
                }
            }
            return path;
        }
    }
}
