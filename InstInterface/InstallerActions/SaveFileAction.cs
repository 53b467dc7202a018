/*
 * Writes a byte array to a file path as one installer step, and deletes that file again on undo.
 */
using System;
using System.IO;

namespace InstInterface.InstallerActions
{
    public class SaveFileAction : InstallerAction
    {
        public override string Name
        {
            get { return "Save file"; }
        }

        private string _SavePath;
        private Byte[] _FileContent;

        public string SavePath
        {
            get { return _SavePath; }
            set { _SavePath = value; }
        }

        public Byte[] FileContent
        {
            get { return _FileContent; }
            set { _FileContent = value; }
        }

        /// <summary>
        /// Creates or overwrites SavePath. Any exception is logged with full details, reported with
        /// only its message when a Processor is attached, and makes the step return false.
        /// </summary>
        public override bool Do()
        {
            try
            {
                File.WriteAllBytes(SavePath, FileContent);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("An error occured while doing action {0}: {1}", Name, ex), Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError(string.Format("An error occured while doing action {0}: {1}", Name, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Deletes the file whether or not Do ran or succeeded, and ignores any deletion error so
        /// the rollback can continue.
        /// </summary>
        public override void Undo()
        {
            try
            {
                File.Delete(SavePath);
            }
            catch (Exception)
            {
            }
        }
    }
}
