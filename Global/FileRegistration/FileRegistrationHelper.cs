using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using NLog;

namespace Global.FileRegistration
{
	public class FileRegistrationHelper
	{
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		[DllImport("Shell32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

		[DllImport("Kernel32.dll")]
		private  static extern uint GetShortPathName(string lpszLongPath, [Out] StringBuilder lpszShortPath, uint cchBuffer);


		/// <summary>
		/// Each non-null argument makes the check stricter. With no progId, only the existence of
		/// the extension key counts. With progId, the extension's default value must equal it. With
		/// application, both the Open and Edit commands must start with the short application path.
		/// With icon, DefaultIcon must start with the short icon path. Example:
		/// IsAssociated(".abc") is true for any existing .abc key.
		/// </summary>
		public static bool IsAssociated(string extension, string progId = null, string application = null, string icon = null)
		{
			try
			{
				using (RegistryKey baseKey = Registry.ClassesRoot.OpenSubKey(extension, false))
				{
					if (progId == null) {
						return baseKey != null;
					}
					if (baseKey == null) {
						return false;
					}

					string value = baseKey.GetValue("") as string;
					if (application == null) {
						return value == progId;
					}

					if (value != progId) {
						return false;
					}

					// Converted to short form so the prefix test below compares against the form
					// Associate writes.
					string shortApplication = ToShortPathName(application);
					using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(progId))
					{
						if (key == null) {
							return false;
						}

						RegistryKey command = key.OpenSubKey(@"Shell\Open\Command");
						if (command == null) {
							return false;
						}
						string commandValue = command.GetValue("") as string;
						// A prefix test rather than equality, because the stored command has "
						// \"%1\"" appended after the application path.
						if (commandValue == null || !commandValue.StartsWith(shortApplication)) {
							return false;
						}

						command = key.OpenSubKey(@"Shell\Edit\Command");
						if (command == null) {
							return false;
						}
						commandValue = command.GetValue("") as string;
						if (commandValue == null || !commandValue.StartsWith(shortApplication)) {
							return false;
						}

						if (icon != null) {
							string shortIcon = ToShortPathName(icon);
							RegistryKey defaultIcon = key.OpenSubKey("DefaultIcon");
							if (defaultIcon == null) {
								return false;
							}
							string defaultIconValue = defaultIcon.GetValue("") as string;
							if (defaultIconValue == null || !defaultIconValue.StartsWith(shortIcon)) {
								return false;
							}
						}

						return true;
					}
				}
			}
			catch(Exception e)
			{
				Log.DebugException("IsAssociated", e);
				return false;
			}
		}


        /// <summary>
        /// Associates extension with progID, progID description with icon, exetutable application
        /// </summary>
        /// <param name="extension">Extension for associate</param>
        /// <param name="progID">Special identifier for application</param>
        /// <param name="description">Description for progID in explorer</param>
        /// <param name="icon">Icon of progID</param>
        /// <param name="application">Executable application path</param>
		public static bool Associate(string extension, string progID, string description, string icon, string application)
		{
			try
			{
				RegistryKey extKey = Registry.ClassesRoot.CreateSubKey(extension);
			    if (extKey != null)
			        extKey.SetValue("", progID);

			    // The ProgID subtree is only built when progID has text. The extension key's
			    // default value above is set first in either case.
			    if (!String.IsNullOrEmpty(progID))
				{
					using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progID))
					{
						if (description != null && key != null)
							key.SetValue("", description);

						if (icon != null && key != null)
						{
							RegistryKey defaultIconKey = key.CreateSubKey(@"DefaultIcon");
                            if (defaultIconKey != null)
						        defaultIconKey.SetValue("", ToShortPathName(icon));
						}

						if (application != null && key != null)
						{
							RegistryKey actionKey = key.CreateSubKey(@"Shell\Open\Command");
							if(actionKey != null)
							    actionKey.SetValue("", ToShortPathName(application) + " \"%1\"");

							actionKey = key.CreateSubKey(@"Shell\Edit\Command");
                            if (actionKey != null)
							actionKey.SetValue("", ToShortPathName(application) + " \"%1\"");

						    actionKey = key.CreateSubKey("DefaultIcon");
						    if (actionKey != null)
						        actionKey.SetValue("", ToShortPathName(icon));
						}
					}
				}

				// Sent after all registry writes so the shell picks up the changed association.
				// RefreshIcons sends the identical call.
				SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);

				return true;
			}
			catch(Exception e)
			{
				Log.DebugException("Associate", e);
				return false;
			}
		}

		/// <summary>
		/// The buffer holds 1000 characters. On failure the long name comes back unchanged.
		/// </summary>
		private static string ToShortPathName(string longName)
		{
			// When the call fails, a null longName comes back as an empty string rather than null.
			StringBuilder shortName = new StringBuilder(1000);
			if (GetShortPathName(longName, shortName, (uint)shortName.Capacity) == 0)
				return longName ?? "";
			return shortName.ToString();
		}

		/// <summary>
		/// Remove file association
		/// </summary>
		/// <param name="extension">Extension to deassociate</param>
		public static bool Deassociate(string extension)
		{
			try
			{
				RegistryKey extKey = Registry.ClassesRoot.CreateSubKey(extension);

				if (extKey == null)
					return true;

			    // The ProgID is read from the extension's default value before that key is
			    // deleted, since it cannot be looked up afterwards.
			    string progId = extKey.GetValue("") as string;

				Registry.ClassesRoot.DeleteSubKeyTree(extension);

				// Removes the whole ProgID subtree, including its command and icon keys,
				// regardless of whether other extensions name the same ProgID.
				if (progId != null)
					Registry.ClassesRoot.DeleteSubKeyTree(progId);

				SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);

				return true;
			}
			catch (Exception e)
			{
				Log.DebugException("Deassociate", e);
				return false;
			}
		}

		/// <summary>
		/// Sends the same shell notification as Associate and Deassociate without touching the
		/// registry. Failures are logged, not thrown.
		/// </summary>
		public static void RefreshIcons()
		{
			try
			{
				SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
			}
			catch(Exception e)
			{
				Log.DebugException("Failed to update icons in explorer.exe", e);
			}
		}
	}
}
