using InstResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Copy folder
    /// </summary>
    public class CopyFolderAction : InstallerAction
    {
        #region Variables

        /// <summary>
        /// List of paths of new files created
        /// </summary>
        private List<string> createdFilesList;

        /// <summary>
        /// Path of folder to be copied
        /// </summary>
        private string folderPath;

        /// <summary>
        /// Path of destination folder where the files/folders will be copied
        /// </summary>
        private string copyFolderPath;

        /// <summary>
        /// List of files that must be copied explicitely
        /// </summary>
        private List<string> whiteList;

        /// <summary>
        /// List of files that must not be copied
        /// </summary>
        private List<string> blackList;

        /// <summary>
        /// If existing copy files must be overwritten
        /// </summary>
        private bool overwrite;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Path of folder to be copied
        /// </summary>
        public string FolderPath
        {
            get
            {
                return folderPath;
            }
            set
            {
                folderPath = value;
            }
        }

        /// <summary>
        /// Path of destination folder where the files/folders will be copied
        /// </summary>
        public string CopyFolderPath
        {
            get
            {
                return copyFolderPath;
            }
            set
            {
                copyFolderPath = value;
            }
        }

        /// <summary>
        /// List of files that must be copied explicitely
        /// </summary>
        public List<string> WhiteList
        {
            get
            {
                return whiteList;
            }
            set
            {
                whiteList = value;
            }
        }

        /// <summary>
        /// List of files that must not be copied
        /// </summary>
        public List<string> BlackList
        {
            get
            {
                return blackList;
            }
            set
            {
                blackList = value;
            }
        }

        /// <summary>
        /// If existing copy files must be overwritten
        /// </summary>
        public bool Overwrite
        {
            get
            {
                return overwrite;
            }
            set
            {
                overwrite = value;
            }
        }

        /// <summary>
        /// Action name
        /// </summary>
        public override string Name
        {
            get
            {
                return StringResources.CopyFolderAction;
            }
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Execute the action
        /// </summary>
        /// <returns>true if execution is successful; false otherwise</returns>
        public override bool Do()
        {
            try
            {
                if (Directory.Exists(FolderPath))
                {
                    Processor.ReportProgress(string.Format(GlobalSettings.CopyingFolder, FolderPath, CopyFolderPath), StartPercent, true);
                    if (!Directory.Exists(CopyFolderPath))
                    {
                        Directory.CreateDirectory(CopyFolderPath);
                    }
                    createdFilesList = new List<string>();
                    // Only files at the top level of the source folder are listed; subfolders and
                    // their contents are not copied.
                    string[] files = Directory.GetFiles(FolderPath);
                    foreach (string file in files)
                    {
                        string filename = Path.GetFileName(file);
                        // An empty or null allow list means every file is allowed; names are
                        // matched by exact, case-sensitive file name, not by pattern.
                        if (WhiteList != null && WhiteList.Count > 0 && !WhiteList.Contains(filename))
                        {
                            continue;
                        }
                        // The deny list is checked after the allow list, so a name on both lists
                        // is skipped.
                        if (BlackList != null && BlackList.Contains(filename))
                        {
                            continue;
                        }
                        string copyFile = Path.Combine(CopyFolderPath, filename);
                        // With Overwrite off, existing targets are left untouched and not
                        // recorded, so Undo never deletes files that were there before.
                        if (!Overwrite && File.Exists(copyFile))
                        {
                            continue;
                        }
                        // The file may have vanished since the listing; it is skipped rather than
                        // letting File.Copy throw.
                        if (!File.Exists(file))
                        {
                            continue;
                        }
                        // Passing true here only takes effect when Overwrite is on, since
                        // otherwise existing targets were already skipped above.
                        File.Copy(file, copyFile, true);
                        // Only files actually copied are recorded, and the list is rebuilt on each
                        // Do, so Undo removes just the last run's copies.
                        createdFilesList.Add(copyFile);
                    }
                }
                else
                {
                    // A missing source folder is only a warning; the action still reports
                    // completion and returns true, and the created-files list stays null.
                    Logger.Write(string.Format(GlobalSettings.FolderDoesNotExist, this.Name, FolderPath), Logger.MessageStatus.Warning);
                }
                Processor.ReportProgress(string.Format(StringResources.ActionCompleted, FolderPath, CopyFolderPath), EndPercent, true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format(StringResources.InstallProcessError, Name, ex), Logger.MessageStatus.Error);
                if (Processor != null)
                {
                    Processor.InstallProcessError(string.Format(StringResources.InstallProcessError, Name, ex.Message));
                }
                return false;
            }
        }

        /// <summary>
        /// Undo the action
        /// </summary>
        public override void Undo()
        {
            try
            {
                // If Do never reached the copying step, this list is null, the loop throws, and
                // the catch skips the folder removal too.
                foreach (string filePath in createdFilesList)//Delete the copied files first
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                // The folder is removed only when it holds no files or subfolders, so a folder
                // that already existed with other content is kept.
                if (Directory.Exists(CopyFolderPath) && Directory.GetFiles(CopyFolderPath).Length == 0 && Directory.GetDirectories(CopyFolderPath).Length == 0)
                {
                    Directory.Delete(CopyFolderPath);
                }
            }
            catch (Exception)
            {
            }
            // Progress is reported whether or not cleanup succeeded.
            Processor.ReportProgress(StringResources.UndoingAction, StartPercent, true);
        }

        #endregion Public methods
    }
}
