/*
 * Deletes the files and then the folders listed in PathList, reporting progress within the
 * StartPercent to EndPercent range. Each file or folder that cannot be deleted is logged as a
 * warning and skipped, so one failure does not stop the rest. Folders are handled only after all
 * files, deepest first, so they may already be empty when removed. Undo is empty, so nothing
 * removed here is restored.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace InstInterface.InstallerActions
{
    public class RemoveFilesAction : InstallerAction
    {
        private int m_progress;
        private List<FileSystemInfo> m_paths;

        public override string Name
        {
            get { return "RemoveFiles"; }
        }

        public List<FileSystemInfo> PathList
        {
            get { return m_paths; }
            set { m_paths = value; }
        }

        public override bool Do()
        {
            List<FileInfo> files;
            List<DirectoryInfo> folders;

            // A null or empty list skips all work, including progress reports, yet Do still
            // returns true.
            if (PathList != null && PathList.Count != 0)
            {
                m_progress = StartPercent;
                // Splits the mixed list by runtime type; the Cast only sees items that already
                // passed the is test.
                files = new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(PathList.FindAll(f => f is FileInfo)));
                folders = new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(PathList.FindAll(f => f is DirectoryInfo)));

                for (int i = 0; i < files.Count; i++)
                {
                    try
                    {
                        File.Delete(files[i].FullName);
                    }
                    catch (Exception e)
                    {
                        Logger.Write(InstallUtilities.GetCultureString("IDS_FAILED") + Name + InstallUtilities.GetCultureString("IDS_REASON")
                                     + e, Logger.MessageStatus.Warning);
                    }


                    // Spreads progress linearly over the files: with StartPercent 10, EndPercent
                    // 50 and five files, i=0 gives 10 and i=4 gives 50, while a single file
                    // divides by 1 and reports 10.
                    m_progress = (int)(StartPercent + (double)((EndPercent - StartPercent) * i) / Math.Max(files.Count - 1, 1));

                    Processor.ReportProgress("Removing " + Path.GetFileName(files[i].Name),
                                                      m_progress, true);
                }

                // Deepest folders first, so subdirectories are removed before their parents
                folders.Sort((f, o) => (o.FullName.Split(new[] { @"/", @"\", @"\\", @"\\\\" }, StringSplitOptions.RemoveEmptyEntries).Length -
                              f.FullName.Split(new[] { @"/", @"\", @"\\", @"\\\\" }, StringSplitOptions.RemoveEmptyEntries).Length));

                for (int i = 0; i < folders.Count; i++)
                {
                    try
                    {
                        // Without the recursive flag this throws for a folder that still has
                        // contents, which becomes a logged warning.
                        Directory.Delete(folders[i].FullName);
                    }
                    catch (Exception e)
                    {
                        Logger.Write(InstallUtilities.GetCultureString("IDS_FAILED") + Name
                                     + InstallUtilities.GetCultureString("IDS_REASON")
                                     + e, Logger.MessageStatus.Warning);
                    }

                }

                Processor.ReportProgress("Removing Files", EndPercent, true);
            }

            return true;
        }

        public override void Undo()
        {

        }
    }
}
