/*
 * Copies a declared set of directories and files from a source directory into a target directory,
 * then optionally records what it created under the product's current-user registry key so the
 * copy can be rolled back. Do fills pathList with every directory and file it creates, in creation
 * order, and Undo reads that same list to remove the registry values, the files and then the
 * directories. Plain copies use paths relative to both directories, while WithRenameList entries
 * land in the target root under a new name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using DotNet4Replacement;

namespace InstInterface.InstallerActions{
	public class CopyFilesAction : InstallerAction{
		/// <summary>
		/// Last reported progress value; Undo starts its countdown from here.
		/// </summary>
		int percent = 0;
		/// <summary>
		/// Set only after all copies finish, so Undo removes registry values only when Do got past
		/// copying; files are still deleted after a partial copy.
		/// </summary>
		bool copySucceeded = false;
		readonly List<FileSystemInfo> pathList = new List<FileSystemInfo>();
		public override string Name{
			get{return "需要提取文件到目标目录";}
		}
		string sourceDir;
		public string SourceDir{
			get {return sourceDir;}
			set {sourceDir = value;}
		}
		List<FileSystemInfo> relativePathList;
		public List<FileSystemInfo> RelativePathList{
			get {return relativePathList;}
			set {relativePathList = value;}
		}
		List<FileSystemInfo> relativeMissList;
		public List<FileSystemInfo> RelativeMissList{
			get {return relativeMissList;}
			set {relativeMissList = value;}
		}
		List<FileWithRename> withRenameList;
		public List<FileWithRename> WithRenameList{
			get {return withRenameList;}
			set {withRenameList = value;}
		}
		string targetDir;
		public string TargetDir{
			get {return targetDir;}
			set {targetDir = value;}
		}
		bool needRegister;
		public bool NeedRegister {
			get { return needRegister; }
			set { needRegister = value; }
		}
		public List<FileSystemInfo> PathList{
			get {return pathList;}
		}
		public class FileWithRename{
			FileSystemInfo fileInfo;
			public FileSystemInfo FileInfo{
				get {return fileInfo;}
				set {fileInfo = value;}
			}
			string newName;
			public string NewName{
				get {return newName;}
				set {newName = value;}
			}
		}
		public override bool Do(){
			copySucceeded = false;
			try{
				Processor.ReportProgress("正在复制文件...", StartPercent, true);
				int index = 0;
				if(!Directory.Exists(targetDir)){
					Directory.CreateDirectory(targetDir);
					pathList.Add(new DirectoryInfo(targetDir));
				}
				foreach(FileSystemInfo info in relativePathList){
					if(info is DirectoryInfo){
						// Only the entry's last name component is appended to targetDir.
						string newPath = targetDir+"\\"+info.Name;
						// Directories that already exist are not recorded, so Undo never deletes
						// them.
						if(Directory.Exists(newPath))
							continue;
						Directory.CreateDirectory(newPath);
						percent = (int)(StartPercent+((double)index/RelativePathList.Count)*(EndPercent-StartPercent));
						Processor.ReportProgress("正在复制文件:"+newPath.Replace("/", "\\").Replace(":", "\\"), percent, false);
						pathList.Add(new DirectoryInfo(newPath));
					}
				}
				foreach(FileSystemInfo info in relativePathList){
					if(!(info is FileInfo)) continue;
					// Concatenating a FileSystemInfo uses its ToString, which returns the path it
					// was built from. A relative entry such as "bin\a.dll" therefore maps to the
					// same relative path under sourceDir and targetDir.
					string srcPath = sourceDir+"\\"+info;
					string destPath = targetDir+"\\"+info;
					// A missing source file is skipped only when an entry with the same Name is in
					// relativeMissList; otherwise File.Copy throws and the whole step fails.
					if(!File.Exists(srcPath) && relativeMissList.Find(delegate(FileSystemInfo f){return f.Name == info.Name;})!=null) continue;
					File.Copy(srcPath, destPath, true);
					percent = (int)(StartPercent+((double)index/RelativePathList.Count)*(EndPercent-StartPercent));
					Processor.ReportProgress("正在复制文件:"+info.Name.Replace("/", "\\").Replace(":", "\\"), percent, false);
					pathList.Add(new FileInfo(destPath));
				}
				if(withRenameList != null){
					foreach(FileWithRename info in WithRenameList){
						if(!(info.FileInfo is FileInfo)) continue;
						string srcPath = SourceDir+"\\"+info.FileInfo;
						string destPath = targetDir+"\\"+info.NewName;
						if(!File.Exists(srcPath) && relativeMissList.Find(delegate(FileSystemInfo f){return f.Name == info.FileInfo.Name;})!=null) continue;
						File.Copy(srcPath, destPath, true);
						// Renamed copies report EndPercent directly.
						percent = EndPercent;
						Processor.ReportProgress("正在复制文件:"+info.FileInfo.Name.Replace("/", "\\").Replace(":", "\\"), percent, false);
						pathList.Add(new FileInfo(destPath));
					}
				}
			}
			catch(Exception ex){
				Logger.Write("在"+this.Name+"步骤中"+ex, Logger.MessageStatus.Error);
				Processor.InstallProcessError("复制文件错误");
				return false;
			}
			copySucceeded = true;
			Processor.ReportProgress("文件复制完成", EndPercent, true);
			if(NeedRegister){
				try {
					Processor.ReportProgress("注册信息...", EndPercent, true);
					// Each created path becomes a value under the CopyFiles subkey, named by its
					// full path with data "dir" or "file".
					using(RegistryKey key=Registry.CurrentUser.OpenSubKey(@"Software\" + this.Product.ProductDescription.Manufacturer + @"\" + this.Product.ProductDescription.Name, true)) {
						if (pathList != null) {
							using(RegistryKey fileKey = key.CreateSubKey("CopyFiles")) {
								foreach (FileSystemInfo info in pathList) {
									fileKey.SetValue(info.FullName, info is DirectoryInfo ? "dir" : "file");
								}
							}
						}
					}
				}
				catch (Exception ex) {
					Logger.Write("在" + Name + "步骤中" + ex, Logger.MessageStatus.Error);
					Processor.InstallProcessError("复制文件注册信息错误:" + ex.Message);
					return false;
				}
				Processor.ReportProgress("复制文件注册信息完成", EndPercent, true);
				return true;
			}
			return true;
		}
		public override void Undo(){
			if(copySucceeded){
				try {
					// The finally block disposes the key only if it was opened. DeleteValue with
					// false ignores values that are already gone.
					RegistryKey key=Registry.CurrentUser.OpenSubKey(@"Software\" + this.Product.ProductDescription.Manufacturer + @"\" + this.Product.ProductDescription.Name+@"\CopyFiles", true);
					try {
						foreach (FileSystemInfo info in this.pathList) {
							key.DeleteValue(info.FullName, false);
						}
					}
					finally {
						if(key!=null)
							key.Dispose();
					}
				}
				catch (Exception ex) {
					Logger.Write("在" + Name + "步骤中" + ex, Logger.MessageStatus.Error);
				}
				Processor.ReportProgress("删除复制完的文件", StartPercent, true);
			}
			if(PathList == null) return;
			if(PathList.Count == 0) return;
			// Makes the rollback count down from the last reported copy progress rather than the
			// configured end.
			EndPercent = percent;
			List<FileInfo> createdFiles = new List<FileInfo>(Linq.Cast<FileInfo>(PathList.FindAll(delegate(FileSystemInfo f) { return f is FileInfo; })));
			List<DirectoryInfo> createdFolders = new List<DirectoryInfo>(Linq.Cast<DirectoryInfo>(PathList.FindAll(delegate(FileSystemInfo f) { return f is DirectoryInfo; })));
			//遍历删除
			for(int index=0;index<createdFiles.Count;index++) {
				try {
					File.Delete(createdFiles[index].FullName);
				}
				catch(Exception ex) {
					Logger.Write("在" + Name + "步骤中" + ex, Logger.MessageStatus.Error);
				}
				// Progress falls linearly from EndPercent to StartPercent. With StartPercent 50,
				// EndPercent 80 and 4 files, index 0 gives 50+30*3/3=80 and index 3 gives 50.
				percent = (int)(StartPercent+(double)((EndPercent-StartPercent)*(createdFiles.Count-1-index))/(createdFiles.Count-1));
				Processor.ReportProgress("正在删除"+Path.GetFileName(createdFiles[index].Name)+"!", percent, false);
			}
			//直接删除目录
			createdFolders.Sort(delegate(DirectoryInfo f, DirectoryInfo o) {
				int count = o.FullName.Split(new string[] { "\\", "/", ".", ":" }, StringSplitOptions.RemoveEmptyEntries).Length;
				return count - f.FullName.Split(new string[] { "\\", "/", ".", ":" }, StringSplitOptions.RemoveEmptyEntries).Length;
			});
			for(int index=0;index<createdFolders.Count;index++) {
				try {
					// The non-recursive Delete only succeeds on empty directories; any failure is
					// logged and the loop continues.
					Directory.Delete(createdFolders[index].FullName);
				}
				catch (Exception ex) {
					Logger.Write("在" + Name + "步骤中" + ex, Logger.MessageStatus.Error);
				}
			}
			Processor.ReportProgress("复制文件回滚完成", StartPercent, true);
		}
	}
}
