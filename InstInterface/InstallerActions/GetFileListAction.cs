/*
 * Reads the product's install directory and recorded file list from the current user's registry
 * hive, turning each recorded entry into a DirectoryInfo or FileInfo. Do rebuilds the list and
 * reports failures through the logger and Processor instead of throwing, while Undo does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
	public class GetFileListAction : InstInterface.InstallerActions.InstallerAction
	{
		/// <summary>
		/// PathList returns this same instance, so callers holding it see each rebuild.
		/// </summary>
		readonly List<FileSystemInfo> _paths = new List<FileSystemInfo>();
		public override string Name
		{
			get
			{
				return @"GetFileListAction";
			}
		}
		public List<FileSystemInfo> PathList
		{
			get { return _paths; }
		}
		string _installDir;
		public string InstallDir
		{
			get { return _installDir; }
		}
		string _regPath = null;
		public string RegistryPath { get { return _regPath; } set { _regPath = value; } }

		public override bool Do()
		{
			try
			{
                Processor.ReportProgress(@"Collecting data information", StartPercent, true);
				// Clearing first keeps a repeated Do from adding the entries twice.
				_paths.Clear();
				// Without RegistryPath the key is built from the product description, so
				// manufacturer M, locale L, name N and version V give Software\M\L\N\V.
				string productKeyPath = string.IsNullOrEmpty(RegistryPath) ? string.Concat(@"Software\", Product.ProductDescription.Manufacturer, @"\", Product.ProductDescription.Locale, @"\", Product.ProductDescription.Name, @"\", Product.ProductDescription.Version) : RegistryPath;

				// A missing key leaves productKey null, so the next call throws and Do logs the
				// error and returns false.
				using (RegistryKey productKey = Registry.CurrentUser.OpenSubKey(productKeyPath))
					_installDir = productKey.GetValue(Constants.INSTALLER_INSTALL_DIR) as string;
				using (RegistryKey filesKey = Registry.CurrentUser.OpenSubKey(productKeyPath + @"\" + Constants.INSTALLER_FILES_KEY))
				{
					string[] names = filesKey.GetValueNames();
					for (int i = 0; i < names.Length; i++)
					{
						string name = names[i];
						// Each value name is a path, and only data equal to the directory marker
						// yields a DirectoryInfo. Non-string data becomes null under the cast and
						// so yields a FileInfo.
						_paths.Add(((filesKey.GetValue(name) as string) == Constants.INSTALLER_FILES_KEY_VALUE ? (FileSystemInfo)(new DirectoryInfo(name)) : (FileSystemInfo)(new FileInfo(name))));
					}
				}
			}
			catch (Exception e)
			{
				Logger.Write(@"Unable to process installer action " + this.Name + @":" + e, Logger.MessageStatus.Error);
				Processor.InstallProcessError(@"Unable to process installer action " + e.Message);
				return false;
			}
			return true;
		}

		public override void Undo()
		{ }
	}
}
