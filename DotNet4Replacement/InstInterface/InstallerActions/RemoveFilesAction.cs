/*
 * Deletes every file in PathList, then every directory from deepest to shallowest, reporting
 * progress from StartPercent to EndPercent. Each failed deletion is logged as a warning and
 * skipped, so Do always returns true, and Undo restores nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace InstInterface.InstallerActions
{
	/// <summary>
	/// Removes the given files
	/// </summary>
	public class RemoveFilesAction : InstallerAction
	{
		/// <summary>
		/// Name of the action
		/// </summary>
		public override string Name
		{
			get
			{
				return ResourceContainer.GetResourceString("RemovingFiles");
			}
		}

		/// <summary>
		/// Holds the last progress value sent to Processor.
		/// </summary>
		int percent = 0;

		List<FileSystemInfo> pathList = null;

		public List<FileSystemInfo> PathList 
		{
			get { return pathList; }
			set { pathList = value; }
		}

		/// <summary>
		/// Removes the files
		/// </summary>
		/// <returns>
		/// true  - if the action completed successfully, false otherwise
		/// </returns>
		public override bool Do()
		{
			// A null or empty list succeeds at once, without any progress report.
			if (pathList == null || pathList.Count == 0)
				return true;

			percent = StartPercent;

			// Entries that are neither FileInfo nor DirectoryInfo are ignored.
			List<FileInfo> files = new List<FileInfo>(DotNet4Replacement.Linq.Cast<FileInfo>(pathList.FindAll(delegate(FileSystemInfo a) { return (a is FileInfo); })));
			List<DirectoryInfo> dirs = new List<DirectoryInfo>(DotNet4Replacement.Linq.Cast<DirectoryInfo>(pathList.FindAll(delegate(FileSystemInfo a) { return (a is DirectoryInfo); })));

			for (int i = 0; i < files.Count; i++)
			{
				try
				{
					File.Delete(files[i].FullName);
				}
				catch (Exception e)
				{
					Logger.Write(ResourceContainer.GetResourceString("ActionFailureMessage") + this.Name + ResourceContainer.GetResourceString("ActionFailureReason") + e, Logger.MessageStatus.Warning);
				}

				// For example, with StartPercent 10, EndPercent 50 and five files, i=0 gives 10
				// and i=4 gives 50; Math.Max keeps a single file from dividing by zero.
				percent = (int)(StartPercent + (double)((EndPercent - StartPercent) * i) / Math.Max(files.Count - 1, 1));

				Processor.ReportProgress(ResourceContainer.GetResourceString("Removing") + Path.GetFileName(files[i].Name), percent, true);
			}

			// Sorting by descending segment count deletes children before parents, since
			// Directory.Delete here fails on non-empty directories; for example, C:\a\b (3
			// segments) goes before C:\a (2).
			dirs.Sort(delegate(DirectoryInfo a, DirectoryInfo b) 
				{ 
					int depthA = a.FullName.Split(new string[] { "\\", "/", ":", "\\\\" }, StringSplitOptions.RemoveEmptyEntries).Length;
					int depthB = b.FullName.Split(new string[] { "\\", "/", ":", "\\\\" }, StringSplitOptions.RemoveEmptyEntries).Length;
					return depthB - depthA;
				});

			for (int i = 0; i < dirs.Count; i++)
			{
				try
				{
					Directory.Delete(dirs[i].FullName);
				}
				catch (Exception e)
				{
					Logger.Write(ResourceContainer.GetResourceString("ActionFailureMessage") + this.Name + ResourceContainer.GetResourceString("ActionFailureReason") + e, Logger.MessageStatus.Warning);
				}
			}

			// Directory removal does not advance progress, so the final report jumps straight to
			// EndPercent.
			Processor.ReportProgress(ResourceContainer.GetResourceString("RemovingDone"), EndPercent, true);

			return true;
		}

		/// <summary>
		/// Undoes the File Removal
		/// </summary>
		public override void Undo()
		{
		}
	}
}
