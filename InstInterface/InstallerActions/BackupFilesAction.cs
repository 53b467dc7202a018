/*
 * Copies the files in SourcePathList into BackupDirectory before an upgrade, and Undo moves them
 * back. Each backup path repeats the source path with its first two characters cut off. Do records
 * each completed copy in backupHistory and backupPaths, and Undo replays that history, so Do must
 * run first. Progress is reported through Processor between StartPercent and EndPercent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InstResources;
using System.Management;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// 此类的作用是：当系统进行升级时，自动备份在安装前系统中存在的、
    /// 安装过程中可能会被覆盖的文件。
    /// </summary>
    public class BackupFilesAction : InstallerAction
    {
        /// <summary>
        /// Filled by Do in source order. It holds only existing directories and files whose copy
        /// succeeded, and it is what Undo restores from.
        /// </summary>
        private readonly List<FileCopyHistory> backupHistory = new List<FileCopyHistory>();
        /// <summary>
        /// Exposed through BackupPathList. It gets one entry for each backupHistory entry, in the
        /// same order.
        /// </summary>
        private readonly List<FileSystemInfo> backupPaths = new List<FileSystemInfo>();

        private string backupDirectory;
        /// <summary>
        /// Must be set before Do. A null list throws inside Do's try block, so Do reports an error
        /// and returns false.
        /// </summary>
        private List<FileSystemInfo> sourcePathList;

        public override string Name
        {
            get { return "备份功能"; }
        }

        public string BackupDirectory
        {
            get { return backupDirectory; }
            set { backupDirectory = value; }
        }

        public List<FileSystemInfo> SourcePathList
        {
            get { return sourcePathList; }
            set { sourcePathList = value; }
        }

        public List<FileSystemInfo> BackupPathList
        {
            get { return backupPaths; }
        }

        public override bool Do()
        {
            Processor.ReportProgress(Name, StartPercent, true);
            try
            {
                for (int i = 0; i < SourcePathList.Count; i++)
                {
                    //拷贝文件
                    if (SourcePathList[i] is DirectoryInfo)
                    {
                        //对文件夹是不需要备份的
                        if (!Directory.Exists(SourcePathList[i].FullName))
                        {
                            Logger.WriteW(string.Format("{0}:源文件夹[{1}]不存在，跳过这一步。", Name, SourcePathList[i].FullName));
                            continue;
                        }


                        // Remove(0, 2) drops the drive prefix. For example, "C:\App\bin" with
                        // BackupDirectory "D:\Bak" maps to "D:\Bak\App\bin". Only the directory
                        // itself is created here; its contents are not copied.
                        string backupDir = BackupDirectory + SourcePathList[i].FullName.Remove(0, 2);
                        if (!Directory.Exists(backupDir))
                        {
                            Directory.CreateDirectory(backupDir);
                        }
                        backupHistory.Add(new FileCopyHistory
                        {
                            SourcePath = new DirectoryInfo(SourcePathList[i].FullName),
                            BackupPath = new DirectoryInfo(backupDir)
                        });
                        backupPaths.Add(new DirectoryInfo(backupDir));

                    }
                    else
                    {
                        string source = SourcePathList[i].FullName;
                        // Same mapping as for directories. For example, "C:\App\a.dll" maps to
                        // "D:\Bak\App\a.dll", and the parent folder is created if needed.
                        string backup = BackupDirectory + SourcePathList[i].FullName.Remove(0, 2);
                        string dir = Path.GetDirectoryName(backup);
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        // If one file fails to copy, the failure is logged and that file is
                        // skipped. It is not recorded and does not fail the action.
                        try
                        {
                            File.Copy(source, backup, true);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteW(string.Format("{0}:备份失败,原因：{1}", Name, ex));
                            continue;
                        }

                        backupHistory.Add(new FileCopyHistory() { SourcePath = new FileInfo(source), BackupPath = new FileInfo(backup) });
                        backupPaths.Add(new FileInfo(backup));

                        // Progress scales the index over the range. For example, with StartPercent
                        // 10, EndPercent 50 and five sources, i=2 gives 10 + 40*2/4 = 30. Math.Max
                        // keeps a single-source list from dividing by zero. Directory entries
                        // report no progress.
                        Processor.ReportProgress(
                                                   "备份" + Path.GetFileName(SourcePathList[i].Name),
                                                   (int)(StartPercent + (double)((EndPercent - StartPercent) * i) / Math.Max(SourcePathList.Count - 1, 1)),
                                                   false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception stops the loop. Entries already recorded stay in
                // backupHistory for Undo.
                Logger.Write(Name + "安装时出现异常，异常信息：" + ex, Logger.MessageStatus.Error);
                Processor.InstallProcessError("执行时出现异常，异常信息：" + ex.Message);
                return false;
            }

            Processor.ReportProgress("备份完成", EndPercent, true);
            return true;
        }

        /// <summary>
        /// Undo 操作中将根据之前备份记录进行还原操作。
        /// </summary>
        public override void Undo()
        {
            // Progress runs backwards here, from EndPercent down to StartPercent.
            Processor.ReportProgress("开始恢复备份", EndPercent, true);
            try
            {
                foreach (var fileCopyHistory in backupHistory)
                {
                    // For directory entries, the original directory is only recreated if it is
                    // missing. Nothing is moved back.
                    if (fileCopyHistory.BackupPath is DirectoryInfo)
                    {
                        if (!fileCopyHistory.SourcePath.Exists)
                        {
                            Directory.CreateDirectory(fileCopyHistory.SourcePath.FullName);
                        }
                        continue;
                    }

                    string dir = Path.GetDirectoryName(fileCopyHistory.SourcePath.FullName);
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    // File.Move does not overwrite, so the installed file is deleted first. After
                    // the move, the backup copy no longer exists.
                    if (File.Exists(fileCopyHistory.SourcePath.FullName))
                    {
                        File.Delete(fileCopyHistory.SourcePath.FullName);
                    }
                    File.Move(fileCopyHistory.BackupPath.FullName, fileCopyHistory.SourcePath.FullName);
                }
            }
            catch (Exception ex)
            {
                // The first failure ends the restore. The remaining entries stay unrestored, and
                // no completion progress is reported.
                Logger.Write(Name + "安装时出现异常，异常信息：" + ex, Logger.MessageStatus.Error);
                return;
            }

            Processor.ReportProgress("备份功能已经执行Undo", StartPercent, true);
        }

        /// <summary>
        /// 备份记录
        /// </summary>
        public class FileCopyHistory
        {
            /// <summary>
            /// Holds the same FileSystemInfo subtype as BackupPath, which is the one Undo checks to
            /// tell directories from files.
            /// </summary>
            public FileSystemInfo SourcePath { get; set; }
            public FileSystemInfo BackupPath { get; set; }
        }
    }
}
