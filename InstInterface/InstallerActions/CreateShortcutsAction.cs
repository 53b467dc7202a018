/*
 * Creates Windows shortcut (.lnk) files through the Windows Script Host COM objects, one per
 * requested shortcut, either on the desktop or in a Programs-menu folder named after the product's
 * manufacturer and name. Do records each shortcut it saves and each menu folder it creates in
 * FileList. Undo later replays that list to remove them: files first, then folders. Do stops at
 * the first exception and returns false, but anything already created stays recorded, so Undo can
 * still remove it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IWshRuntimeLibrary;

namespace InstInterface.InstallerActions
{
    /// <summary>
    /// Installer action which creates product shortcuts
    /// </summary>
    public class CreateShortcutsAction : InstallerAction
    {
        /// <summary>
        /// Holds both FileInfo and DirectoryInfo entries. Their order matters to Undo, which
        /// removes folders in the order they were added.
        /// </summary>
        private readonly List<FileSystemInfo> _createdFiles = new List<FileSystemInfo>();
        
        public override string Name
        {
            get { return "Create shortcuts action"; }
        }

        public List<FileSystemInfo> FileList
        {
            get { return this._createdFiles; }
        }

        public List<ProductShortcut> ShortcutsForCreate { get; set; }

        /// <summary>
        /// Performs task
        /// </summary>
        public override bool Do()
        {
            try
            {
                // A null list means nothing to create and counts as success.
                if (this.ShortcutsForCreate == null)
                {
                    return true;
                }

                foreach (var shortcut in this.ShortcutsForCreate)
                {
                    // Destinations other than Desktop and ProgramsMenu match no case and are
                    // passed over without error.
                    switch (shortcut.Destination)
                    {
                        case ShortcutDestinationEnum.Desktop:
                            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            // For a shortcut named "App", this gives "<Desktop folder>\App.lnk".
                            var shortcutPath = desktopPath + @"\" + shortcut.Name + ".lnk";
                            var wsShell = new WshShell();
                            var desktopShortcut= (IWshShortcut)wsShell.CreateShortcut(shortcutPath);
                            desktopShortcut.TargetPath = shortcut.TargetPath;
                            desktopShortcut.WindowStyle = 1;
                            // The shortcut starts in the folder that holds its target.
                            desktopShortcut.WorkingDirectory = Path.GetDirectoryName(shortcut.TargetPath);
                            desktopShortcut.IconLocation = shortcut.IconLocation;
                            desktopShortcut.Save();
                            // Recorded only after Save succeeds, so Undo never tries to delete a
                            // shortcut that was not written.
                            this.FileList.Add(new FileInfo(shortcutPath));
                            break;
                        case ShortcutDestinationEnum.ProgramsMenu:

                            var programsMenu = Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                            // With manufacturer "Vendor" and product "App", the full path is
                            // "<Programs>\Vendor\App\", which keeps its trailing separator. The
                            // manufacturer path is "<Programs>\Vendor".
                            string[] paths = new string[6];
                            paths[0] = programsMenu;
                            paths[1] = @"\";
                            paths[2] = this.Product.ProductDescription.Manufacturer;
                            paths[3] = @"\";
                            paths[4] = this.Product.ProductDescription.Name;
                            paths[5] = @"\";
                            var productProgramsMenu = string.Concat(paths);
                            var manufacturerProgramsMenu = string.Concat(paths[0], paths[1], paths[2]);
                            // The folders are recorded only when this action creates them, so Undo
                            // never removes a manufacturer or product folder that already existed;
                            // the product folder is listed first, so Undo removes it before the
                            // manufacturer folder that holds it.
                            if (!Directory.Exists(productProgramsMenu))
                            {
                                // Must be checked before CreateDirectory, which also creates the
                                // missing manufacturer parent and would hide that it was new.
                                bool newManufacturer = !Directory.Exists(manufacturerProgramsMenu);
                                Directory.CreateDirectory(productProgramsMenu);
                                this.FileList.Add(new DirectoryInfo(productProgramsMenu));
                                if (newManufacturer)
                                    this.FileList.Add(new DirectoryInfo(manufacturerProgramsMenu));
                            }
                            var wshShell = new WshShellClass();
                            var link = productProgramsMenu + "\\" + shortcut.Name + ".lnk";
                            var iconLocation = shortcut.IconLocation;
                            var menuShortcut = (IWshShortcut)wshShell.CreateShortcut(link);
                            menuShortcut.TargetPath = shortcut.TargetPath;
                            menuShortcut.WindowStyle = 1;
                            menuShortcut.WorkingDirectory = Path.GetDirectoryName(shortcut.TargetPath);
                            menuShortcut.IconLocation = iconLocation;
                            menuShortcut.Save();
                            this.FileList.Add(new FileInfo(link));
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Leaves the loop, so later shortcuts are not attempted; entries already in
                // FileList remain for Undo.
                Logger.Write("InstallerAction " + this.Name + " exception: " + ex, Logger.MessageStatus.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rolls back performed task
        /// </summary>
        public override void Undo()
        {
            // Files go first, so each folder created by Do is empty by the time it is deleted.
            foreach (FileInfo file in this.FileList.OfType<FileInfo>())
            {
                try
                {
                    System.IO.File.Delete(file.FullName);
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and the loop moves on to the next file.
                    Logger.Write("InstallerAction " + this.Name + " exception: " + ex, Logger.MessageStatus.Error);
                }
            }

            foreach (DirectoryInfo dir in this.FileList.OfType<DirectoryInfo>())
            {
                try
                {
                    // This non-recursive delete throws on a folder that still has contents. The
                    // error is logged, the folder is left in place, and the loop continues.
                    Directory.Delete(dir.FullName);
                }
                catch (Exception ex)
                {
                    Logger.Write("InstallerAction " + this.Name + " exception: " + ex, Logger.MessageStatus.Error);
                }
            }
        }
    }
}
