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
			ProductDescription pd = Updated ?? Product.ProductDescription;
			string name = pd.OldInstallStyle ? pd.Name : string.Format(ResourceContainer.GetResourceString("RegProdName"), pd.Name, pd.Locale, pd.Version);
			// Same format as name but with Name and Locale swapped; under the old install style
			// both are the plain name.
			string oldname = pd.OldInstallStyle ? pd.Name : string.Format(ResourceContainer.GetResourceString("RegProdName"), pd.Locale, pd.Name, pd.Version);
			
			// Cleared so Undo restores only what this run dumped.
			backupList.Clear();
			
			try
			{
				string uninstallKey = ResourceContainer.GetResourceString("RegKeyName") + pd.Manufacturer;														
				using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(uninstallKey, true))
				{
					// A missing manufacturer key or product subkey leaves nothing to remove here,
					// and the Uninstall entry below is still removed.
					if (rk != null)
					{
						// The dump is taken before deleting so Undo can put the key back.
						backupList.Add(RegistryUtilities.DumpKey(rk));
						if (Array.IndexOf(rk.GetSubKeyNames(), oldname) >= 0)
							rk.DeleteSubKeyTree(oldname);
					}
				}
				using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(ResourceContainer.GetResourceString("RegKeyUninstall"), true))
				{
					backupList.Add(RegistryUtilities.DumpKey(rk));
					rk.DeleteSubKey(name);						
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
				foreach (RegistryUtilities.RegKeyDump k in backupList)
				{
					// A failed restore stops the remaining ones, and the error is only logged.
					RegistryUtilities.RestoreKey(k);
				}
			}
			catch (Exception e)
			{
				Logger.Write(ResourceContainer.GetResourceString("ActionFailureMessage") + this.Name + ResourceContainer.GetResourceString("ActionFailureReason") + e, Logger.MessageStatus.Warning);
			}
		}
	}

}
