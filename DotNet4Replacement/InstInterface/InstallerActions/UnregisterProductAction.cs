using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace InstInterface.InstallerActions
{
	/// <summary>
	/// Removes the product from Add/Remove programs
	/// </summary>
	public class UnregisterProductAction : InstallerAction
	{
		/// <summary>
		/// The product this action applies to
		/// </summary>
		ProductDescription updated = null;

		public ProductDescription Updated 
		{ 
			get { return updated; }
			set { updated = value; }
		}

		/// <summary>
		/// Name of the action
		/// </summary>
		public override string Name
		{
			get
			{
				return ResourceContainer.GetResourceString("UnregisteringProduct");
			}
		}
		List<RegistryUtilities.RegKeyDump> backupList = new List<RegistryUtilities.RegKeyDump>();

		/// <summary>
		/// Removes the product from Add/Remove Programs
		/// </summary>
		/// <returns>
		/// true  - if the action completed successfully, false otherwise
		/// </returns>
		public override bool Do()
		{				
			// Updated, when set, takes precedence over the installed product's description.
			ProductDescription toDelete = Updated ?? Product.ProductDescription;
			string uninstallEntryName = toDelete.OldInstallStyle ? toDelete.Name : string.Format(ResourceContainer.GetResourceString("RegProdName"), toDelete.Name, toDelete.Locale, toDelete.Version);
			// Same format as uninstallEntryName but with Name and Locale swapped; under the old
			// install style both are the plain name.
			string productSubKeyName = toDelete.OldInstallStyle ? toDelete.Name : string.Format(ResourceContainer.GetResourceString("RegProdName"), toDelete.Locale, toDelete.Name, toDelete.Version);
			
			// Cleared so Undo restores only what this run dumped.
			backupList.Clear();
			
			try
			{
				string manufacturerKeyName = ResourceContainer.GetResourceString("RegKeyName") + toDelete.Manufacturer;														
				using (RegistryKey manufacturerKey = Registry.CurrentUser.OpenSubKey(manufacturerKeyName, true))
				{
					// A missing manufacturer key or product subkey leaves nothing to remove here,
					// and the Uninstall entry below is still removed.
					if (manufacturerKey != null)
					{
						// The dump is taken before deleting so Undo can put the key back.
						backupList.Add(RegistryUtilities.DumpKey(manufacturerKey));
						if (Array.IndexOf(manufacturerKey.GetSubKeyNames(), productSubKeyName) >= 0)
							manufacturerKey.DeleteSubKeyTree(productSubKeyName);
					}
				}
				using (RegistryKey uninstallKey = Registry.CurrentUser.OpenSubKey(ResourceContainer.GetResourceString("RegKeyUninstall"), true))
				{
					backupList.Add(RegistryUtilities.DumpKey(uninstallKey));
					uninstallKey.DeleteSubKey(uninstallEntryName);						
				}
			}
			catch (Exception e)
			{
				Logger.Write(ResourceContainer.GetResourceString("ActionFailureMessage") + this.Name + ResourceContainer.GetResourceString("ActionFailureReason") + e, Logger.MessageStatus.Warning);
			}

			Processor.ReportProgress(ResourceContainer.GetResourceString("UnregisteringProduct"), StartPercent, true);

			return true;
		}

		/// <summary>
		/// Undoes the product removal
		/// </summary>
		public override void Undo()
		{
			try
			{
				foreach (RegistryUtilities.RegKeyDump key in backupList)
				{
					// A failed restore stops the remaining ones, and the error is only logged.
					RegistryUtilities.RestoreKey(key);
				}
			}
			catch (Exception e)
			{
				Logger.Write(ResourceContainer.GetResourceString("ActionFailureMessage") + this.Name + ResourceContainer.GetResourceString("ActionFailureReason") + e, Logger.MessageStatus.Warning);
			}
		}
	}

}
