using InstResources;
using System;
using System.IO;
using System.Xml.Serialization;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Copy file
    /// </summary>
    public class CopyFileAction : InstallerAction
    {
        #region Variables

        /// <summary>
        /// Source file path
        /// </summary>
        private string filePath;

        /// <summary>
        /// Destination file path
        /// </summary>
        private string copyFilePath;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Action name
        /// </summary>
        public override string Name
        {
            get
            {
                return StringResources.CopyFileAction;
            }
        }

        /// <summary>
        /// Source file path
        /// </summary>
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
            }
        }

        /// <summary>
        /// Destination file path
        /// </summary>
        public string CopyFilePath
        {
            get
            {
                return copyFilePath;
            }
            set
            {
                copyFilePath = value;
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
                Processor.ReportProgress(GlobalSettings.CopyingFile, StartPercent, true);
                // Overwrite is passed as true, so an existing file at the destination is replaced
                // and Undo later deletes it rather than restoring the earlier file.
                File.Copy(FilePath, CopyFilePath, true);
                Processor.ReportProgress(StringResources.ActionCompleted, EndPercent, true);
                return true;
            }
            catch (Exception ex)
            {
                // The log gets the full exception text while the processor gets only the message;
                // the failure is reported through the false return instead of being rethrown.
                Logger.Write(string.Format(StringResources.InstallProcessError, Name, ex), Logger.MessageStatus.Error);
                // Processor is checked only here, after ReportProgress already used it, so this
                // guard matters only when the failure came from elsewhere.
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
                // Any deletion failure, including a missing file or a null path, is swallowed so
                // that rollback of other actions can continue.
                File.Delete(CopyFilePath); //Just try to delete the file, silently fail if any error occurs
            }
            catch (Exception)
            {
            }
            // Progress is reported even when the delete failed.
            Processor.ReportProgress(StringResources.UndoingAction, StartPercent, true);
        }

        #endregion Public methods
    }
}
