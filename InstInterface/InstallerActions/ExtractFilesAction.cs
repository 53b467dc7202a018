/*
 * Unpacks a zip archive, read from a file path or an embedded resource, into TargetDir as one
 * installer step, and records what it creates so that the step can be registered and undone. Do
 * reads the archive twice: the first pass only counts file entries to scale progress, and the
 * second writes the files, checking that each resolved path stays under TargetDir. After a full
 * extraction, and when NeedRegister is set and a Product is present, every recorded path is
 * written as a value under a Files subkey of the product's current-user registry key. Undo removes
 * those registry values, then deletes the recorded files and then the recorded directories,
 * deepest first. pathList is the state shared by Do and Undo, so Undo acts on whatever the latest
 * Do recorded, even when that Do failed partway.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using InstResources;
using ICSharpCode.SharpZipLib.Zip;

namespace InstInterface.InstallerActions
{
    public class ExtractFilesAction : InstallerAction
    {
        /// <summary>
        /// Last progress value from the extraction loop; Undo uses it as its upper bound, so the
        /// deletion progress runs back from wherever extraction stopped.
        /// </summary>
        private int currentPercent;
        /// <summary>
        /// Set only after the second pass finishes without error or abort; Undo removes registry
        /// values only when it is true.
        /// </summary>
        bool extracted = false;

        public override string Name
        {
            get { return "Extract files"; }
        }
             
        private String archivepath;
        public String ArchivePath 
        {
            get { return archivepath; }
            set { archivepath=value; }
        }


        private String archiveresource;
        public String ArchiveResource
        {
            get { return archiveresource; }
            set { archiveresource = value; }
        }

        private string targetdir;
        public string TargetDir
        {
            get { return targetdir; }
            set { targetdir = value; }
        }

        /// <summary>
        /// Cleared at the start of each Do, then filled in creation order with a DirectoryInfo for
        /// each directory Do created and a FileInfo for each file it wrote; directories and files
        /// that already existed are left out.
        /// </summary>
        private readonly List<FileSystemInfo> pathList = new List<FileSystemInfo>();
        public List<FileSystemInfo> PathList
        {
            get { return pathList; }
        }

        private bool needRegister;
        public bool NeedRegister
        {
            get { return needRegister; }
            set { needRegister = value; }
        }

        /// <summary>
        /// When set, the archive's folder structure is dropped and every file lands directly in
        /// TargetDir under its own name, so two entries with the same name in different folders map
        /// to one path.
        /// </summary>
        private bool filesOnly;
        public bool FilesOnly
        {
            get { return filesOnly; }
            set { filesOnly = value; }
        }

        /// <summary>
        /// False whenever no Processor is attached, so a detached action can never be aborted.
        /// </summary>
        private bool AbortRequested
        {
            get { return Processor!=null && Processor.IsAbortedByUser; }
        }

        private bool overwrite;
        public bool Overwrite
        {
            get { return overwrite; }
            set { overwrite = value; }
        }

        private bool fromStream;
        public bool FromStream
        {
            get { return fromStream; }
            set { fromStream = value; }
        }

        public override bool Do()
        {
            pathList.Clear();

            // TargetDir is recorded only when this call creates it, so Undo removes it only in
            // that case.
            if(!Directory.Exists(TargetDir))
            {
                Directory.CreateDirectory(TargetDir);
                pathList.Add(new DirectoryInfo(TargetDir));
            }

            // Entry names are decoded with SharpZipLib's default code page, which is set to 437
            // when the current culture reports OEM code page 1.
            if(System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.OEMCodePage==1)
                ZipConstants.DefaultCodePage = 437;

            // GetStream has already logged the failure and reported it to the Processor, so
            // returning false here just stops the action.
            Stream file = GetStream();
            if (file == null)
                return false;
            // First pass: the entries are walked only so that total holds the number of file
            // entries, which is the divisor for progress in the second pass.
            ZipInputStream zis = new ZipInputStream(file);
            int total=0;

            try
            {
                List<ZipEntry> zipList = new List<ZipEntry>();
                ZipEntry curEntry;
                while ((curEntry = zis.GetNextEntry()) != null)
                {
                    zipList.Add(curEntry);
                    if (curEntry.IsFile)
                        total++;
                    // Returning inside try still runs the finally block, so the streams are closed
                    // on abort as well.
                    if (AbortRequested)
                        return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Action "+Name+": "+ex, Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError("CommonResources.FileExtractingReadingArchiveError");
                return false;
            }
            finally
            {
                zis.Close();
                file.Close();
                file.Dispose();
            }

            if (AbortRequested)
                return false;

            if (Processor != null)
                Processor.ReportProgress("CommonResources.FileExtractingFinish", StartPercent, true);

            int extractedFiles = 0;

            // The archive is opened a second time because the first pass used up the forward-only
            // ZipInputStream.
            file = GetStream();
            zis = new ZipInputStream(file);

            try
            {
                ZipEntry curEntry;
                while ((curEntry = zis.GetNextEntry()) != null)
                {
                    string curFileName;

                    if(!FilesOnly)
                    {
                        // The entry keeps its relative path, and the containment check runs before
                        // any directory is created, so an entry such as "..\x" throws and the
                        // whole action fails through the catch below.
                        curFileName = TargetDir + "\\" + curEntry.Name;

                        if (!IsInsideTargetDir(curFileName))
                            throw new InvalidDataException("Archive entry is outside the target folder: " + curEntry.Name);

                        if (curEntry.IsDirectory && !Directory.Exists(curFileName))
                        {
                            Directory.CreateDirectory(curFileName);
                            pathList.Add(new DirectoryInfo(curFileName));
                        }
                    }
                    else
                        curFileName= TargetDir + "\\" + Path.GetFileName(curEntry.Name);
                    
                    if (curEntry.IsFile)
                    {
                        // Forward slashes become backslashes, then doubled backslashes are
                        // collapsed once; for example "C:\App\\sub/a.txt" becomes
                        // "C:\App\sub\a.txt". In FilesOnly mode the check that follows is the only
                        // containment check.
                        curFileName = curFileName.Replace("/", "\\").Replace("\\\\", "\\");
                        if (!IsInsideTargetDir(curFileName))
                            throw new InvalidDataException("Archive entry is outside the target folder: " + curEntry.Name);
                        // Progress is spread linearly over the file count from the first pass. For
                        // example, StartPercent 10, EndPercent 90, total 4 and extractedFiles 2 give
                        // 10 + 0.5 * 80 = 50.
                        currentPercent = (int)(StartPercent + ((double)extractedFiles / total) * (EndPercent - StartPercent));
                        if (Processor != null)
                            Processor.ReportProgress("CommonResources.FileExtracting" + Path.GetFileName(curFileName), currentPercent, false);
                        
                        FileInfo fileInfo = new FileInfo(curFileName);

                        // Only the immediate parent is recorded, even when CreateDirectory has to
                        // build several missing levels at once.
                        string curFilePath = Path.GetDirectoryName(curFileName);
                        if (!Directory.Exists(curFilePath))
                        {
                            Directory.CreateDirectory(curFilePath);
                            pathList.Add(new DirectoryInfo(curFilePath));
                        }

                        // Existing files are kept unless Overwrite is set, and only the files
                        // written here are listed, so Undo leaves a kept file in place.
                        if (Overwrite || !fileInfo.Exists)
                        {
                            using (FileStream fs = fileInfo.Create())
                            {
                                // Copies the data of the current entry only; the next GetNextEntry
                                // call moves on to the following entry.
                                zis.CopyTo(fs);
                                fs.Close();
                            }
                            pathList.Add(fileInfo);
                        }

                        // Counts kept files as well as written ones, so progress still advances
                        // when an existing file is skipped.
                        extractedFiles++;

                        if (AbortRequested)
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Both containment exceptions end up here; files written before the failure stay
                // in pathList, so Undo can still remove them.
                Logger.Write("Action "+Name+": "+ex, Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError("FileExtractingCommonError");
                return false;
            }
            finally
            {
                zis.Close();
                file.Close();
                file.Dispose();
            }

            if (AbortRequested)
                return false;

            extracted=true;

            if (Processor != null)
                Processor.ReportProgress("CommonResources.FileExtractingFinish", EndPercent, true);

            // Registration runs only after every file has been written, so the Files key lists the
            // complete pathList of this run.
            if (NeedRegister && Product != null)
            {
                try
                {
                    // The key path reads Locale\Name\Version, the product's registration key.
                    string productSubKeyName = String.Format(@"{0}\{1}\{2}", Product.ProductDescription.Locale, Product.ProductDescription.Name,
                        Product.ProductDescription.Version);

                    if (Processor != null)
                        Processor.ReportProgress("CommonResources.FileRegistering", EndPercent, true);

                    // OpenSubKey returns null when this key does not exist, so the CreateSubKey
                    // call below then throws and the catch turns that into a failed action.
                    string productKeyPath=@"Software\" + Product.ProductDescription.Manufacturer + @"\" + productSubKeyName;

                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(productKeyPath, true))
                    {
                        if (PathList != null)
                        {
                            // Each value is named by a full path, and its data marks whether that
                            // path is a directory or a file.
                            using (RegistryKey filesKey = key.CreateSubKey("Files"))
                                foreach (FileSystemInfo fsi in PathList)
                                    filesKey.SetValue(fsi.FullName, (fsi is DirectoryInfo) ? Constants.INSTALLER_FILES_KEY_VALUE : "CommonResources.FileExtractIsFile");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("Action "+Name+": "+ex, Logger.MessageStatus.Error);
                    if (Processor != null)
                        Processor.InstallProcessError("CommonResources.FileRegisteringError" + ex.Message);
                    return false;
                }

                if (Processor != null)
                    Processor.ReportProgress("CommonResources.FileRegisteringFinish", EndPercent, true);
            }

            return true;
        }

        /// <summary>
        /// Appending a separator to the base stops sibling folders from matching; with TargetDir
        /// "C:\App", "C:\AppX\y" fails, "C:\App\..\Win\x" resolves to "C:\Win\x" and fails, and
        /// "C:\App\sub\a" passes. The comparison ignores case.
        /// </summary>
        private bool IsInsideTargetDir(string path)
        {
            string baseDir = Path.GetFullPath(TargetDir).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// ArchivePath wins when it is set. Otherwise ArchiveResource is read either as a stream or
        /// as a whole byte array, depending on FromStream. Returns null when the archive cannot be
        /// read.
        /// </summary>
        private Stream GetStream()
        {
            try
            {
                if (!String.IsNullOrEmpty(ArchivePath))
                    return File.Open(ArchivePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                if (FromStream)
                    return ResourcesProvider.GetStream(ArchiveResource);
                else
                {
                    byte[] arch=ResourcesProvider.GetResource(ArchiveResource);
                    return new MemoryStream(arch);
                }
            }
            catch (Exception ex)
            {
                Logger.Write("Action "+Name+": "+ex, Logger.MessageStatus.Error);
                if (Processor != null)
                    Processor.InstallProcessError("FileExtractingCorruptedArchiveError");
                return null;
            }
        }

        public override void Undo()
        {
            // DeleteValue is called with false, so values that are already missing are ignored;
            // any other registry error is only logged and file deletion goes ahead.
            if (extracted)
            {
                try
                {
                    string productSubKeyName = String.Format(@"{0}\{1}\{2}", Product.ProductDescription.Locale, Product.ProductDescription.Name,
                        Product.ProductDescription.Version);

                    using (RegistryKey filesKey = Registry.CurrentUser.OpenSubKey(@"Software\" + Product.ProductDescription.Manufacturer + @"\" + productSubKeyName
                        + @"\Files", true))
                        foreach (FileSystemInfo fsi in PathList)
                            filesKey.DeleteValue(fsi.FullName, false);
                }
                catch(Exception ex)
                {
                    Logger.Write("Action "+Name+": "+ex, Logger.MessageStatus.Error);
                }
                if (Processor != null)
                    Processor.ReportProgress("CommonResources.FileDeleting", StartPercent, true);
            }

            if (PathList == null || PathList.Count == 0)
                return;

            // The deletion progress runs from the percent that extraction reached back down to
            // StartPercent.
            EndPercent = currentPercent;

            List<FileInfo> filesForDelete = GetFilesList(PathList);
            List<DirectoryInfo> pathsForDelete = GetDirectoriesList(PathList);

            // Files are deleted before directories so that directories can be empty by the time
            // they are removed; a failed delete is logged and the loop goes on.
            for (int i = 0; i < filesForDelete.Count; i++)
            {
                try
                {
                    File.Delete(filesForDelete[i].FullName);
                }
                catch(Exception ex)
                {
                    Logger.Write("Action "+Name+": "+ex, Logger.MessageStatus.Error);
                }

                // With StartPercent 10, EndPercent 50 and 5 files, i = 0 gives 10 + 40 * 4 / 4 =
                // 50 and i = 4 gives 10. With a single file the divisor becomes 1 and the value is
                // StartPercent.
                currentPercent = (int)(StartPercent + (double)((EndPercent - StartPercent) * (filesForDelete.Count - 1 - i))
                    / Math.Max(filesForDelete.Count - 1, 1));
                if (Processor != null)
                    Processor.ReportProgress("CommonResources.FileDeletingPrefix"
                        + Path.GetFileName(filesForDelete[i].Name) + "CommonResources.FileDeletingSuffix", currentPercent, false);
            }

            // Sorts by the number of path segments, highest first, so "C:\App\a\b" (4 segments) is
            // deleted before "C:\App" (2).
            pathsForDelete.Sort(delegate(DirectoryInfo f, DirectoryInfo o)
                {return o.FullName.Split(new string[] { "\\", "/", "|", "\\\\" }, StringSplitOptions.RemoveEmptyEntries)
                        .Length.CompareTo(f.FullName.Split(new string[] { "\\", "/", "|", "\\\\" }, StringSplitOptions.RemoveEmptyEntries).Length);});

            foreach (DirectoryInfo dirForDelete in pathsForDelete)
            {
                try
                {
                    // The non-recursive Delete throws on a directory that is not empty, for
                    // example one holding a file kept because Overwrite was off; the exception is
                    // logged and the directory stays.
                    Directory.Delete(dirForDelete.FullName);
                }
                catch(Exception ex)
                {
                    Logger.Write("Action "+Name+": "+ex, Logger.MessageStatus.Error);
                }
            }
        }

        /// <summary>
        /// Keeps only the FileInfo items of the list, in their original order.
        /// </summary>
        private List<FileInfo> GetFilesList(List<FileSystemInfo> extractedPaths)
        {
            List<FileInfo> result = new List<FileInfo>();

            foreach (FileSystemInfo f in extractedPaths)
            {
                if (f is FileInfo)
                    result.Add((FileInfo)f);
            }

            return result;
        }

        /// <summary>
        /// Keeps only the DirectoryInfo items in their original order; Undo sorts them afterwards.
        /// </summary>
        private List<DirectoryInfo> GetDirectoriesList(List<FileSystemInfo> extractedPaths)
        {
            List<DirectoryInfo> result = new List<DirectoryInfo>();

            foreach (FileSystemInfo f in extractedPaths)
            {
                if (f is DirectoryInfo)
                    result.Add((DirectoryInfo)f);
            }

            return result;
        }
    }
}
