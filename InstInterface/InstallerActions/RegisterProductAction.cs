using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

using InstInterface;

namespace InstInterface.InstallerActions
{
	/// <summary>
	///	An InstallerAction that registers a product with the OS so that information about the product is
	///	available via the Add/Remove programs section of the control panel. Additional product informataion
	///	can be added as needed.
	/// </summary>
	public class RegisterProductAction : InstallerAction
	{
		/// <summary>
		///	Gets the name of the action.
		/// </summary>
		public override string Name {
			get {
				return "Registering product with OS...";
			}
		}

		/// <summary>
		///	Does the actual work of the action.
		/// </summary>
		/// <returns>True for successful completion, false otherwise.</returns>
		public override bool Do()
		{
			try {
				// Setup unique keys based on the product name and its locale
				string productKeyName = string.Format("{0}:{1} ({2})", Product.ProductDescription.Name, Product.ProductDescription.Locale, Product.ProductDescription.Version);
				// The uninstall command starts the uninstaller in the product folder with the switches
				// after it, so install path C:\App, locale en, name X and version 1.0 give
				// "C:\App\en\X\1.0\Uninstall\Uninstall.exe" /done /tid "X" /un "1.0".
				string uninstallCommand = string.Format("\"{0}{1}\" " +
					"/done " +
					"/tid \"{2}\" " +
					"/un \"{3}\"",
					Product.InstallProductPath,									// the product folder
					Resources.Strings.UninstallFileName,						// the uninstaller in it
					Product.ProductDescription.Name,							// the name of the product
					Product.ProductDescription.Version);						// the version of the product

				// This is the product's registration key under the manufacturer key, e.g.
				// en\X\1.0. Do creates it and Undo deletes it with the same format.
				string productSubKeyName = string.Format(@"{0}\{1}\{2}", Product.ProductDescription.Locale, Product.ProductDescription.Name, Product.ProductDescription.Version);

				// Progress is reported before any registry access, so the step shows as started
				// even if it fails right away.
				Processor.ReportProgress("Registering product...", this.StartPercent, true);

				string[] subkeyNames;
				using (RegistryKey softwareKey = Registry.CurrentUser.CreateSubKey("Software"))
				{
					subkeyNames = softwareKey.GetSubKeyNames();
				}

				string manufacturerKeyName = @"Software\" + Product.ProductDescription.Manufacturer;

				RegistryKey manufacturerKey = null;
				if (new List<string>(subkeyNames).Contains(Product.ProductDescription.Manufacturer))
				{
					manufacturerKey = Registry.CurrentUser.OpenSubKey(manufacturerKeyName, true);
				}
				else
				{
					manufacturerKey = Registry.CurrentUser.CreateSubKey(manufacturerKeyName);
				}

				using (manufacturerKey)
				{
					// Remove any existing information about this product if he user is reinstalling it
					try
					{
						// DeleteSubKeyTree throws when the key is absent, which is the normal case
						// on a first install, so that exception is swallowed.
						manufacturerKey.DeleteSubKeyTree(productKeyName);
					}
					catch
					{
						// No prob if no subkey was there
					}

					try
					{
						using (RegistryKey appsUninstall = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall", true))
						{
							// The step clears the Add/Remove Programs entry left by an earlier
							// install. DeleteSubKey throws when the key is missing or still has
							// subkeys, and both cases are ignored here.
							appsUninstall.DeleteSubKey(productKeyName);
						}
					}
					catch
					{
						// No prob if no subkey was there
					}

					// Create a subkey for this product in the registry
					using (RegistryKey regKey = manufacturerKey.CreateSubKey(productSubKeyName))
					{
						// Register the product type
						regKey.SetValue("TypeID", Product.ProductDescription.TypeID);

						// Register the product version
						regKey.SetValue("Version", Product.ProductDescription.Version);

						// Register the locale
						regKey.SetValue("Locale", Product.ProductDescription.Locale);

						// Register the build date
						regKey.SetValue("BuildDate", this.Product.ProductDescription.BuildDate.ToBinary().ToString());

						// Register the product folder
						regKey.SetValue(Constants.INSTALLER_INSTALL_DIR, Product.InstallProductPath);

						// Register the uninstall command
						regKey.SetValue("UninstallString", uninstallCommand);
					}
				}

				// Now register this app in the registry
				using (RegistryKey regKeyApps = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
				{
					subkeyNames = regKeyApps.GetSubKeyNames();

					using (RegistryKey uninstallKey = (new List<string>(subkeyNames).Contains("VeltaTec") ? Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall", true) : Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))) {
						// An existing entry is opened writable and reused, so values written again
						// overwrite the old ones. Values that this run skips stay as they were.
						using (RegistryKey regKeyApp = new List<string>(uninstallKey.GetSubKeyNames()).Contains(productKeyName)
													? uninstallKey.OpenSubKey(productKeyName, true)
													: uninstallKey.CreateSubKey(productKeyName)) {
							// The product name as displayed in the AddRemove programs control panel applet.
							regKeyApp.SetValue("DisplayName", productKeyName);

							// Path where the product has been installed.
							regKeyApp.SetValue("InstallLocation", Product.InstallProductPath);

							regKeyApp.SetValue("UninstallString", uninstallCommand);

							if (!string.IsNullOrEmpty(productKeyName))
							{
								regKeyApp.SetValue("DisplayVersion", this.Product.ProductDescription.Version);
							}

							if (false == string.IsNullOrEmpty(this.Product.ProductDescription.Manufacturer))
							{
								regKeyApp.SetValue("Publisher", Product.ProductDescription.Manufacturer);
							}

							if (Product.ProductDescription.UninstallIconName != null)
							{
								regKeyApp.SetValue("DisplayIcon", Product.InstallProductPath + this.Product.ProductDescription.UninstallIconName);
							}

							if (!string.IsNullOrEmpty(this.Product.ProductDescription.HelpLink))
							{
								regKeyApp.SetValue("HelpLink", this.Product.ProductDescription.HelpLink);
							}

							// This is the hyperlink url to the developer's/publher's website.
							if (!string.IsNullOrEmpty(this.Product.ProductDescription.URLInfoAbout))
							{
								regKeyApp.SetValue("URLInfoAbout", Product.ProductDescription.URLInfoAbout);
							}

							// This is the hyperlink url for a product update.
							if (!string.IsNullOrEmpty(this.Product.ProductDescription.URLUpdateInfo))
							{
								regKeyApp.SetValue("URLUpdateInfo", this.Product.ProductDescription.URLUpdateInfo);
							}
						}
					}
				}
			}
			catch (Exception ex) {
				// Any registry or argument error anywhere above ends up here. The full exception
				// is logged and only its message goes to the processor.
				Logger.Write($"!{Name} Err: {ex}", Logger.MessageStatus.Error);
				this.Processor.InstallProcessError("Registering product Err: " + ex.Message);

				// Returning false marks the step as failed instead of throwing to the caller.
				// Entries that were already written stay in place until Undo runs.
				return false;
			}

			return true;
		}

		/// <summary>
		///	Removes the registration of the product.
		/// </summary>
		public override void Undo()
		{
			try
			{
				string productKeyName = string.Format("{0}:{1} ({2})", Product.ProductDescription.Name, Product.ProductDescription.Locale, Product.ProductDescription.Version);
				string productSubKeyName = string.Format(@"{0}\{1}\{2}", Product.ProductDescription.Locale, Product.ProductDescription.Name, Product.ProductDescription.Version);
				string manufacturerKeyName = @"Software\" + Product.ProductDescription.Manufacturer;

				// The manufacturer key is opened writable because its product subtree gets
				// deleted.
				using (RegistryKey manufacturerKey = Registry.CurrentUser.OpenSubKey(manufacturerKeyName, true))
				{
					// Remove any existing information about this product if it exists
					manufacturerKey.DeleteSubKeyTree(productSubKeyName);
				}

				using (RegistryKey regKeyApps = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall", true))
				{
					// Remove any existing information about this product since it doesn't exist anymore
					regKeyApps.DeleteSubKey(productKeyName);
				}

			}
			catch (Exception e)
			{
				// Undo only logs failures and never rethrows, so a rollback goes on past a missing
				// key or a missing manufacturer key.
				Logger.Write($"!{Name} Err: {e}", Logger.MessageStatus.Error);
			}

			// This line is outside the try, so it runs whether or not the removal succeeded.
			this.Processor.ReportProgress("Removing product from registration...", this.StartPercent, true);
		}
	}
}
